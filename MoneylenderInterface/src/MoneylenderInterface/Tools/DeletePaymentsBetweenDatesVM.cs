/*
 * Backs a dialog that deletes payments falling between two dates. Start and End are bound and
 * notify on change. The DoSomething command runs DeletePayments only for the "delete" parameter;
 * any other parameter does nothing.
 */
using System;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MineDex;

namespace MoneylenderInterface.Tools
{
	public partial class DeletePaymentsBetweenDatesVM : NotifyingObject
	{
		readonly IPortfolioAccess DataContext;
		private DateTime start;
		private DateTime end;

		/// <summary>
		/// The parameterless form leaves DataContext null.
		/// </summary>
		public DeletePaymentsBetweenDatesVM () : base () {
		}
		public DeletePaymentsBetweenDatesVM (IPortfolioAccess dataContext) : base () {
			DataContext = dataContext;
		}
		public DateTime Start {
			get { return start; }
			set { SetField(() => Start, ref start, value); }
		}
		public DateTime End {
			get { return end; }
			set { SetField(() => End, ref end, value); }
		}
		RelayCommand DoSomethingCommand;
		public RelayCommand DoSomething {
			get { return DoSomethingCommand ?? (DoSomethingCommand = new RelayCommand(CommandHandler)); }
		}
		private void CommandHandler(object parameter) {
			if ((string)parameter == "delete")
				DeletePayments();
		}
	}
}
