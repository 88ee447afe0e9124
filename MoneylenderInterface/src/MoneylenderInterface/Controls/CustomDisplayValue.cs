namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// One custom field of a record as CustomValuesVM shows it: its label, the rows it takes, and its
    /// text.
    /// </summary>
    public class CustomDisplayValue : ViewModelBase
    {
        private string label;
        private int rowCount;
        private string value;

        public string Label { get => label; set => SetProperty(() => Label, ref label, value); }

        public int RowCount { get => rowCount; set => SetProperty(() => RowCount, ref rowCount, value); }

        public string Value { get => this.value; set => SetProperty(() => Value, ref this.value, value); }
    }
}
