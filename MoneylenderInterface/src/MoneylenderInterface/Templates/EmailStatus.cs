/*
 * Three states, with None as the zero default, then Success and Failed.
 */
namespace MoneylenderInterface.Templates
{
    public enum EmailStatus
    {
        None, Success, Failed
    }
}
