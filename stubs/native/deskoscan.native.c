/* Stand-in for the scanner's native library deskoscan.native.dll: simulates one Icon
   scanner ("icon" in STUB_DEVICES) with its state in this process. Not the maker's code. */
#include "common.h"

typedef void (*LogHandler)(uint32_t level, const char *message);
static LogHandler logHandler;
static uint32_t logMaxLevel;

static void stub_log(uint32_t level, const char *message)
{
    if (logHandler && level <= logMaxLevel)
        logHandler(level, message);
}

void SetLogHandler(LogHandler handler)
{
    logHandler = handler;
    stub_log(4, "deskoscan stand-in: log handler set");
}

void SetLogMaxLevel(uint32_t level)
{
    logMaxLevel = level;
    stub_log(4, "deskoscan stand-in: log level set");
}
