using System;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The 426-character base segment of a Metro 2 record. The record descriptor word (the first 4
  /// characters) is written by Metro2ReportBuilder from Metro2Record.RecordLength, so the segment
  /// has no identifier and its fields take the other 422 characters, in the order of the Metro 2
  /// base segment (processing indicator at position 5 to residence code at 426).
  /// </summary>
  public class Metro2BaseSegment : IMetro2Segment
  {
    public string SegmentIdentifier => "";

    public int SegmentLength => 426;

    [Field(OutputFormat.Numeric, 1)]
    public int ProcessingIndicator { get; set; }

    [Field(OutputFormat.Numeric, 14)]
    public DateTime TimeStamp { get; set; }

    [Field(OutputFormat.Numeric, 1)]
    public bool CorrectionIndicator { get; set; }

    [Field(OutputFormat.AlphaNumeric, 20)]
    public string IdentificationNumber { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string CycleIdentifier { get; set; }

    [Field(OutputFormat.AlphaNumeric, 30)]
    public string ConsumerAccountNumber { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string PortfolioType { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string AccountType { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOpened { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double CreditLimit { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double HighestCreditOrOriginalLoanAmount { get; set; }

    [Field(OutputFormat.AlphaNumeric, 3)]
    public string TermsDuration { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string TermsFrequency { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double ScheduledMonthlyPaymentAmount { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double ActualPaymentAmount { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string AccountStatus { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string PaymentRating { get; set; }

    [Field(OutputFormat.AlphaNumeric, 24)]
    public string PaymentHistoryProfile { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string SpecialComment { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string ComplianceConditionCode { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double CurrentBalance { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double AmountPastDue { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public double OriginalChargeOffAmount { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOfAccountInformation { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOfFirstDelinquency { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateClosed { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOfLastPayment { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string InterestTypeIndicator { get; set; }

    [Field(OutputFormat.AlphaNumeric, 16)]
    public string Reserved { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ConsumerTransactionType { get; set; }

    [Field(OutputFormat.AlphaNumeric, 25)]
    public string Surname { get; set; }

    [Field(OutputFormat.AlphaNumeric, 20)]
    public string FirstName { get; set; }

    [Field(OutputFormat.AlphaNumeric, 20)]
    public string MiddleName { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string GenerationCode { get; set; }

    [Field(OutputFormat.Numeric, 9)]
    public string SocialSecurityNumber { get; set; }

    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOfbirth { get; set; }

    [Field(OutputFormat.Numeric, 10)]
    public string TelephoneNumber { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ECOACode { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string ConsumerInformationIndicator { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string CountryCode { get; set; }

    [Field(OutputFormat.AlphaNumeric, 32)]
    public string FirstLineOfAddress { get; set; }

    [Field(OutputFormat.AlphaNumeric, 32)]
    public string SecondLineOfAddress { get; set; }

    [Field(OutputFormat.AlphaNumeric, 20)]
    public string City { get; set; }

    [Field(OutputFormat.AlphaNumeric, 2)]
    public string State { get; set; }

    [Field(OutputFormat.AlphaNumeric, 9)]
    public string PostalCode { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string AddressIndicator { get; set; }

    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ResidenceCode { get; set; }
  }
}
