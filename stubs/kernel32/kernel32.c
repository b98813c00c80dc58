/* STAND-IN for the three Kernel32.dll calls of iVoice's cleanup (FindFirstFile, FindNextFile,
 * FindClose), which have no library here. They list a folder's entries with opendir/readdir and
 * fill FindData as the service lays it out: eleven ints, then the name in 260 bytes and the short
 * name in 14. The pattern's folder may be written with backslashes; every entry matches it, as
 * "*.*" does. A folder that cannot be read gives INVALID_HANDLE_VALUE (-1). Mapped by
 * iVoice.exe.config. */
#include <dirent.h>
#include <string.h>
#include <stdlib.h>

typedef struct {
	int ints[11];
	char fileName[260];
	char alternateFileName[14];
} FindData;

static int fill(DIR *d, FindData *f)
{
	struct dirent *e = readdir(d);
	if (e == NULL)
		return 0;
	memset(f, 0, sizeof(FindData));
	strncpy(f->fileName, e->d_name, sizeof(f->fileName) - 1);
	return 1;
}

void *FindFirstFile(const char *pattern, FindData *f)
{
	char *path = strdup(pattern), *p, *slash = NULL;
	DIR *d;
	for (p = path; *p; p++)
		if (*p == '\\' || *p == '/') {
			*p = '/';
			slash = p;
		}
	if (slash == NULL)
		strcpy(path, ".");
	else
		slash[slash == path ? 1 : 0] = 0;
	d = opendir(path);
	free(path);
	if (d != NULL && !fill(d, f)) {
		closedir(d);
		d = NULL;
	}
	return d != NULL ? (void *)d : (void *)-1;
}

int FindNextFile(void *handle, FindData *f)
{
	return handle != NULL && fill((DIR *)handle, f);
}

int FindClose(void *handle)
{
	return handle != NULL && closedir((DIR *)handle) == 0;
}
