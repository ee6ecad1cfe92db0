/* Stand-in for the page scanner's native library PageScanApi.native.dll (and the ExUtils
   entry points of PageScanApi.dll): simulates one page scanner ("pagescan" in STUB_DEVICES)
   with its state in this process. Not the maker's code. */
#include "common.h"

typedef void (*TOnDebug)(int timestamp, const char *thread, const char *domain, int level,
                         const char *function, const char *message);
static TOnDebug onDebug;
static int debugLevel;

static void stub_debug(int level, const char *function, const char *message)
{
    if (onDebug && level <= debugLevel)
        onDebug(0, "main", "PageScanApi", level, function, message);
}

void SetupDebug(TOnDebug handler, int level)
{
    onDebug = handler;
    debugLevel = level;
    stub_debug(0x14, "SetupDebug", "page scanner stand-in: debug set up");
}
