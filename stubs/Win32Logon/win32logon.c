/* Stand-in for Windows advapi32.dll LogonUser (W and A forms), CreateProcessWithLogonW and kernel32.dll CloseHandle: LogonUser checks a local
   Unix account's password (shadow, crypt) and gives its uid as the token, the form Mono's WindowsIdentity takes; CreateProcessWithLogonW
   checks it the same way and starts the command line as that account; CloseHandle has nothing to close. */
#define _GNU_SOURCE
#include <crypt.h>
#include <errno.h>
#include <pwd.h>
#include <shadow.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <grp.h>
#include <sys/wait.h>
#include <unistd.h>

#define ERROR_LOGON_FAILURE 1326

/* The strings come as UTF-16 (CharSet.Unicode). */
static void to_utf8(const uint16_t *s, char *out, size_t size)
{
	size_t n = 0;
	for (; s != NULL && *s != 0 && n + 4 < size; s++) {
		if (*s < 0x80) out[n++] = (char)*s;
		else if (*s < 0x800) { out[n++] = (char)(0xC0 | (*s >> 6)); out[n++] = (char)(0x80 | (*s & 0x3F)); }
		else { out[n++] = (char)(0xE0 | (*s >> 12)); out[n++] = (char)(0x80 | ((*s >> 6) & 0x3F)); out[n++] = (char)(0x80 | (*s & 0x3F)); }
	}
	out[n] = 0;
}

/* The domain, logon type and provider have no meaning for a local Unix account. */
int LogonUser(const uint16_t *username, const uint16_t *domain, const uint16_t *password, int logonType, int logonProvider, intptr_t *token)
{
	char name[256], pass[256];
	struct passwd *pw;
	struct spwd *sp;
	const char *hash, *result;

	*token = 0;
	to_utf8(username, name, sizeof name);
	to_utf8(password, pass, sizeof pass);
	pw = getpwnam(name);
	sp = pw != NULL ? getspnam(name) : NULL;
	hash = sp != NULL ? sp->sp_pwdp : pw != NULL ? pw->pw_passwd : "";
	result = hash[0] != 0 ? crypt(pass, hash) : NULL;
	memset(pass, 0, sizeof pass);
	if (result == NULL || strcmp(result, hash) != 0) {
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	*token = (intptr_t)pw->pw_uid;
	return 1;
}

/* The token is a uid: nothing to close. */
int CloseHandle(intptr_t handle)
{
	return 1;
}

/* The ANSI form, for callers that declare LogonUser without CharSet.Unicode: Mono passes their
   strings as UTF-8 (mapped with a dllentry to this name). */
static void from_utf8(const unsigned char *s, uint16_t *out, size_t size)
{
	size_t n = 0;
	for (; s != NULL && *s != 0 && n + 1 < size; n++) {
		if (*s < 0x80) out[n] = *s++;
		else if (*s < 0xE0 && s[1] != 0) { out[n] = (uint16_t)(((s[0] & 0x1F) << 6) | (s[1] & 0x3F)); s += 2; }
		else if (s[1] != 0 && s[2] != 0) { out[n] = (uint16_t)(((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F)); s += 3; }
		else break;
	}
	out[n] = 0;
}

int LogonUserA(const char *username, const char *domain, const char *password, int logonType, int logonProvider, intptr_t *token)
{
	uint16_t name[256], pass[256];
	int ok;
	from_utf8((const unsigned char *)username, name, 256);
	from_utf8((const unsigned char *)password, pass, 256);
	ok = LogonUser(name, NULL, pass, logonType, logonProvider, token);
	memset(pass, 0, sizeof pass);
	return ok;
}

/* CreateProcessWithLogonW's PROCESS_INFORMATION: the handles are the process id (nothing to close). */
typedef struct { intptr_t hProcess; intptr_t hThread; int dwProcessId; int dwThreadId; } PROCESS_INFORMATION;

/* Splits a Windows command line into arguments (double quotes group, and are dropped). */
static int split_command_line(char *line, char **argv, int max)
{
	int argc = 0;
	char *in = line, *out = line;
	while (*in != 0 && argc < max - 1) {
		while (*in == ' ' || *in == '\t') in++;
		if (*in == 0) break;
		argv[argc++] = out;
		int quoted = 0;
		for (; *in != 0 && (quoted || (*in != ' ' && *in != '\t')); in++) {
			if (*in == '"') quoted = !quoted;
			else *out++ = *in;
		}
		if (*in != 0) in++;
		*out++ = 0;
	}
	argv[argc] = NULL;
	return argc;
}

/* The account's password is checked as LogonUser does; the process runs with the account's user and groups, in the given folder (else its
   home), with the environment of its profile (HOME, USER, LOGNAME, SHELL, PATH). A .NET program (.exe) is run by mono, as Windows runs it
   itself. The environment block, creation flags and startup information have no meaning here. */
int CreateProcessWithLogonW(const uint16_t *username, const uint16_t *domain, const uint16_t *password, int logonFlags,
	const uint16_t *applicationName, const uint16_t *commandLine, int creationFlags, uint32_t environment,
	const uint16_t *currentDirectory, void *startupInfo, PROCESS_INFORMATION *processInformation)
{
	char name[256], line[4096], folder[4096];
	char *argv[64], *args[66];
	intptr_t token;
	struct passwd *pw;
	pid_t pid;
	int argc, n = 0;

	memset(processInformation, 0, sizeof *processInformation);
	if (!LogonUser(username, domain, password, 0, 0, &token))
		return 0;
	to_utf8(username, name, sizeof name);
	to_utf8(commandLine != NULL ? commandLine : applicationName, line, sizeof line);
	to_utf8(currentDirectory, folder, sizeof folder);
	pw = getpwnam(name);
	argc = split_command_line(line, argv, 64);
	if (pw == NULL || argc == 0) {
		errno = ERROR_LOGON_FAILURE;
		return 0;
	}
	if (strlen(argv[0]) > 4 && strcmp(argv[0] + strlen(argv[0]) - 4, ".exe") == 0)
		args[n++] = "mono";
	for (int i = 0; i < argc; i++) args[n++] = argv[i];
	args[n] = NULL;
	/* The process is started through an intermediate one that ends at once, so that it belongs to init (which reaps it when it ends), not to
	   the caller, as a Windows process belongs to none; its id comes back through a pipe. */
	int ids[2];
	pid_t intermediate;
	if (pipe(ids) != 0)
		return 0;
	intermediate = fork();
	if (intermediate < 0)
		return 0;
	if (intermediate != 0) {
		close(ids[1]);
		if (read(ids[0], &pid, sizeof pid) != sizeof pid)
			pid = -1;
		close(ids[0]);
		waitpid(intermediate, NULL, 0);
		if (pid < 0)
			return 0;
		processInformation->hProcess = pid;
		processInformation->hThread = pid;
		processInformation->dwProcessId = pid;
		processInformation->dwThreadId = pid;
		return 1;
	}
	close(ids[0]);
	pid = fork();
	if (pid != 0) {
		if (write(ids[1], &pid, sizeof pid) != sizeof pid)
			_exit(1);
		_exit(0);
	}
	{
		char *env[] = { NULL, NULL, NULL, NULL, "PATH=/usr/local/bin:/usr/bin:/bin", NULL };
		char home[4200], user[300], logname[300], shell[4200];
		snprintf(home, sizeof home, "HOME=%s", pw->pw_dir);
		snprintf(user, sizeof user, "USER=%s", pw->pw_name);
		snprintf(logname, sizeof logname, "LOGNAME=%s", pw->pw_name);
		snprintf(shell, sizeof shell, "SHELL=%s", pw->pw_shell);
		env[0] = home; env[1] = user; env[2] = logname; env[3] = shell;
		if (initgroups(pw->pw_name, pw->pw_gid) != 0 || setgid(pw->pw_gid) != 0 || setuid(pw->pw_uid) != 0)
			_exit(127);
		if (chdir(folder[0] != 0 ? folder : pw->pw_dir) != 0 && chdir("/") != 0)
			_exit(127);
		close(ids[1]);
		execvpe(args[0], args, env);
		_exit(127);
	}
}
