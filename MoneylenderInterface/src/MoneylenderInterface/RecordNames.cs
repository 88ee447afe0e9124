using MoneylenderEntities3.Records;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names under which the program shows a borrower and a lender.
    /// </summary>
    public static class RecordNames
    {
        /// <summary>
        /// The person's name, else the company (the borrower's own rule, which also sets its
        /// FormattedName).
        /// </summary>
        public static string FullName(this Borrower borrower)
        {
            borrower.FormatFormattedName(null);
            return borrower.FormattedName;
        }

        public static string FullName(this Lender lender)
        {
            return lender.ToString();
        }
    }
}
