/*
 * Stand-in for the Windows kernel32 file calls that MapLibNET's Module imports and gtFile calls
 * (kernel32 cannot be had here). Each does the real work with POSIX calls:
 * CreateFile, ReadFile, WriteFile, SetFilePointer, CloseHandle, FlushFileBuffers, DeleteFile.
 * - a handle is the POSIX file descriptor + 1, so 0 (NULL, a file gtFile has not opened) is never a
 *   valid handle, as on Windows (as a descriptor it would be standard input);
 * - failures return what Windows returns (CreateFile INVALID_HANDLE_VALUE = -1, SetFilePointer
 *   INVALID_SET_FILE_POINTER = -1, the others 0) and leave the reason in errno, which Mono hands to
 *   Marshal.GetLastWin32Error;
 * - CreateFile takes GENERIC_READ / GENERIC_WRITE and the dispositions gtFile passes (CREATE_ALWAYS,
 *   OPEN_EXISTING); paths are char* strings (Mono marshals CharSet.Auto as UTF-8), `\` taken as `/`;
 *   the share mode gtFile passes, FILE_SHARE_READ, lets readers share a file and gives a writer it
 *   alone (flock), so saving over a file that is still open for reading fails, as on Windows;
 * - the serial-port imports have no callers and are not here.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/types.h>
#include <unistd.h>

#define GENERIC_READ  0x80000000u
#define GENERIC_WRITE 0x40000000u
#define CREATE_ALWAYS 2u
#define OPEN_EXISTING 3u

/* Copies a Windows path with `\` turned into `/`; the caller frees it. */
static char *posix_path(const char *path)
{
	char *p, *copy = strdup(path);

	if (copy != NULL)
		for (p = copy; *p != '\0'; p++)
			if (*p == '\\')
				*p = '/';
	return copy;
}

int CreateFile(const char *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
	       uint32_t flags, int template_file)
{
	int oflags, fd;
	char *path;

	(void)share; (void)security; (void)flags; (void)template_file;
	if (name == NULL) {
		errno = EINVAL;
		return -1;
	}
	oflags = (access & GENERIC_WRITE) ? O_WRONLY : O_RDONLY;
	if (disposition == CREATE_ALWAYS)
		oflags |= O_CREAT;
	else if (disposition != OPEN_EXISTING) {
		errno = EINVAL;
		return -1;
	}
	path = posix_path(name);
	if (path == NULL)
		return -1;
	fd = open(path, oflags, 0666);
	free(path);
	if (fd < 0)
		return -1;
	/* Truncated only once the writer has the file alone. */
	if (flock(fd, ((access & GENERIC_WRITE) ? LOCK_EX : LOCK_SH) | LOCK_NB) != 0 ||
	    (disposition == CREATE_ALWAYS && ftruncate(fd, 0) != 0)) {
		int err = errno;

		close(fd);
		errno = err;
		return -1;
	}
	return fd + 1;
}

/* Windows reads and writes a whole file request at once; short counts only at end of file. */
int ReadFile(int handle, void *buffer, uint32_t size, uint32_t *done, void *overlapped)
{
	uint32_t total = 0;
	ssize_t n;

	(void)overlapped;
	while (total < size) {
		n = read(handle - 1, (char *)buffer + total, size - total);
		if (n < 0 && errno == EINTR)
			continue;
		if (n < 0) {
			if (done != NULL)
				*done = total;
			return 0;
		}
		if (n == 0)
			break;
		total += (uint32_t)n;
	}
	if (done != NULL)
		*done = total;
	return 1;
}

int WriteFile(int handle, const void *buffer, uint32_t size, uint32_t *done, void *overlapped)
{
	uint32_t total = 0;
	ssize_t n;

	(void)overlapped;
	while (total < size) {
		n = write(handle - 1, (const char *)buffer + total, size - total);
		if (n < 0 && errno == EINTR)
			continue;
		if (n <= 0) {
			if (done != NULL)
				*done = total;
			return 0;
		}
		total += (uint32_t)n;
	}
	if (done != NULL)
		*done = total;
	return 1;
}

/* FILE_BEGIN, FILE_CURRENT and FILE_END are SEEK_SET, SEEK_CUR and SEEK_END (0, 1, 2). */
/* gtFile passes no high part (distance_high is NULL): its files stay under 2 GB. */
int SetFilePointer(int handle, int distance, int *distance_high, int method)
{
	off_t pos;

	(void)distance_high;
	pos = lseek(handle - 1, distance, method);
	return pos == (off_t)-1 ? -1 : (int)pos;
}

int CloseHandle(int handle)
{
	return close(handle - 1) == 0;
}

int FlushFileBuffers(int handle)
{
	return fsync(handle - 1) == 0;
}

int DeleteFile(const char *name)
{
	char *path;
	int rc;

	if (name == NULL) {
		errno = EINVAL;
		return 0;
	}
	path = posix_path(name);
	if (path == NULL)
		return 0;
	rc = unlink(path);
	free(path);
	return rc == 0;
}
