/* Stand-in for kernel32's LoadLibraryW/FreeLibrary, used by the native loaders of 002, 003
   and 005: dlopen() of the UTF-16 path. */
#include <dlfcn.h>
#include <stdint.h>

void *LoadLibraryW(const uint16_t *path)
{
    char buf[4096];
    int i = 0;
    for (; path[i] && i < (int)sizeof(buf) - 1; i++)
        buf[i] = path[i] < 0x80 ? (char)path[i] : '?';
    buf[i] = 0;
    return dlopen(buf, RTLD_NOW | RTLD_GLOBAL);
}

int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}
