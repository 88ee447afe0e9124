namespace Brametra
{
    /// <summary>
    /// A value a variable can take (EvlatiaValue): its text, as it is set and as it shows.
    /// </summary>
    public class EvlatiaObject
    {
        private string text;

        public string DisplayValue() => text;

        public void Set(string value)
        {
            text = value;
        }

        public override string ToString() => DisplayValue();
    }
}
