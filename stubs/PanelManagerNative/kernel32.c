/* Stand-in for the kernel32 INI calls of the agent configuration (010/082's INIParser and
 * GetCoreInfo): GetPrivateProfileString(W), GetPrivateProfileSection(Names),
 * WritePrivateProfileString and WritePrivateProfileSection with Windows' answers, over the INI file
 * itself (sections and keys matched without regard to case; a key or section written with a NULL
 * value or key is removed). Mapped by PanelManager.dll.config. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

typedef struct { char **lines; int count; } Ini;

static void path(const char *in, char *out, size_t size)
{
	size_t i;
	for (i = 0; in[i] && i + 1 < size; i++)
		out[i] = in[i] == '\\' ? '/' : in[i];
	out[i] = 0;
}

static void load(const char *file, Ini *ini)
{
	char p[4096], buf[8192];
	FILE *f;
	ini->lines = NULL; ini->count = 0;
	path(file, p, sizeof p);
	if (!(f = fopen(p, "r")))
		return;
	while (fgets(buf, sizeof buf, f)) {
		buf[strcspn(buf, "\r\n")] = 0;
		ini->lines = realloc(ini->lines, sizeof(char *) * (ini->count + 1));
		ini->lines[ini->count++] = strdup(buf);
	}
	fclose(f);
}

static int save(const char *file, Ini *ini)
{
	char p[4096];
	FILE *f;
	int i;
	path(file, p, sizeof p);
	if (!(f = fopen(p, "w")))
		return 0;
	for (i = 0; i < ini->count; i++)
		fprintf(f, "%s\r\n", ini->lines[i]);
	fclose(f);
	return 1;
}

static void drop(Ini *ini)
{
	int i;
	for (i = 0; i < ini->count; i++)
		free(ini->lines[i]);
	free(ini->lines);
}

static const char *skip(const char *s) { while (isspace((unsigned char)*s)) s++; return s; }

/* Whether the line is a section header; its name goes into name. */
static int header(const char *line, char *name, size_t size)
{
	const char *s = skip(line), *e;
	if (*s != '[' || !(e = strchr(s, ']')))
		return 0;
	snprintf(name, size, "%.*s", (int)(e - s - 1), s + 1);
	return 1;
}

static int find_section(Ini *ini, const char *app)
{
	char name[1024];
	int i;
	for (i = 0; i < ini->count; i++)
		if (header(ini->lines[i], name, sizeof name) && !strcasecmp(name, app))
			return i;
	return -1;
}

static int section_end(Ini *ini, int start)
{
	char name[1024];
	int i;
	for (i = start + 1; i < ini->count; i++)
		if (header(ini->lines[i], name, sizeof name))
			return i;
	return ini->count;
}

/* The line of the key in the section at start, -1 when absent; *value at its value. */
static int find_key(Ini *ini, int start, const char *key, const char **value)
{
	int i, end = section_end(ini, start);
	for (i = start + 1; i < end; i++) {
		const char *s = skip(ini->lines[i]), *eq = strchr(s, '=');
		size_t k;
		if (!eq || *s == ';')
			continue;
		k = eq - s;
		while (k > 0 && isspace((unsigned char)s[k - 1])) k--;
		if (strlen(key) == k && !strncasecmp(s, key, k)) {
			if (value) *value = skip(eq + 1);
			return i;
		}
	}
	return -1;
}

static void insert(Ini *ini, int at, const char *text)
{
	ini->lines = realloc(ini->lines, sizeof(char *) * (ini->count + 1));
	memmove(ini->lines + at + 1, ini->lines + at, sizeof(char *) * (ini->count - at));
	ini->lines[at] = strdup(text);
	ini->count++;
}

static void removeat(Ini *ini, int at, int count)
{
	int i;
	for (i = 0; i < count; i++)
		free(ini->lines[at + i]);
	memmove(ini->lines + at, ini->lines + at + count, sizeof(char *) * (ini->count - at - count));
	ini->count -= count;
}

/* Appends s and a NUL to out (size n, one place kept for the final NUL); the count written. */
static unsigned put(char *out, unsigned pos, unsigned n, const char *s)
{
	size_t len = strlen(s);
	if (n < 2 || pos + 1 >= n)
		return pos;
	if (pos + len + 1 >= n)
		len = n - pos - 2;
	memcpy(out + pos, s, len);
	out[pos + len] = 0;
	return pos + len + 1;
}

static unsigned get_string(const char *app, const char *key, const char *def, char *out, unsigned n, const char *file)
{
	Ini ini;
	unsigned pos = 0;
	int s;
	char value[8192];
	if (!out || !n)
		return 0;
	load(file, &ini);
	value[0] = 0;
	if (!app) {
		char name[1024];
		int i;
		for (i = 0; i < ini.count; i++)
			if (header(ini.lines[i], name, sizeof name))
				pos = put(out, pos, n, name);
		out[pos] = 0;
		drop(&ini);
		return pos;
	}
	s = find_section(&ini, app);
	if (!key) {
		int i, end;
		if (s >= 0)
			for (i = s + 1, end = section_end(&ini, s); i < end; i++) {
				const char *l = skip(ini.lines[i]), *eq = strchr(l, '=');
				if (eq && *l != ';') {
					snprintf(value, sizeof value, "%.*s", (int)(eq - l), l);
					pos = put(out, pos, n, value);
				}
			}
		out[pos] = 0;
		drop(&ini);
		return pos;
	}
	{
		const char *v = NULL;
		size_t len;
		if (s >= 0 && find_key(&ini, s, key, &v) >= 0)
			snprintf(value, sizeof value, "%s", v);
		else
			snprintf(value, sizeof value, "%s", def ? def : "");
		len = strlen(value);
		while (len > 0 && isspace((unsigned char)value[len - 1])) value[--len] = 0;
		if (len >= n) len = n - 1;
		memcpy(out, value, len);
		out[len] = 0;
		drop(&ini);
		return len;
	}
}

unsigned GetPrivateProfileString(const char *app, const char *key, const char *def, char *out, unsigned n, const char *file)
{
	return get_string(app, key, def, out, n, file);
}

unsigned GetPrivateProfileStringA(const char *app, const char *key, const char *def, char *out, unsigned n, const char *file)
{
	return get_string(app, key, def, out, n, file);
}

/* UTF-16 strings, narrowed (the INI files hold plain text). */
static char *narrow(const unsigned short *w)
{
	size_t i, n = 0;
	char *s;
	if (!w)
		return NULL;
	while (w[n]) n++;
	s = malloc(n + 1);
	for (i = 0; i < n; i++)
		s[i] = w[i] < 128 ? (char)w[i] : '?';
	s[n] = 0;
	return s;
}

unsigned GetPrivateProfileStringW(const unsigned short *app, const unsigned short *key, const unsigned short *def, unsigned short *out, unsigned n, const unsigned short *file)
{
	char *a = narrow(app), *k = narrow(key), *d = narrow(def), *f = narrow(file), *buf = malloc(n ? n : 1);
	unsigned i, len = get_string(a, k, d, buf, n, f);
	for (i = 0; i <= len && i < n; i++)
		out[i] = (unsigned char)buf[i];
	free(a); free(k); free(d); free(f); free(buf);
	return len;
}

unsigned GetPrivateProfileSectionNames(char *out, unsigned n, const char *file)
{
	return get_string(NULL, NULL, NULL, out, n, file);
}

unsigned GetPrivateProfileSection(const char *app, char *out, unsigned n, const char *file)
{
	Ini ini;
	unsigned pos = 0;
	int s, i, end;
	if (!out || !n)
		return 0;
	load(file, &ini);
	s = find_section(&ini, app);
	if (s >= 0)
		for (i = s + 1, end = section_end(&ini, s); i < end; i++)
			if (*skip(ini.lines[i]) && *skip(ini.lines[i]) != ';')
				pos = put(out, pos, n, skip(ini.lines[i]));
	out[pos] = 0;
	drop(&ini);
	return pos;
}

int WritePrivateProfileString(const char *app, const char *key, const char *value, const char *file)
{
	Ini ini;
	int s, k, ok;
	char line[8192];
	if (!app)
		return 0;
	load(file, &ini);
	s = find_section(&ini, app);
	if (!key) {
		if (s >= 0)
			removeat(&ini, s, section_end(&ini, s) - s);
	} else if (!value) {
		if (s >= 0 && (k = find_key(&ini, s, key, NULL)) >= 0)
			removeat(&ini, k, 1);
	} else {
		snprintf(line, sizeof line, "%s=%s", key, value);
		if (s < 0) {
			snprintf(line, sizeof line, "[%s]", app);
			insert(&ini, ini.count, line);
			s = ini.count - 1;
			snprintf(line, sizeof line, "%s=%s", key, value);
		}
		if ((k = find_key(&ini, s, key, NULL)) >= 0) {
			free(ini.lines[k]);
			ini.lines[k] = strdup(line);
		} else {
			int end = section_end(&ini, s);
			while (end > s + 1 && !*skip(ini.lines[end - 1])) end--;
			insert(&ini, end, line);
		}
	}
	ok = save(file, &ini);
	drop(&ini);
	return ok;
}

int WritePrivateProfileStringA(const char *app, const char *key, const char *value, const char *file)
{
	return WritePrivateProfileString(app, key, value, file);
}

int WritePrivateProfileSection(const char *app, const char *data, const char *file)
{
	Ini ini;
	int s, ok, at;
	const char *p;
	char line[1024];
	load(file, &ini);
	s = find_section(&ini, app);
	if (s < 0) {
		snprintf(line, sizeof line, "[%s]", app);
		insert(&ini, ini.count, line);
		s = ini.count - 1;
	}
	removeat(&ini, s + 1, section_end(&ini, s) - s - 1);
	for (p = data, at = s + 1; p && *p; p += strlen(p) + 1)
		insert(&ini, at++, p);
	ok = save(file, &ini);
	drop(&ini);
	return ok;
}
