// Stand-in for the LogThis logging library: each call writes one line, level and message, to the
// standard error stream. Its enums are TelneVex's own (TelneVex/src/LogThis/ExternalEnums.cs).
using System;

namespace LogThis
{
    public static partial class Log
    {
        public static void LogThis(string message, eloglevel level) => Console.Error.WriteLine(level + " " + message);
    }
}
