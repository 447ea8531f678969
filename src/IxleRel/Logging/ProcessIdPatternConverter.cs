/*
 * A log4net pattern converter that writes the current process's numeric ID into each formatted log
 * line.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net.Core;
using log4net.Layout.Pattern;

namespace IxleRel.Logging
{
    public class ProcessIdPatternConverter : PatternLayoutConverter
    {
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            writer.Write(Process.GetCurrentProcess().Id);
        }
    }
}
