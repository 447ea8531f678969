/*
 * Checks that ProcessIdPatternConverter, added to a PatternLayout under the name pid, prints the
 * current process id.
 */
using System.Diagnostics;
using IxleRel.Logging;
using log4net.Core;
using log4net.Layout;
using Xunit;

namespace IxleRel.Tests
{
    public class ProcessIdPatternConverterTests
    {
        [Fact]
        public void PrintsTheProcessId()
        {
            var layout = new PatternLayout { ConversionPattern = "[%pid] %message" };
            layout.AddConverter("pid", typeof(ProcessIdPatternConverter));
            // The pattern is parsed here, after the pid converter has been added.
            layout.ActivateOptions();

            string line = layout.Format(new LoggingEvent(GetType(), null, "test", Level.Info, "hello", null));

            Assert.Equal("[" + Process.GetCurrentProcess().Id + "] hello", line);
        }
    }
}
