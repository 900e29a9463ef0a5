/* The few calls of libmsi (Debian's msitools, package libmsi0) that the MSI readers of this folder
   use, declared here so that the build needs no GLib headers. */
#ifndef SWD_MSI_H
#define SWD_MSI_H
typedef struct _LibmsiDatabase LibmsiDatabase;
typedef struct _LibmsiQuery LibmsiQuery;
typedef struct _LibmsiRecord LibmsiRecord;
typedef struct _LibmsiSummaryInfo LibmsiSummaryInfo;
typedef struct _GError GError;
LibmsiDatabase *libmsi_database_new(const char *path, unsigned flags, const char *persist, GError **error);
LibmsiQuery *libmsi_query_new(LibmsiDatabase *db, const char *query, GError **error);
int libmsi_query_execute(LibmsiQuery *query, LibmsiRecord *rec, GError **error);
LibmsiRecord *libmsi_query_fetch(LibmsiQuery *query, GError **error);
char *libmsi_record_get_string(const LibmsiRecord *rec, unsigned field);
int libmsi_record_get_int(const LibmsiRecord *rec, unsigned field);
int libmsi_record_is_null(const LibmsiRecord *rec, unsigned field);
LibmsiSummaryInfo *libmsi_summary_info_new(LibmsiDatabase *db, unsigned update_count, GError **error);
int libmsi_summary_info_get_int(LibmsiSummaryInfo *si, int prop, GError **error);
void g_object_unref(void *object);
void g_free(void *mem);
void g_clear_error(GError **error);
#define LIBMSI_DB_FLAGS_READONLY 1
#define LIBMSI_PROPERTY_WORDCOUNT 15
#endif
