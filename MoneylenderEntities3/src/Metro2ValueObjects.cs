/*
 * Describes the employer segment of a Metro 2 record and the record that groups a base segment
 * with optional segments. Each employer field carries a Metro2 attribute giving its output format
 * and fixed width. RecordLength adds the length of each segment present to a fixed base length.
 */
using MoneylenderEntities3.Interop.Metro2;
using System.Collections.Generic;

public class Metro2EmployerSegment : IMetro2Segment
{
    public string SegmentIdentifier => "N1";
    /// <summary>
    /// The field widths add up to 30+32+32+20+2+9+18+1 = 144. Together with the two characters of
    /// the "N1" identifier, that makes 146.
    /// </summary>
    public int SegmentLength => 146;
    [Metro2(OutputFormat.AlphaNumeric, 30)]
    public string EmployerName { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 32)]
    public string FirstLineOfEmployerAddress { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 32)]
    public string SecondLineOfEmployerAddress { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 20)]
    public string EmployerCity { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 2)]
    public string EmployerState { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 9)]
    public string EmployerPostalCode { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 18)]
    public string Occupation { get; set; }
    [Metro2(OutputFormat.AlphaNumeric, 1)]
    public string Reserved { get; set; }
}
public class Metro2Record
{
    /// <summary>
    /// Record length is 426 plus the lengths of any secondary borrower, original creditor,
    /// employer, bought/sold and mortgage segments present. For example, one employer segment alone gives 426 + 146 = 572.
    /// </summary>
    public int RecordLength
    {
        get
        {
            int num = 426;
            // Each secondary borrower adds its own length, and an empty list adds nothing. The
            // list starts out empty, but its setter is public, and a null list would make this
            // foreach throw.
            foreach (IMetro2Segment secondaryBorrower in SecondaryBorrowers)
            {
                num += secondaryBorrower.SegmentLength;
            }
            if (OriginalCreditor != null)
            {
                num += OriginalCreditor.SegmentLength;
            }
            if (Employer != null)
            {
                num += Employer.SegmentLength;
            }
            if (BoughtSold != null)
            {
                num += BoughtSold.SegmentLength;
            }
            if (Mortgage != null)
            {
                num += Mortgage.SegmentLength;
            }
            return num;
        }
    }
    /// <summary>
    /// Base is never checked in RecordLength. The fixed 426 is counted even when Base is null.
    /// </summary>
    public Metro2BaseSegment Base { get; set; }
    public List<Metro2SecondaryBorrowerSegment> SecondaryBorrowers { get; set; } = new List<Metro2SecondaryBorrowerSegment>();
    public Metro2OriginalCreditorSegment OriginalCreditor { get; set; }
    public Metro2EmployerSegment Employer { get; set; }

    public Metro2BoughtSoldSegment BoughtSold { get; set; }
    public Metro2MortgageSegment Mortgage { get; set; }
}
