/*
 * Eight steps numbered 0 to 7 in declared order, NameInfo first and Custom last.
 */
namespace MoneylenderInterface.ViewModels.Wizards.BorrowerWizard
{
    public enum BorrowerWizardSteps
    {
        NameInfo,
        PhoneNumbers,
        MailingAddress,
        PhysicalAddress,
        AutoPay,
        Employer,
        Metro2,
        Custom
    }
}
