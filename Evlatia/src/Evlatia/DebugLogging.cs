using System;

namespace Evlatia
{
    /// <summary>
    /// Diagnostic log written to the trace listeners while Enabled is set.
    /// </summary>
    public static class DebugLogging
    {
        public static bool Enabled { get; set; }

        public static void Log(string message)
        {
            if (Enabled)
                System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + "\t" + message);
        }
    }
}
