/*
 * Three address sources, numbered 0 for MailingAddress through 2 for Collateral.
 */
namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    public enum PropertySource
    {
        MailingAddress, PhysicalAddress, Collateral
    }
}
