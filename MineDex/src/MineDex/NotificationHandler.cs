/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace MineDex
{
    public delegate void NotificationHandler();
}
