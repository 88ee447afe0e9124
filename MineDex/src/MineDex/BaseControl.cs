namespace MineDex
{
    /// <summary>
    /// Base of a record class kept through a data connector (e.g. FendaFen's AchOdfiInfo). The
    /// stored fields are the subclass's own [Field] properties, so it declares none itself.
    /// </summary>
    public abstract class BaseControl
    {
    }
}
