/* Stand-in for Windows advapi32.dll LogonUser (W and A forms) and kernel32.dll CloseHandle: LogonUser checks a local Unix account's password
   (shadow, crypt) and gives its uid as the token, the form Mono's WindowsIdentity takes; CloseHandle has nothing to close. */
#include <crypt.h>
#include <errno.h>
#include <pwd.h>
#include <shadow.h>
#include <stdint.h>
#include <string.h>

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
