/*
 * Describes a Metro 2 J1 segment, which holds the identity of one associated consumer. The fields
 * cover name parts, Social Security number, birth date, telephone, ECOA code and consumer
 * information indicator. Each property is backed by a private field and tagged with a Field
 * attribute that gives its output format and width. The class only stores values and does no
 * padding, trimming or length checking.
 */
using System;

using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The Field widths sum to 98 (1+25+20+20+1+9+8+10+1+2+1). Adding the two-character
  /// SegmentIdentifier gives the 100 of SegmentLength, so any width change needs a matching change
  /// to SegmentLength to keep the two equal.
  /// </summary>
  class J1Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "J1";

    public int SegmentLength => 100;

    string consumerTransactionType;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ConsumerTransactionType
    {
      get => consumerTransactionType;
      set => consumerTransactionType = value;
    }

    string surname;
    [Field(OutputFormat.AlphaNumeric, 25)]
    public string Surname
    {
      get => surname;
      set => surname = value;
    }

    string firstName;
    [Field(OutputFormat.AlphaNumeric, 20)]
    public string FirstName
    {
      get => firstName;
      set => firstName = value;
    }

    string middileName;
    [Field(OutputFormat.AlphaNumeric, 20)]
    public string MiddleName
    {
      get => middileName;
      set => middileName = value;
    }

    string generationCode;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string GenerationCode
    {
      get => generationCode;
      set => generationCode = value;
    }

    string socialSecurityNumber;
    [Field(OutputFormat.Numeric, 9)]
    public string SocialSecurityNumber
    {
      get => socialSecurityNumber;
      set => socialSecurityNumber = value;
    }

    /// <summary>
    /// A DateTime cannot be null, so an unset birth date holds default(DateTime) and cannot be
    /// marked as absent here.
    /// </summary>
    DateTime dateOfBirth;
    [Field(OutputFormat.Numeric, 8)]
    public DateTime DateOfBirth
    {
      get => dateOfBirth;
      set => dateOfBirth = value;
    }

    string telephoneNumber;
    [Field(OutputFormat.Numeric, 10)]
    public string TelephoneNumber
    {
      get => telephoneNumber;
      set => telephoneNumber = value;
    }

    string ecoaCode;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ECOACode
    {
      get => ecoaCode;
      set => ecoaCode = value;
    }

    string consumerInformationIndicator;
    [Field(OutputFormat.AlphaNumeric, 2)]
    public string ConsumerInformationIndicator
    {
      get => consumerInformationIndicator;
      set => consumerInformationIndicator = value;
    }

    string reserved;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string Reserved
    {
      get => reserved;
      set => reserved = value;
    }

  }
}
