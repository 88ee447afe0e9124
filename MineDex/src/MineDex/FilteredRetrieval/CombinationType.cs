/*
 * Byte-backed enum of two combination kinds; zero is not a defined value.
 */
namespace MineDex.FilteredRetrieval
{
    public enum CombinationType : byte
    {
        Inclusive = 1,
        Exclusive = 2
    }
}
