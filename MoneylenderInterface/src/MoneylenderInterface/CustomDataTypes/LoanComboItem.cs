using System;

namespace MoneylenderInterface.CustomDataTypes
{
    /// <summary>
    /// A loan chosen from the loan list, by its ID.
    /// </summary>
    public class LoanComboItem
    {
        public Guid LoanID { get; set; }
    }
}
