/* Stand-in for the native parsemsi.dll (007's ParseMsi): lists the files that an MSI package needs
   beside it, read from the package with libmsi (Debian's msitools): its external cabinets (Media
   rows whose Cabinet does not start with '#') and, for files kept uncompressed (the summary's word
   count without the compressed bit, or a file marked noncompressed), each file's source path from
   the Directory and File tables (long names unless the word count asks for short ones). Each path
   is the package's folder joined with the file's path, and levelsInName the count of that path's
   parts. Built as libparsemsi.so, which Mono loads for DllImport("parsemsi.dll") through 007's
   dllmap. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "msi.h"

#define MAX_LISTS 64
typedef struct { char **paths; int *levels; int count, next; } FileList;
static FileList lists[MAX_LISTS];

typedef struct { char *id, *parent, *dir; } DirRow;

static void add(FileList *l, const char *path, int levels)
{
    l->paths = realloc(l->paths, sizeof(char *) * (l->count + 1));
    l->levels = realloc(l->levels, sizeof(int) * (l->count + 1));
    l->paths[l->count] = strdup(path);
    l->levels[l->count++] = levels;
}

/* One name of "short|long": the long one unless short names are asked for. */
static char *pick_name(const char *value, int shortNames)
{
    const char *bar = strchr(value, '|');
    if (!bar) return strdup(value);
    return shortNames ? strndup(value, bar - value) : strdup(bar + 1);
}

/* The source folder's name of a DefaultDir ("target:source"); NULL for "." (no folder of its own). */
static char *source_dir(const char *defaultDir, int shortNames)
{
    const char *colon = strchr(defaultDir, ':');
    char *name = pick_name(colon ? colon + 1 : defaultDir, shortNames);
    if (strcmp(name, ".") == 0) { free(name); return NULL; }
    return name;
}

static char *row_string(LibmsiRecord *rec, unsigned field)
{
    char *s = libmsi_record_is_null(rec, field) ? NULL : libmsi_record_get_string(rec, field);
    char *copy = s ? strdup(s) : NULL;
    if (s) g_free(s);
    return copy;
}

/* Prepends the folders of directory id (up to the root, which is the package's folder) to rel. */
static int dir_path(DirRow *dirs, int ndirs, const char *id, char sep, char *rel, size_t size, int shortNames)
{
    int levels = 0;
    for (int depth = 0; id && depth < 64; depth++) {
        DirRow *row = NULL;
        for (int i = 0; i < ndirs; i++) if (strcmp(dirs[i].id, id) == 0) { row = &dirs[i]; break; }
        if (!row || !row->parent || !*row->parent || strcmp(row->parent, row->id) == 0) break;
        char *name = source_dir(row->dir, shortNames);
        if (name) {
            size_t n = strlen(name), r = strlen(rel);
            if (n + 1 + r + 1 > size) { free(name); break; }
            memmove(rel + n + 1, rel, r + 1);
            memcpy(rel, name, n);
            rel[n] = sep;
            levels++;
            free(name);
        }
        id = row->parent;
    }
    return levels;
}

static void list_files(LibmsiDatabase *db, FileList *l, const char *folder, char sep)
{
    LibmsiSummaryInfo *si = libmsi_summary_info_new(db, 0, NULL);
    int wordCount = si ? libmsi_summary_info_get_int(si, LIBMSI_PROPERTY_WORDCOUNT, NULL) : 0;
    if (si) g_object_unref(si);
    int shortNames = wordCount & 1, compressed = wordCount & 2;
    char path[4096];
    LibmsiRecord *rec;

    LibmsiQuery *q = libmsi_query_new(db, "SELECT `Cabinet` FROM `Media`", NULL);
    if (q && libmsi_query_execute(q, NULL, NULL)) {
        while ((rec = libmsi_query_fetch(q, NULL))) {
            char *cab = row_string(rec, 1);
            if (cab && *cab && cab[0] != '#') {
                snprintf(path, sizeof path, "%s%s", folder, cab);
                add(l, path, 1);
            }
            free(cab);
            g_object_unref(rec);
        }
    }
    if (q) g_object_unref(q);

    DirRow *dirs = NULL; int ndirs = 0;
    q = libmsi_query_new(db, "SELECT `Directory`, `Directory_Parent`, `DefaultDir` FROM `Directory`", NULL);
    if (q && libmsi_query_execute(q, NULL, NULL)) {
        while ((rec = libmsi_query_fetch(q, NULL))) {
            dirs = realloc(dirs, sizeof(DirRow) * (ndirs + 1));
            dirs[ndirs].id = row_string(rec, 1);
            dirs[ndirs].parent = row_string(rec, 2);
            dirs[ndirs].dir = row_string(rec, 3);
            if (!dirs[ndirs].dir) dirs[ndirs].dir = strdup(".");
            ndirs++;
            g_object_unref(rec);
        }
    }
    if (q) g_object_unref(q);

    q = libmsi_query_new(db, "SELECT `File`.`FileName`, `File`.`Attributes`, `Component`.`Directory_` FROM `File`, `Component` "
                             "WHERE `File`.`Component_` = `Component`.`Component`", NULL);
    if (q && libmsi_query_execute(q, NULL, NULL)) {
        while ((rec = libmsi_query_fetch(q, NULL))) {
            int attributes = libmsi_record_is_null(rec, 2) ? 0 : libmsi_record_get_int(rec, 2);
            if ((attributes & 0x2000) || (!compressed && !(attributes & 0x4000))) {
                char *value = row_string(rec, 1), *dir = row_string(rec, 3);
                char rel[2048];
                char *name = pick_name(value ? value : "", shortNames);
                snprintf(rel, sizeof rel, "%s", name);
                int levels = 1 + dir_path(dirs, ndirs, dir, sep, rel, sizeof rel, shortNames);
                snprintf(path, sizeof path, "%s%s", folder, rel);
                add(l, path, levels);
                free(name); free(value); free(dir);
            }
            g_object_unref(rec);
        }
    }
    if (q) g_object_unref(q);
    for (int i = 0; i < ndirs; i++) { free(dirs[i].id); free(dirs[i].parent); free(dirs[i].dir); }
    free(dirs);
}

/* srcPath: where the package is kept (its folder prefixes each path); localPath: the file read. */
int GetMsiFilesInit(const char *srcPath, const char *ignore, const char *localPath, int *msiHandle)
{
    (void)ignore;
    *msiHandle = 0;
    int handle = 1;
    while (handle < MAX_LISTS && lists[handle].paths) handle++;
    if (handle == MAX_LISTS) return 0;
    LibmsiDatabase *db = libmsi_database_new(localPath && *localPath ? localPath : srcPath, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
    if (!db) return 0;
    const char *bs = strrchr(srcPath, '\\'), *fs = strrchr(srcPath, '/');
    const char *last = bs > fs ? bs : fs;
    char sep = last ? *last : '/';
    char folder[2048] = "";
    if (last) snprintf(folder, sizeof folder, "%.*s", (int)(last - srcPath + 1), srcPath);
    FileList *l = &lists[handle];
    memset(l, 0, sizeof *l);
    list_files(db, l, folder, sep);
    g_object_unref(db);
    if (!l->paths) add(l, "", 0), l->next = 1;   /* an empty list keeps its slot until read */
    *msiHandle = handle;
    return 1;
}

/* Writes the next path (at most size - 1 characters); 0 once the list is done, which frees it. */
int GetMsiFilesNext(int msiHandle, char *buffer, int size, int *levelsInName)
{
    *levelsInName = 0;
    if (msiHandle <= 0 || msiHandle >= MAX_LISTS || !lists[msiHandle].paths) return 0;
    FileList *l = &lists[msiHandle];
    if (l->next >= l->count) {
        for (int i = 0; i < l->count; i++) free(l->paths[i]);
        free(l->paths); free(l->levels);
        memset(l, 0, sizeof *l);
        return 0;
    }
    snprintf(buffer, size, "%s", l->paths[l->next]);
    *levelsInName = l->levels[l->next++];
    return 1;
}
