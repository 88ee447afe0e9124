namespace MoneylenderInterface.Interop.Metro2
{
    /// <summary>
    /// One choice of a Metro 2 list: a name and the value it stands for (a code and its description,
    /// or a description and its code).
    /// </summary>
    public class NameValuePair
    {
        public NameValuePair(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public string GetName() => Name;

        public object GetValue() => Value;
    }
}
