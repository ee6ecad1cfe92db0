/* Stand-in for kernel32's LoadLibraryW/FreeLibrary, used by the native loaders of 002, 003
   and 005: dlopen() of the UTF-16 path. Windows keeps a loaded library's file from being
   overwritten, so the loaders rewrite their extracted files freely; dlopen() maps the file
   as it is, and another process rewriting it would break this one. So this loads a private
   copy of the file. */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

void *LoadLibraryW(const uint16_t *path)
{
    char name[4096], copy[] = "/tmp/LoadLibraryXXXXXX", buf[65536];
    int i = 0, out;
    size_t n;
    FILE *in;
    void *module = NULL;
    for (; path[i] && i < (int)sizeof(name) - 1; i++)
        name[i] = path[i] < 0x80 ? (char)path[i] : '?';
    name[i] = 0;
    if (!(in = fopen(name, "rb")) || (out = mkstemp(copy)) < 0) {
        if (in)
            fclose(in);
        return NULL;
    }
    while ((n = fread(buf, 1, sizeof(buf), in)) > 0)
        if (write(out, buf, n) != (ssize_t)n)
            break;
    fclose(in);
    close(out);
    module = dlopen(copy, RTLD_NOW | RTLD_GLOBAL);
    unlink(copy);
    return module;
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
