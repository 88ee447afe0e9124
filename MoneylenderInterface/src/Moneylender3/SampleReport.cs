/*
 * Declares a report class with only an empty parameterless constructor.
 */
namespace Moneylender3
{
    public class SampleReport
    {
        public SampleReport()
        {
        }
    }
}
