/*
 * A view model for one loan record. Both of its constructors leave it with no state of its own.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MineDex;

namespace MoneylenderInterface.LoanRecords
{
    public class LoanRecordViewModel : ViewModelBase
    {
        public LoanRecordViewModel() { }

        public LoanRecordViewModel(IDataConnector Portfolio, Loan Loan)
        {

        }
    }
}
