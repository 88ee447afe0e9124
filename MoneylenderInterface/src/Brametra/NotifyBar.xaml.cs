/*
 * Empty placeholder type with only a parameterless constructor and no state.
 */
namespace Brametra
{
    public class NotifyBar
    {
        public NotifyBar()
        {
        }
    }
}
