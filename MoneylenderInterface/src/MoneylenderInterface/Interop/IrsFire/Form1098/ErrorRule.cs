/*
 * Lists six rule kinds, from BadPropertyChoice as 0 to ZipCode as 5.
 */
namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    public enum ErrorRule
    {
        BadPropertyChoice, ChooseState, FixSSN, MissingOrInvalid, Choose, ZipCode
    }
}
