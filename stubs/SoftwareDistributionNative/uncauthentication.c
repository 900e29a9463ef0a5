/* Stand-in for the native uncauthentication.dll (007's UNCAuthentication): there are no Windows
   network sessions here, so AuthenticateWithUser signs in to a share of this machine only. The
   server must name this machine (its host name, or a name or address of the loopback); the share
   and the path below it are the folder of that name at the root (\\server\share\dir is /share/dir,
   \\server alone is /), which must be readable; the user, a "domain\" prefix dropped, must be a
   local account whose password is checked as stubs/Win32Logon's LogonUser does (shadow, crypt).
   Built as libuncauthentication.so (007's dllmap). */
#define _GNU_SOURCE
#include <crypt.h>
#include <netdb.h>
#include <netinet/in.h>
#include <pwd.h>
#include <shadow.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <unistd.h>

unsigned char Initialize(void) { return 1; }

void Cleanup(void) { }

static int is_this_machine(const char *host)
{
    char own[256] = "";
    struct addrinfo *list, *a;
    int found = 0;

    gethostname(own, sizeof own - 1);
    if (strcasecmp(host, own) == 0)
        return 1;
    if (getaddrinfo(host, NULL, NULL, &list) != 0)
        return 0;
    for (a = list; a != NULL && !found; a = a->ai_next) {
        if (a->ai_family == AF_INET)
            found = (ntohl(((struct sockaddr_in *)a->ai_addr)->sin_addr.s_addr) >> 24) == 127;
        else if (a->ai_family == AF_INET6)
            found = IN6_IS_ADDR_LOOPBACK(&((struct sockaddr_in6 *)a->ai_addr)->sin6_addr);
    }
    freeaddrinfo(list);
    return found;
}

static int password_matches(const char *username, const char *password)
{
    const char *name = strrchr(username, '\\') != NULL ? strrchr(username, '\\') + 1 : username;
    struct passwd *pw = getpwnam(name);
    struct spwd *sp = pw != NULL ? getspnam(name) : NULL;
    const char *hash = sp != NULL ? sp->sp_pwdp : pw != NULL ? pw->pw_passwd : "";
    const char *result = hash[0] != 0 ? crypt(password, hash) : NULL;
    return result != NULL && strcmp(result, hash) == 0;
}

unsigned char AuthenticateWithUser(const char *uncpath, const char *username, const char *password)
{
    char host[256], *path, *p;
    size_t length;
    int ok;

    if (!uncpath || strncmp(uncpath, "\\\\", 2) != 0 || !username || !password)
        return 0;
    length = strcspn(uncpath + 2, "\\");
    if (length == 0 || length >= sizeof host)
        return 0;
    memcpy(host, uncpath + 2, length);
    host[length] = 0;
    if (!is_this_machine(host))
        return 0;
    path = strdup(uncpath[2 + length] ? uncpath + 2 + length : "\\");
    for (p = path; *p; p++) if (*p == '\\') *p = '/';
    ok = access(path, R_OK) == 0 && password_matches(username, password);
    free(path);
    return ok ? 1 : 0;
}
