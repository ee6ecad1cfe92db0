/*
 * Checks that a handler set through OnLog receives native messages, one of them logged by the
 * assignment itself.
 */
using System.Collections.Generic;
using Calrefen.Scan;
using Xunit;

namespace Scan.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void LogHandlerReceivesMessagesOfTheNativeLibrary()
        {
            var messages = new List<string>();
            Runtime.MaxLogLevel = LogLevel.Trace;
#pragma warning disable 618
            // Warning 618 marks OnLog as obsolete and is silenced only around this line.
            Runtime.OnLog = (level, message) => messages.Add(message);
#pragma warning restore 618
            Assert.Contains(messages, m => m.Contains("log handler set"));
            Runtime.OnLog = null;
        }
    }
}
