/*
 * Holds one boolean flag, false until set, read and written directly through a public property.
 */
namespace TalveLix
{
    public class RollingCalculatorFactory
    {
        private bool hasInterest;

        public bool HasInterest
        {
            get => hasInterest;
            set => hasInterest = value;
        }
    }
}
