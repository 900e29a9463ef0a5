/* Stand-in for the native raxfer.dll (023's RAXfer and UserInfo), the remote agent transfer library.
   It reaches the agent of this machine only: a target is this machine when its address is 0, a
   loopback address or one of this machine's own, or its host name is empty, "localhost" or this
   machine's name; any other target answers IOError ("Unable to contact the remote agent").
   - Execute starts the program here (backslashes read as slashes; a program ending in .exe runs under
     mono), waits for it when asked (the timeout in seconds, -1 for none) and hands back its exit code
     and standard output. Get/Put/Delete copy and delete files here, making the destination's folder.
   - HTTPPing answers this machine's name, system and release as XML; Request and HTTPRequest send the
     request over plain HTTP to the target's agent port (RAXFER_AGENT_PORT, 9593 when unset), to any
     address, and return the reply's headers and body.
   - The secured credential strings are this stand-in's own: the parts are packed with their lengths
     and XOR-ed with a fixed byte stream, then written in hex. That only hides them from a glance.
   - Strings cross as Mono's BSTRs: UTF-16 units after a 4-byte byte count, the block from malloc.
   Built as libraxfer.so (023's dllmap). */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <errno.h>
#include <fcntl.h>
#include <ifaddrs.h>
#include <netdb.h>
#include <netinet/in.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/utsname.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

#define RAX_SUCCESS 0
#define RAX_TIMEOUT 1801
#define RAX_PARAM_ERROR 1802
#define RAX_IO_ERROR 1803
#define RAX_PROTOCOL_ERROR 1805
#define RAX_RESOLVE_ERROR 1806
#define RAX_ACCESS_ERROR 1893

#pragma pack(push, 1)
typedef struct {
    int osType;
    const char *pszHostName;
    uint32_t ipAddress;
    int certHint;
} RAXferTarget;
#pragma pack(pop)

typedef uint16_t *BSTR;

static char key_pair_path[4096];
static int ntlm_enabled, ntrpc_enabled;

/* ---- BSTRs ---- */

static BSTR bstr_from_units(const uint16_t *units, uint32_t count)
{
    uint32_t *block = malloc(4 + (count + 1) * 2);
    if (!block) return NULL;
    block[0] = count * 2;
    BSTR s = (BSTR)(block + 1);
    if (count) memcpy(s, units, count * 2);
    s[count] = 0;
    return s;
}

/* Each byte becomes one unit (the library's UTF-8 over BSTR convention). */
static BSTR bstr_from_bytes(const char *bytes, size_t length)
{
    uint16_t *units = malloc((length + 1) * 2);
    for (size_t i = 0; i < length; i++) units[i] = (unsigned char)bytes[i];
    BSTR s = bstr_from_units(units, (uint32_t)length);
    free(units);
    return s;
}

static uint32_t bstr_units(const BSTR s)
{
    return s ? ((const uint32_t *)s)[-1] / 2 : 0;
}

static void bstr_free(BSTR s)
{
    if (s) free(((uint32_t *)s) - 1);
}

/* ---- targets ---- */

static int is_this_machine(const RAXferTarget *target)
{
    if (!target) return 0;
    if (target->ipAddress == 0) {
        char host[256] = "";
        const char *name = target->pszHostName;
        if (!name || !*name || !strcasecmp(name, "localhost")) return 1;
        gethostname(host, sizeof host - 1);
        return !strcasecmp(name, host);
    }
    struct in_addr address;
    address.s_addr = target->ipAddress;
    if ((ntohl(address.s_addr) >> 24) == 127) return 1;
    struct ifaddrs *list, *it;
    int found = 0;
    if (getifaddrs(&list) == 0) {
        for (it = list; it && !found; it = it->ifa_next)
            if (it->ifa_addr && it->ifa_addr->sa_family == AF_INET
                && ((struct sockaddr_in *)it->ifa_addr)->sin_addr.s_addr == address.s_addr)
                found = 1;
        freeifaddrs(list);
    }
    return found;
}

static char *local_path(const char *path)
{
    char *copy = strdup(path), *p;
    for (p = copy; *p; p++) if (*p == '\\') *p = '/';
    return copy;
}

static void make_parent_folders(const char *path)
{
    char *copy = strdup(path), *p;
    for (p = copy + 1; *p; p++) {
        if (*p == '/') { *p = 0; mkdir(copy, 0755); *p = '/'; }
    }
    free(copy);
}

/* ---- set-up ---- */

int RAXferSetKeyPairPath(const char *path)
{
    snprintf(key_pair_path, sizeof key_pair_path, "%s", path ? path : "");
    return RAX_SUCCESS;
}

void RAXferShutdown(void)
{
}

int RAXferSetNTLMUsers(const char *userInfo)
{
    return userInfo ? RAX_SUCCESS : RAX_PARAM_ERROR;
}

int RAXferSetNTLMUser(const char *domain, const char *user, const char *password)
{
    return user ? RAX_SUCCESS : RAX_PARAM_ERROR;
}

/* The enable calls answer nonzero for success. */
int RAXferEnableNTLM(int enable)
{
    ntlm_enabled = enable;
    return 1;
}

int RAXferEnableNTRPC(int enable)
{
    ntrpc_enabled = enable;
    return 1;
}

/* ---- execute ---- */

int RAXferExecute(RAXferTarget *target, const char *app, const char *parameters, int wait, int secTimeout,
    int *exitCode, BSTR *output)
{
    *exitCode = 0;
    *output = NULL;
    if (!app || !*app) return RAX_PARAM_ERROR;
    if (!is_this_machine(target)) return RAX_IO_ERROR;
    char *program = local_path(app);
    size_t length = strlen(program);
    int underMono = length > 4 && !strcasecmp(program + length - 4, ".exe");
    char *command;
    if (asprintf(&command, "%s'%s' %s", underMono ? "exec mono " : "exec ", program, parameters ? parameters : "") < 0) {
        free(program);
        return RAX_PARAM_ERROR;
    }
    free(program);
    int out[2];
    if (pipe(out) != 0) { free(command); return RAX_IO_ERROR; }
    pid_t pid = fork();
    if (pid < 0) { free(command); close(out[0]); close(out[1]); return RAX_IO_ERROR; }
    if (pid == 0) {
        if (!wait) {
            setsid();
            if (fork() != 0) _exit(0);
            int none = open("/dev/null", O_WRONLY);
            dup2(none, out[1]);
        }
        dup2(out[1], 1);
        close(out[0]);
        close(out[1]);
        execl("/bin/sh", "sh", "-c", command, (char *)NULL);
        _exit(127);
    }
    free(command);
    close(out[1]);
    if (!wait) {
        int status;
        close(out[0]);
        waitpid(pid, &status, 0);
        *output = bstr_from_bytes("", 0);
        return RAX_SUCCESS;
    }
    fcntl(out[0], F_SETFL, O_NONBLOCK);
    char *text = NULL;
    size_t size = 0;
    time_t deadline = secTimeout > 0 ? time(NULL) + secTimeout : 0;
    int status = 0, done = 0, timedOut = 0;
    for (;;) {
        char buffer[4096];
        ssize_t n = read(out[0], buffer, sizeof buffer);
        if (n > 0) {
            text = realloc(text, size + n);
            memcpy(text + size, buffer, n);
            size += n;
            continue;
        }
        if (n == 0) break;
        if (!done && waitpid(pid, &status, WNOHANG) == pid) done = 1;
        if (deadline && time(NULL) > deadline) { timedOut = 1; break; }
        usleep(10000);
    }
    close(out[0]);
    if (timedOut) {
        kill(pid, SIGKILL);
        waitpid(pid, &status, 0);
        free(text);
        return RAX_TIMEOUT;
    }
    if (!done) waitpid(pid, &status, 0);
    *exitCode = WIFEXITED(status) ? WEXITSTATUS(status) : -1;
    *output = bstr_from_bytes(text ? text : "", size);
    free(text);
    return RAX_SUCCESS;
}

/* ---- files ---- */

static int copy_file(const char *from, const char *to)
{
    if (!from || !to || !*from || !*to) return RAX_PARAM_ERROR;
    char *source = local_path(from), *destination = local_path(to);
    int result = RAX_IO_ERROR;
    FILE *in = fopen(source, "rb"), *out = NULL;
    if (in) {
        make_parent_folders(destination);
        out = fopen(destination, "wb");
    }
    if (in && out) {
        char buffer[65536];
        size_t n;
        result = RAX_SUCCESS;
        while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
            if (fwrite(buffer, 1, n, out) != n) { result = RAX_IO_ERROR; break; }
    } else if (in || errno == EACCES) {
        result = RAX_ACCESS_ERROR;
    }
    if (in) fclose(in);
    if (out && fclose(out) != 0) result = RAX_IO_ERROR;
    free(source);
    free(destination);
    return result;
}

int RAXferGetFile(RAXferTarget *target, const char *source, const char *destination)
{
    return is_this_machine(target) ? copy_file(source, destination) : RAX_IO_ERROR;
}

int RAXferPutFile(RAXferTarget *target, const char *source, const char *destination)
{
    return is_this_machine(target) ? copy_file(source, destination) : RAX_IO_ERROR;
}

int RAXferDeleteFile(RAXferTarget *target, const char *path)
{
    if (!path || !*path) return RAX_PARAM_ERROR;
    if (!is_this_machine(target)) return RAX_IO_ERROR;
    char *file = local_path(path);
    int result = unlink(file) == 0 ? RAX_SUCCESS : errno == EACCES ? RAX_ACCESS_ERROR : RAX_IO_ERROR;
    free(file);
    return result;
}

/* ---- ping and HTTP ---- */

int RAXferHTTPPing(RAXferTarget *target, const char *options, BSTR *pong)
{
    *pong = NULL;
    if (!is_this_machine(target)) return RAX_IO_ERROR;
    char host[256] = "", *xml;
    struct utsname system;
    gethostname(host, sizeof host - 1);
    uname(&system);
    int length = asprintf(&xml, "<?xml version=\"1.0\" encoding=\"utf-8\"?><pong><computer>%s</computer>"
        "<os>%s</os><release>%s</release></pong>", host, system.sysname, system.release);
    if (length < 0) return RAX_IO_ERROR;
    *pong = bstr_from_bytes(xml, length);
    free(xml);
    return RAX_SUCCESS;
}

static int http_exchange(RAXferTarget *target, const char *verb, const char *path, const char *headers,
    const unsigned char *body, int *httpStatus, BSTR *responseHeaders, int *responseLength, void **responseBody)
{
    *responseHeaders = NULL;
    *responseLength = 0;
    *responseBody = NULL;
    if (!target || !verb || !path) return RAX_PARAM_ERROR;
    struct sockaddr_in address;
    memset(&address, 0, sizeof address);
    address.sin_family = AF_INET;
    const char *port = getenv("RAXFER_AGENT_PORT");
    address.sin_port = htons(port && *port ? atoi(port) : 9593);
    address.sin_addr.s_addr = target->ipAddress;
    if (!target->ipAddress) {
        struct hostent *entry = gethostbyname(target->pszHostName && *target->pszHostName ? target->pszHostName : "localhost");
        if (!entry || entry->h_addrtype != AF_INET) return RAX_RESOLVE_ERROR;
        memcpy(&address.sin_addr, entry->h_addr_list[0], 4);
    }
    int s = socket(AF_INET, SOCK_STREAM, 0);
    if (s < 0 || connect(s, (struct sockaddr *)&address, sizeof address) != 0) {
        if (s >= 0) close(s);
        return RAX_IO_ERROR;
    }
    /* The caller's headers carry Content-Length; the body is that long. */
    long contentLength = 0;
    const char *mark = headers ? strcasestr(headers, "Content-Length:") : NULL;
    if (mark) contentLength = atol(mark + 15);
    char *request;
    int length = asprintf(&request, "%s %s HTTP/1.0\r\nHost: %s\r\nConnection: close\r\n%s\r\n", verb, path,
        inet_ntoa(address.sin_addr), headers ? headers : "");
    int failed = length < 0 || send(s, request, length, 0) != length
        || (contentLength > 0 && body && send(s, body, contentLength, 0) != contentLength);
    if (length >= 0) free(request);
    if (failed) { close(s); return RAX_IO_ERROR; }
    char *reply = NULL;
    size_t size = 0;
    char buffer[8192];
    ssize_t n;
    while ((n = recv(s, buffer, sizeof buffer, 0)) > 0) {
        reply = realloc(reply, size + n + 1);
        memcpy(reply + size, buffer, n);
        size += n;
    }
    close(s);
    if (!reply) return RAX_PROTOCOL_ERROR;
    reply[size] = 0;
    char *end = strstr(reply, "\r\n\r\n");
    int status = 0;
    if (!end || sscanf(reply, "HTTP/%*s %d", &status) != 1) { free(reply); return RAX_PROTOCOL_ERROR; }
    char *lineEnd = strstr(reply, "\r\n");
    size_t headerStart = lineEnd - reply + 2, headerLength = end + 2 - (lineEnd + 2);
    if (httpStatus) *httpStatus = status;
    *responseHeaders = bstr_from_bytes(reply + headerStart, headerLength);
    size_t bodyStart = end + 4 - reply;
    *responseLength = (int)(size - bodyStart);
    if (*responseLength > 0) {
        *responseBody = malloc(*responseLength);
        memcpy(*responseBody, reply + bodyStart, *responseLength);
    }
    free(reply);
    return RAX_SUCCESS;
}

int RAXferRequest(RAXferTarget *target, const char *verb, const char *path, const char *headers,
    const unsigned char *body, BSTR *responseHeaders, int *responseLength, void **responseBody)
{
    return http_exchange(target, verb, path, headers, body, NULL, responseHeaders, responseLength, responseBody);
}

int RAXferHTTPRequest(RAXferTarget *target, const char *verb, const char *path, const char *headers,
    const unsigned char *body, int *httpStatus, BSTR *responseHeaders, int *responseLength, void **responseBody)
{
    return http_exchange(target, verb, path, headers, body, httpStatus, responseHeaders, responseLength, responseBody);
}

int RAXferFreeResponse(void *body)
{
    free(body);
    return RAX_SUCCESS;
}

/* ---- secured credentials ---- */

static void scramble(unsigned char *data, size_t length)
{
    uint32_t state = 0x5241584Du;
    for (size_t i = 0; i < length; i++) {
        state ^= state << 13; state ^= state >> 17; state ^= state << 5;
        data[i] ^= (unsigned char)state;
    }
}

typedef struct { unsigned char *data; size_t length; } Buffer;

static void put_part(Buffer *b, const void *part, uint32_t length)
{
    b->data = realloc(b->data, b->length + 4 + length);
    memcpy(b->data + b->length, &length, 4);
    if (length) memcpy(b->data + b->length + 4, part, length);
    b->length += 4 + length;
}

/* kind 'L' (a list of BSTR triples) or 'U' (one triple of raw bytes), scrambled, in hex. */
static BSTR seal(char kind, Buffer *b)
{
    scramble(b->data, b->length);
    uint16_t *units = malloc((b->length * 2 + 1) * 2);
    static const char hex[] = "0123456789abcdef";
    units[0] = (unsigned char)kind;
    for (size_t i = 0; i < b->length; i++) {
        units[1 + 2 * i] = hex[b->data[i] >> 4];
        units[2 + 2 * i] = hex[b->data[i] & 15];
    }
    BSTR s = bstr_from_units(units, (uint32_t)(b->length * 2 + 1));
    free(units);
    free(b->data);
    return s;
}

static int unseal(char kind, const BSTR secured, Buffer *b)
{
    uint32_t count = bstr_units(secured);
    if (count < 1 || secured[0] != (unsigned char)kind || (count - 1) % 2) return 0;
    b->length = (count - 1) / 2;
    b->data = malloc(b->length + 1);
    for (size_t i = 0; i < b->length; i++) {
        unsigned value = 0;
        for (int j = 1; j <= 2; j++) {
            uint16_t c = secured[2 * i + j];
            if (c >= '0' && c <= '9') value = value * 16 + (c - '0');
            else if (c >= 'a' && c <= 'f') value = value * 16 + (c - 'a' + 10);
            else { free(b->data); return 0; }
        }
        b->data[i] = (unsigned char)value;
    }
    scramble(b->data, b->length);
    return 1;
}

static int take_part(Buffer *b, size_t *at, unsigned char **part, uint32_t *length)
{
    if (*at + 4 > b->length) return 0;
    memcpy(length, b->data + *at, 4);
    if (*at + 4 + *length > b->length) return 0;
    *part = b->data + *at + 4;
    *at += 4 + *length;
    return 1;
}

int RAXferSecureUserList(BSTR *secured, int users, BSTR *domains, BSTR *usernames, BSTR *passwords)
{
    *secured = NULL;
    if (users < 0) return 0;
    Buffer b = { NULL, 0 };
    uint32_t count = (uint32_t)users;
    put_part(&b, &count, 4);
    for (int i = 0; i < users; i++) {
        BSTR *parts[3] = { &domains[i], &usernames[i], &passwords[i] };
        for (int j = 0; j < 3; j++) {
            put_part(&b, *parts[j], bstr_units(*parts[j]) * 2);
            /* Mono frees the BSTRs of an in-array as plain blocks, which they are not: they are
               released here as BSTRs and their places cleared. */
            bstr_free(*parts[j]);
            *parts[j] = NULL;
        }
    }
    *secured = seal('L', &b);
    return *secured != NULL;
}

/* The arrays end with a null entry, so that RAXferFreeBSTRArray finds their end. */
int RAXferGetUserList(BSTR secured, int *users, BSTR **domains, BSTR **usernames, BSTR **passwords)
{
    Buffer b;
    size_t at = 0;
    unsigned char *part;
    uint32_t length, count;
    *users = 0;
    *domains = *usernames = *passwords = NULL;
    if (!unseal('L', secured, &b)) return 0;
    if (!take_part(&b, &at, &part, &length) || length != 4) { free(b.data); return 0; }
    memcpy(&count, part, 4);
    BSTR *lists[3];
    for (int j = 0; j < 3; j++) lists[j] = calloc(count + 1, sizeof(BSTR));
    for (uint32_t i = 0; i < count; i++) {
        for (int j = 0; j < 3; j++) {
            if (!take_part(&b, &at, &part, &length)) {
                for (int k = 0; k < 3; k++) { for (uint32_t m = 0; m < count; m++) bstr_free(lists[k][m]); free(lists[k]); }
                free(b.data);
                return 0;
            }
            lists[j][i] = bstr_from_units((uint16_t *)part, length / 2);
        }
    }
    free(b.data);
    *users = (int)count;
    *domains = lists[0];
    *usernames = lists[1];
    *passwords = lists[2];
    return 1;
}

void RAXferFreeBSTRArray(BSTR *array)
{
    if (!array) return;
    for (BSTR *it = array; *it; it++) bstr_free(*it);
    free(array);
}

int RAXferSecureUser(BSTR *secured, const unsigned char *domain, int domainLength, const unsigned char *username,
    int usernameLength, const unsigned char *password, int passwordLength)
{
    Buffer b = { NULL, 0 };
    put_part(&b, domain, domain ? domainLength : 0);
    put_part(&b, username, username ? usernameLength : 0);
    put_part(&b, password, password ? passwordLength : 0);
    *secured = seal('U', &b);
    return *secured != NULL;
}

int RAXferGetUser(BSTR secured, unsigned char **domain, int *domainLength, unsigned char **username,
    int *usernameLength, unsigned char **password, int *passwordLength)
{
    Buffer b;
    size_t at = 0;
    unsigned char **parts[3] = { domain, username, password };
    int *lengths[3] = { domainLength, usernameLength, passwordLength };
    for (int j = 0; j < 3; j++) { *parts[j] = NULL; *lengths[j] = 0; }
    if (!unseal('U', secured, &b)) return 0;
    for (int j = 0; j < 3; j++) {
        unsigned char *part;
        uint32_t length;
        if (!take_part(&b, &at, &part, &length)) {
            for (int k = 0; k < j; k++) { free(*parts[k]); *parts[k] = NULL; *lengths[k] = 0; }
            free(b.data);
            return 0;
        }
        if (length) {
            *parts[j] = malloc(length);
            memcpy(*parts[j], part, length);
            *lengths[j] = (int)length;
        }
    }
    free(b.data);
    return 1;
}

void RAXferFreeUserData(void *data)
{
    free(data);
}
