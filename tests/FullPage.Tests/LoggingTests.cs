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
            Api.SetLogging(null, LogLevel.Off);
            Assert.Contains(messages, m => m.Contains("INFO") && m.Contains("debug set up"));
        }
    }
}
