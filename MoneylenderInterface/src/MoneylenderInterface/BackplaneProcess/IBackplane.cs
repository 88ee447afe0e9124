/*
 * Declares the navigation flags, displayed content object and command that BackplaneViewModel
 * implements.
 */
namespace MoneylenderInterface.BackplaneProcess
{
    public interface IBackplane
    {
        bool CanBack { get; set; }
        bool CanNext { get; set; }
        bool CanFinish { get; set; }
        object CurrentContent { get; set; }

        DoSomethingCommand DoSomething { get; }
    }
}
