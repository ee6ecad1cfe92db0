/* Stand-in for PageScanApi.dll, whose ExUtils* entry points DeviceUpdater imports: it only
   links to the page scanner stand-in libPageScanApi.native.so, which holds them, so that
   both names reach the same simulated device. */
