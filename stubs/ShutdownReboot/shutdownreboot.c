/* Stand-in for the native shutdownreboot.dll (013's CoreRequest), which has a client's agent reboot or shut down
   the machine or run a program there. Only this machine's agent is reached here: a target is this machine when its
   address is a loopback address or one of this machine's own; a name that does not resolve answers
   0x80070035 (network path not found), any other machine 0x800706BA (RPC server unavailable).
   - Reboot and Shutdown do not stop this machine: the request ("reboot 127.0.0.1") is appended to the file named by
     SHUTDOWNREBOOT_LOG when it is set, and 0 is answered.
   - LaunchSomething runs the program here (backslashes read as slashes; a program ending in .exe runs under mono)
     with its parameters split as a Windows command line (spaces, double quotes), waits and answers its exit code;
     0x80070002 when the program is not here.
   Built as libshutdownreboot.so (core.secure.dll.config's dllmap). */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <ifaddrs.h>
#include <netdb.h>
#include <netinet/in.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/wait.h>
#include <unistd.h>

#define E_BAD_NETPATH 0x80070035u
#define E_RPC_UNAVAILABLE 0x800706BAu
#define E_FILE_NOT_FOUND 0x80070002u
#define E_FAIL 0x80004005u

static unsigned int reach(const char *ip)
{
    struct addrinfo hints, *found;
    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_INET;
    if (!ip || !*ip || getaddrinfo(ip, NULL, &hints, &found) != 0) return E_BAD_NETPATH;
    struct in_addr address = ((struct sockaddr_in *)found->ai_addr)->sin_addr;
    freeaddrinfo(found);
    if ((ntohl(address.s_addr) >> 24) == 127) return 0;
    struct ifaddrs *list, *it;
    unsigned int result = E_RPC_UNAVAILABLE;
    if (getifaddrs(&list) != 0) return result;
    for (it = list; it; it = it->ifa_next)
        if (it->ifa_addr && it->ifa_addr->sa_family == AF_INET
            && ((struct sockaddr_in *)it->ifa_addr)->sin_addr.s_addr == address.s_addr)
            result = 0;
    freeifaddrs(list);
    return result;
}

static unsigned int record(const char *what, const char *ip)
{
    unsigned int result = reach(ip);
    const char *log = getenv("SHUTDOWNREBOOT_LOG");
    if (result == 0 && log && *log) {
        FILE *f = fopen(log, "a");
        if (!f) return E_FAIL;
        fprintf(f, "%s %s\n", what, ip);
        fclose(f);
    }
    return result;
}

unsigned int Shutdown(const char *ipAddress) { return record("shutdown", ipAddress); }

unsigned int Reboot(const char *ipAddress) { return record("reboot", ipAddress); }

unsigned int LaunchSomething(const char *clientPath, const char *parameters, const char *ipAddress)
{
    unsigned int result = reach(ipAddress);
    if (result != 0) return result;
    if (!clientPath) return E_FILE_NOT_FOUND;
    char *program = strdup(clientPath), *line = strdup(parameters ? parameters : ""), *p, *out;
    char *argv[130];
    int argc = 0;
    for (p = program; *p; p++) if (*p == '\\') *p = '/';
    if (access(program, X_OK) != 0 && access(program, R_OK) != 0) { free(program); free(line); return E_FILE_NOT_FOUND; }
    size_t n = strlen(program);
    if (n > 4 && strcasecmp(program + n - 4, ".exe") == 0) argv[argc++] = "mono";
    argv[argc++] = program;
    for (p = out = line; *p && argc < 129; ) {
        while (*p == ' ' || *p == '\t') p++;
        if (!*p) break;
        argv[argc++] = out;
        int quoted = 0;
        for (; *p && (quoted || (*p != ' ' && *p != '\t')); p++)
            if (*p == '"') quoted = !quoted; else *out++ = *p;
        if (*p) p++;
        *out++ = 0;
    }
    argv[argc] = NULL;
    pid_t child = fork();
    if (child == 0) { execvp(argv[0], argv); _exit(127); }
    int status = 0;
    if (child < 0 || waitpid(child, &status, 0) < 0) result = E_FAIL;
    else result = WIFEXITED(status) ? (unsigned int)WEXITSTATUS(status) : E_FAIL;
    free(program);
    free(line);
    return result;
}
