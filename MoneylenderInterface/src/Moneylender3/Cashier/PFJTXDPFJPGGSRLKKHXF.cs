/*
 * Holds payment source details as plain settable properties, most starting from preset defaults
 * until a caller assigns them.
 */
namespace Moneylender3.Cashier
{
    using AutoPayIntercom;

    /// <summary>
    /// Each property reads and writes its backing field directly with no checks, so any value, null
    /// included, is stored as given.
    /// </summary>
    public class PFJTXDPFJPGGSRLKKHXF

    { private object paymentMethod; public string SourceType { get { return sourceType; } set { sourceType = value; } } public string OwnerName { get { return ownerName; } set { ownerName = value; } } public string FirstDisplayNumber { get { return firstDisplayNumber; } set { firstDisplayNumber = value; } } public string SecondDisplayNumber { get { return secondDisplayNumber; } set { secondDisplayNumber = value; } } public object PaymentMethod { get { return paymentMethod; } set { paymentMethod = value; } } public PaymentAccountType AccountType { get { return accountType; } set { accountType = value; } }
        /// <summary>
        /// These defaults apply to every new instance; PaymentMethod has no initializer and starts
        /// as null.
        /// </summary>
        private string sourceType = "Bank Account", ownerName = "Sam Sample",
            firstDisplayNumber = "0000000000000000", secondDisplayNumber = "";

        /// <summary>
        /// AccountType stays SAVINGS unless a caller sets it.
        /// </summary>
        private PaymentAccountType accountType = PaymentAccountType.SAVINGS;
    }
}
