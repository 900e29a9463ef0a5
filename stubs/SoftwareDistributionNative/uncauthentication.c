/* Stand-in for the native uncauthentication.dll (007's UNCAuthentication): there are no Windows
   network sessions here, so signing in to a share cannot be done; AuthenticateWithUser answers
   whether the path, its backslashes read as slashes, can be reached on this machine, and the
   user and password are not checked. Built as libuncauthentication.so (007's dllmap). */
#include <string.h>
#include <stdlib.h>
#include <unistd.h>

unsigned char Initialize(void) { return 1; }

void Cleanup(void) { }

unsigned char AuthenticateWithUser(const char *uncpath, const char *username, const char *password)
{
    (void)username; (void)password;
    if (!uncpath || !*uncpath) return 0;
    char *path = strdup(uncpath);
    for (char *p = path; *p; p++) if (*p == '\\') *p = '/';
    int ok = access(path, R_OK) == 0;
    free(path);
    return ok ? 1 : 0;
}
