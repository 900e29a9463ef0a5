/* Stand-in for the console's native CyviVia.ManagementSuite.WinConsole.Win32.DLL: GetPassword, which
   reads the database password stored under a connection's registry key. The key is read from Mono's
   registry (one values.xml per key, under MONO_REGISTRY_PATH or /etc/mono/registry for
   HKEY_LOCAL_MACHINE, ~/.mono/registry for HKEY_CURRENT_USER). Only a plain password (a string
   value) is given back: one stored encrypted ("PWD Encrypted" 1) is refused. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The text of the named value of type string, XML entities decoded, or NULL. */
static char *value(const char *xml, const char *name)
{
	char pattern[128], *result, *out;
	const char *at, *end, *open;

	snprintf(pattern, sizeof pattern, "name=\"%s\"", name);
	at = strstr(xml, pattern);
	if (at == NULL || (open = strchr(at, '>')) == NULL || (end = strstr(open, "</value>")) == NULL)
		return NULL;
	if (!strstr(at, "type=\"string\"") || strstr(at, "type=\"string\"") > open)
		return NULL;
	result = out = malloc(end - open);
	for (at = open + 1; at < end; at++) {
		static const char *entities[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
		size_t i;
		for (i = 0; i < 5 && strncmp(at, entities[i][0], strlen(entities[i][0])) != 0; i++)
			;
		if (i < 5) {
			*out++ = entities[i][1][0];
			at += strlen(entities[i][0]) - 1;
		} else
			*out++ = *at;
	}
	*out = 0;
	return result;
}

/* core names the machine (this one); key_path is the key's full name, HKEY_LOCAL_MACHINE\...;
   the password goes into pwd (pwd_size characters at most, with its end). */
int GetPassword(const char *core, const char *key_path, int pwd_size, char *pwd)
{
	const char *root = getenv("MONO_REGISTRY_PATH"), *sub, *home = getenv("HOME");
	char path[4096], *xml, *password, *encrypted, *p;
	FILE *file;
	long length;
	int ok = 0;

	(void)core;
	if (pwd_size > 0)
		pwd[0] = 0;
	if (strncmp(key_path, "HKEY_LOCAL_MACHINE\\", 19) == 0) {
		sub = key_path + 19;
		snprintf(path, sizeof path, "%s/LocalMachine/", root != NULL ? root : "/etc/mono/registry");
	} else if (strncmp(key_path, "HKEY_CURRENT_USER\\", 18) == 0) {
		sub = key_path + 18;
		snprintf(path, sizeof path, "%s/.mono/registry/CurrentUser/", home != NULL ? home : "");
	} else
		return 0;
	p = path + strlen(path);
	for (; *sub && p < path + sizeof path - 12; sub++)
		*p++ = *sub == '\\' ? '/' : (char)tolower((unsigned char)*sub);
	strcpy(p, "/values.xml");
	if ((file = fopen(path, "rb")) == NULL)
		return 0;
	fseek(file, 0, SEEK_END);
	length = ftell(file);
	rewind(file);
	xml = malloc(length + 1);
	xml[fread(xml, 1, length, file)] = 0;
	fclose(file);
	encrypted = strstr(xml, "name=\"PWD Encrypted\"");
	password = value(xml, "Password");
	if (password != NULL && (encrypted == NULL || strstr(encrypted, ">1<") != strchr(encrypted, '>'))) {
		snprintf(pwd, pwd_size, "%s", password);
		ok = 1;
	}
	free(password);
	free(xml);
	return ok;
}
