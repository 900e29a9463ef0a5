/* Stand-in for the HTML Help viewer's hhctrl.ocx (a host program, not rebuilt here): HtmlHelpW answers
 * whether the compiled help file it is asked to show can be opened (a non-zero handle) and shows nothing;
 * HH_GET_LAST_ERROR reports the last failure as E_FAIL. Mapped by 031's dll.config. */
#include <stdio.h>
#include <stdint.h>
#include <string.h>

#define HH_GET_LAST_ERROR 0x0014
#define E_FAIL ((int32_t)0x80004005)

typedef struct { int32_t cbStruct; int32_t hr; void *description; } HH_LAST_ERROR;

static int32_t last_hr;

/* The UTF-16 path as a local one: ASCII kept, backslashes made slashes, a "::/topic" suffix dropped. */
static void path(const uint16_t *in, char *out, size_t size)
{
	size_t i;
	for (i = 0; in && in[i] && i + 1 < size; i++)
		out[i] = in[i] == '\\' ? '/' : (in[i] < 128 ? (char)in[i] : '_');
	out[i] = 0;
	char *topic = strstr(out, "::");
	if (topic) *topic = 0;
}

void *HtmlHelpW(void *window, const uint16_t *file, uint32_t command, uintptr_t data)
{
	if (command == HH_GET_LAST_ERROR) {
		HH_LAST_ERROR *error = (HH_LAST_ERROR *)data;
		if (error) { error->hr = last_hr; error->description = NULL; }
		return window;
	}
	char local[4096];
	path(file, local, sizeof local);
	FILE *chm = fopen(local, "rb");
	if (!chm) { last_hr = E_FAIL; return NULL; }
	fclose(chm);
	last_hr = 0;
	return (void *)1;
}
