/* Stand-in for the kernel32 calls of 049's IPMI and CMM scans (mapped by _DiscDll.dll.config):
   LoadLibrary and FreeLibrary load and release a library with dlopen/dlclose; CreateEvent gives
   a handle that CloseHandle releases. */
#include <dlfcn.h>
#include <stdlib.h>

void *LoadLibrary(const char *file) { return file == NULL ? NULL : dlopen(file, RTLD_NOW); }
int FreeLibrary(void *library) { return library != NULL && dlclose(library) == 0; }
void *CreateEvent(void *attributes, int manualReset, int initialState, const char *name)
{
	(void)attributes; (void)manualReset; (void)name;
	int *state = malloc(sizeof(int));
	if (state != NULL)
		*state = initialState;
	return state;
}
int CloseHandle(void *handle) { free(handle); return handle != NULL; }
