namespace MoneylenderInterface.Inventory
{
    /// <summary>
    /// The sale of inventory items: what is sold, its price, and the down payment; the rest is
    /// financed by the loan.
    /// </summary>
    public class PurchaseWithDownPaymentVM : ViewModelBase
    {
        private string description;
        private double salePrice;
        private double downPayment;

        public string Description { get => description; set => SetProperty(() => Description, ref description, value); }

        public double SalePrice
        {
            get => salePrice;
            set
            {
                SetProperty(() => SalePrice, ref salePrice, value);
                OnPropertyChanged(() => Financing);
            }
        }

        public double DownPayment
        {
            get => downPayment;
            set
            {
                SetProperty(() => DownPayment, ref downPayment, value);
                OnPropertyChanged(() => Financing);
            }
        }

        public double Financing => Common.RoundCurrency(SalePrice - DownPayment);
    }

    /// <summary>
    /// A choice of a list: the text shown and the value it stands for.
    /// </summary>
    public class NamedValue
    {
        public NamedValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }

        public override string ToString() => Name;
    }
}
