/*
 * Stand-in for an optical drive, which Mono here cannot see (the kernel has no ISO 9660).
 * Loaded into Mono with LD_PRELOAD, it makes statfs report the ISO 9660 type for the one folder
 * named in CDROM_DIR, so that a tmpfs mounted there (with a device name starting with "/") is a
 * CDRom drive to DriveInfo.
 *
 * gcc -shared -fPIC -o stubs/cdrom/libcdrom.so stubs/cdrom/cdrom.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <linux/magic.h>
#include <stdlib.h>
#include <string.h>
#include <sys/vfs.h>

static int is_cdrom(const char *path)
{
    const char *dir = getenv("CDROM_DIR");
    char real_dir[PATH_MAX], real_path[PATH_MAX];
    return dir && realpath(dir, real_dir) && realpath(path, real_path) && strcmp(real_dir, real_path) == 0;
}

int statfs(const char *path, struct statfs *buf)
{
    int (*real_statfs)(const char *, struct statfs *) = dlsym(RTLD_NEXT, "statfs");
    int result = real_statfs(path, buf);
    if (result == 0 && is_cdrom(path))
        buf->f_type = ISOFS_SUPER_MAGIC;
    return result;
}

int statfs64(const char *path, struct statfs64 *buf)
{
    int (*real_statfs64)(const char *, struct statfs64 *) = dlsym(RTLD_NEXT, "statfs64");
    int result = real_statfs64(path, buf);
    if (result == 0 && is_cdrom(path))
        buf->f_type = ISOFS_SUPER_MAGIC;
    return result;
}
