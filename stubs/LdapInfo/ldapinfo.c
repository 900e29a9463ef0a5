/* Stand-in for the native ldapinfo.dll (GetLdapInfoEx): describes the account the process runs
   under from the local account database instead of the directory: its login name, the machine
   name, first and last name from the account's full name, and its groups through the callback. */
#include <grp.h>
#include <pwd.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

typedef void (*group_callback)(char isUser, const char *groupName, const char *ldapPath, const char *description);

static void put(char *buffer, unsigned int length, const char *value)
{
	if (buffer != NULL && length > 0)
		snprintf(buffer, length, "%s", value != NULL ? value : "");
}

char GetLdapInfoEx(char *username, unsigned int userLength, char *machine, unsigned int machineLength,
	char *firstName, unsigned int firstNameLength, char *lastName, unsigned int lastNameLength,
	char *title, unsigned int titleLength, char *manager, unsigned int managerLength,
	char *telNumber, unsigned int telNumberLength, group_callback callback)
{
	struct passwd *pw = getpwuid(geteuid());
	char host[256] = "", full[256] = "", *space;
	gid_t groups[64];
	int count = 64, i;

	if (pw == NULL)
		return 0;
	gethostname(host, sizeof host - 1);
	snprintf(full, sizeof full, "%s", pw->pw_gecos != NULL ? pw->pw_gecos : "");
	if ((space = strchr(full, ',')) != NULL)
		*space = 0;
	space = strchr(full, ' ');
	if (space != NULL)
		*space++ = 0;
	put(username, userLength, pw->pw_name);
	put(machine, machineLength, host);
	put(firstName, firstNameLength, full);
	put(lastName, lastNameLength, space);
	put(title, titleLength, "");
	put(manager, managerLength, "");
	put(telNumber, telNumberLength, "");
	if (callback != NULL && getgrouplist(pw->pw_name, pw->pw_gid, groups, &count) >= 0) {
		for (i = 0; i < count; i++) {
			struct group *gr = getgrgid(groups[i]);
			if (gr != NULL)
				callback(0, gr->gr_name, "", "");
		}
	}
	return 1;
}
