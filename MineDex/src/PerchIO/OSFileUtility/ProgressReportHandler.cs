namespace PerchIO.OSFileUtility
{
    /// <summary>
    /// A progress report delegate.
    /// </summary>
    public delegate void ProgressReportHandler(long current, long total, string message);
}
