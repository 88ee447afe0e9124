/*
 * Internal contract with one settable content object, the same shape as IBackplane's
 * CurrentContent.
 */
namespace MoneylenderInterface.Views
{
    internal interface IPageViewWindowVM
    {
        object CurrentContent { get; set; }
    }
}
