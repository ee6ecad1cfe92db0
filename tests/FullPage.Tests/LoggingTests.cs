/*
 * Checks both logging paths. Api.SetLogging forwards formatted messages to a delegate. The
 * PageScanApi facade hands each message's separate fields to a DebugHandler subclass. Handler
 * joins level, function and message into one string so the test can match exact entries.
 */
using System.Collections.Generic;
using Calrefen.FullPage;
using Xunit;

namespace FullPage.Tests
{
    [Collection("pagescan")]
    public class LoggingTests
    {
        [Fact]
        public void SetLoggingPassesNativeMessagesToTheHandler()
        {
            var messages = new List<string>();
            Api.SetLogging(messages.Add, LogLevel.Trace);
            // Logging is switched off at once, yet the setup message is already in the list.
            Api.SetLogging(null, LogLevel.Off);
            Assert.Contains(messages, m => m.Contains("INFO") && m.Contains("debug set up"));
        }

        class Handler : DebugHandler
        {
            public readonly List<string> Messages = new List<string>();
            public override void OnEvent(int Timestamp, string Thread, string Domain, int Level, string Function, string Message)
            {
                Messages.Add(Level + " " + Function + ": " + Message);
            }
        }

        [Fact]
        public void DebugHandlerGetsTheFacadeLevels()
        {
            var handler = new Handler();
            PageScanApi.SetupDebugHandler(handler, PageScanApi.debugSystem);
            // Disconnects first if a device is connected, so the next DisconnectFromDevice surely
            // runs with no device and logs at debugError.
            if (PageScanApi.IsDeviceConnected())
                PageScanApi.DisconnectFromDevice();
            PageScanApi.DisconnectFromDevice();
            // The facade returns status codes such as psaSuccess instead of throwing.
            Assert.Equal(PageScanApi.psaSuccess, PageScanApi.ConnectToDevice());
            PageScanApi.SetupDebugHandler(null, PageScanApi.debugNone);
            Assert.Contains(PageScanApi.debugError + " DisconnectFromDevice: device not connected", handler.Messages);
            Assert.Contains(handler.Messages, m => m.StartsWith(PageScanApi.debugSystem + " ConnectToDevice: connected"));
        }
    }
}
