/*
 * Lets a record carry two separate addresses, physical and mailing. Each has two street lines,
 * city, state, country and postal code, all as settable strings.
 */
namespace MoneylenderEntities3.Records
{
    public interface IDualAddress
    {
        string PhysicalAddress { get; set; }
        string PhysicalAddress2 { get; set; }
        string PhysicalCity { get; set; }
        string PhysicalState { get; set; }
        string PhysicalCountry { get; set; }
        string PhysicalPostalCode { get; set; }
        string MailingAddress { get; set; }
        string MailingAddress2 { get; set; }
        string MailingCity { get; set; }
        string MailingState { get; set; }
        string MailingCountry { get; set; }
        string MailingPostalCode { get; set; }
    }
}
