/* Stand-in for the native CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll (007's Win32 class),
   the members 007 calls: an MSI's ProductCode read from its Property table with libmsi (Debian's
   msitools); processes started detached (a program ending in .exe runs under mono; backslashes
   of its path read as slashes, as Windows takes them); counting semaphores (POSIX). The scheduler
   service that NotifyScheduler wakes is not here: it answers 0 and wakes nothing. The ESWD
   (AutoInstall) package format that GetAiGuid reads is the maker's: it finds no GUID. Built as
   libswdwin32.so (007's dllmap). */
#include <semaphore.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include <sys/wait.h>
#include "msi.h"

int GetMsiProductCode(const char *srcFile, char *guid, int length)
{
    int found = 0;
    LibmsiDatabase *db = libmsi_database_new(srcFile, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
    if (!db) return 0;
    LibmsiQuery *q = libmsi_query_new(db, "SELECT `Value` FROM `Property` WHERE `Property` = 'ProductCode'", NULL);
    if (q && libmsi_query_execute(q, NULL, NULL)) {
        LibmsiRecord *rec = libmsi_query_fetch(q, NULL);
        if (rec) {
            char *value = libmsi_record_get_string(rec, 1);
            if (value && *value && (int)strlen(value) < length) {
                strcpy(guid, value);
                found = 1;
            }
            if (value) g_free(value);
            g_object_unref(rec);
        }
    }
    if (q) g_object_unref(q);
    g_object_unref(db);
    return found;
}

int GetAiGuid(const char *srcFile, char *guid)
{
    (void)srcFile; (void)guid;
    return 0;
}

int NotifyScheduler(const char *coreServerName)
{
    (void)coreServerName;
    return 0;
}

/* Runs the command line through /bin/sh in a process of its own session, without waiting. */
static int start_detached(const char *commandLine)
{
    if (!commandLine || !*commandLine) return 0;
    size_t n = strlen(commandLine);
    char *cmd = malloc(n + 8);
    const char *rest = commandLine;
    char *out = cmd;
    /* The program: its first (possibly quoted) word. */
    int quoted = *rest == '"';
    const char *end = quoted ? strchr(rest + 1, '"') : strchr(rest, ' ');
    if (!end) end = rest + n; else if (quoted) end++;
    size_t plen = end - rest;
    if (plen >= 4 && strncasecmp(end - (quoted ? 5 : 4), ".exe", 4) == 0) { strcpy(out, "mono "); out += 5; }
    for (const char *p = rest; p < end; p++) *out++ = *p == '\\' ? '/' : *p;
    strcpy(out, end);
    pid_t pid = fork();
    if (pid < 0) { free(cmd); return 0; }
    if (pid == 0) {
        setsid();
        if (fork() != 0) _exit(0);
        execl("/bin/sh", "sh", "-c", cmd, (char *)NULL);
        _exit(127);
    }
    waitpid(pid, NULL, 0);
    free(cmd);
    return 1;
}

int CreateDesktopInteractProcessNoWait(const char *commandLine) { return start_detached(commandLine); }

int CreateDetachedProcessNoWait(const char *commandLine) { return start_detached(commandLine); }

int64_t SemaphoreCreate(int slots)
{
    sem_t *sem = malloc(sizeof(sem_t));
    if (!sem || sem_init(sem, 0, slots) != 0) { free(sem); return 0; }
    return (int64_t)(intptr_t)sem;
}

int SemaphoreWait(int64_t semaphore)
{
    return semaphore && sem_wait((sem_t *)(intptr_t)semaphore) == 0 ? 1 : 0;
}

void SemaphoreRelease(int64_t semaphore)
{
    if (semaphore) sem_post((sem_t *)(intptr_t)semaphore);
}

void SemaphoreClose(int64_t semaphore)
{
    if (!semaphore) return;
    sem_destroy((sem_t *)(intptr_t)semaphore);
    free((void *)(intptr_t)semaphore);
}
