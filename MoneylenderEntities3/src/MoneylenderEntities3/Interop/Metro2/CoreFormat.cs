/*
 * Declares a numeric or alphanumeric output choice, and the length and identifier every Metro2
 * segment exposes.
 */
namespace MoneylenderEntities3.Interop.Metro2
{
    public enum OutputFormat
    {
        Numeric,
        AlphaNumeric
    }

    public interface IMetro2Segment
    {
        int SegmentLength { get; }
        string SegmentIdentifier { get; }
    }
}
