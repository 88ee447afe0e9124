/*
 * Describes a Metro 2 J2 segment, which is an associated consumer block with an address. It
 * repeats the name, identity, ECOA and indicator fields of J1Segment, then adds country code, two
 * address lines, city, state, postal code, address indicator and residence code. Each property is
 * backed by a private field and tagged with a Field attribute that gives its output format and
 * width. Values are stored as given, with no padding or checking.
 */
using System;

using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The widths sum to 198: 97 for the fields shared with J1Segment up to
  /// ConsumerInformationIndicator, then 2+32+32+20+2+9+1+1+2 = 101 for CountryCode through
  /// Reserved. Adding the two-character SegmentIdentifier gives the 200 of SegmentLength.
  /// </summary>
  public class J2Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "J2";

    public int SegmentLength => 200;

    string transactionType;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string consumerTransactionType
    {
      get => transactionType;
      set => transactionType = value;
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

    string middleName;
    [Field(OutputFormat.AlphaNumeric, 20)]
    public string MiddleName
    {
      get => middleName;
      set => middleName = value;
    }

    string generationCode;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string Generationcode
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
    /// An unset date holds default(DateTime), since a DateTime has no null value.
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

    string countryCode;
    [Field(OutputFormat.AlphaNumeric, 2)]
    public string CountryCode
    {
      get => countryCode;
      set => countryCode = value;
    }

    string firstLineOfAddress;
    [Field(OutputFormat.AlphaNumeric, 32)]
    public string FirstLineOfAddress
    {
      get => firstLineOfAddress;
      set => firstLineOfAddress = value;
    }

    string secondLineOfAddress;
    [Field(OutputFormat.AlphaNumeric, 32)]
    public string SecondLineOfAddress
    {
      get => secondLineOfAddress;
      set => secondLineOfAddress = value;
    }

    string city;
    [Field(OutputFormat.AlphaNumeric, 20)]
    public string City
    {
      get => city;
      set => city = value;
    }

    string state;
    [Field(OutputFormat.AlphaNumeric, 2)]
    public string State
    {
      get => state;
      set => state = value;
    }

    string postalCode;
    [Field(OutputFormat.AlphaNumeric, 9)]
    public string PostalCode
    {
      get => postalCode;
      set => postalCode = value;
    }

    string addressIndicator;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string AddressIndicator
    {
      get => addressIndicator;
      set => addressIndicator = value;
    }

    string residenceCode;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string ResidenceCode
    {
      get => residenceCode;
      set => residenceCode = value;
    }

    /// <summary>
    /// Reserved is two characters here, one more than in J1Segment, and brings the field total to
    /// 198.
    /// </summary>
    string reserved;
    [Field(OutputFormat.AlphaNumeric, 2)]
    public string Reserved
    {
      get => reserved;
      set => reserved = value;
    }

  }
}
