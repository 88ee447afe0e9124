namespace MineDex
{
    /// <summary>
    /// Defines verbosity levels for logging
    /// </summary>
    public enum LogVerbosity : byte
    {
        /// <summary>
        /// No logging
        /// </summary>
        None = 0,

        /// <summary>
        /// Only critical things
        /// </summary>
        Critical = 1,

        /// <summary>
        /// Overview of operations
        /// </summary>
        Overview = 2,

        /// <summary>
        /// Detailed logging
        /// </summary>
        Detail = 3
    }
}
