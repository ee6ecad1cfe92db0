/*
 * Forwards log messages from the scan library's Runtime into log4net. Initialize caps the
 * library's level at Info and registers OnEvent as its callback. OnEvent then maps each library
 * level to the log4net level of the same name, and Trace is written as Debug. The finalizer
 * unhooks the callback when an instance is collected.
 */
using log4net;
using DeviceUpdater.Utils;
using Calrefen.Scan;

namespace DeviceUpdater.Controller
{
    class CalrefenScanApiLogAdaptor
    {
        protected CalrefenScanApiLogAdaptor()
        {
        }

        static readonly ILog log = LogManager.GetLogger(typeof(CalrefenScanApiLogAdaptor));

        public static void Initialize()
        {
            // Library messages below Info are filtered out at the source, so the Debug and Trace
            // cases only fire if this cap is raised.
            Runtime.MaxLogLevel = LogLevel.Info;
            Runtime.OnLog = OnEvent;
        }

        public static void OnEvent(LogLevel logLevel, string message)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    if (log.IsDebugEnabled)
                        log.Debug(message);
                    break;

                case LogLevel.Error:
                    if (log.IsErrorEnabled)
                        log.Error(message);
                    break;

                case LogLevel.Fatal:
                    if (log.IsFatalEnabled)
                        log.Fatal(message);
                    break;

                case LogLevel.Info:
                    if (log.IsInfoEnabled)
                        log.Info(message);
                    break;

                case LogLevel.Trace:
                    // log4net has no Trace level, so trace output is gated by and written at
                    // Debug.
                    if (log.IsDebugEnabled)
                        log.Debug(message);
                    break;

                case LogLevel.Warn:
                    if (log.IsWarnEnabled)
                        log.Warn(message);
                    break;
            }
        }

        ~CalrefenScanApiLogAdaptor()
        {
            Runtime.OnLog = null;
        }
    }
}
