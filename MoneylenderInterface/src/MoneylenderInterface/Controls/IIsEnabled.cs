/*
 * Exposes a read-only enabled flag for implementing types to report.
 */
namespace MoneylenderInterface.Controls
{
    public interface IIsEnabled
    {
        bool IsEnabled { get; }
    }
}
