/*
 * Wraps a late-fee setting for editing. GracePeriod set to int.MinValue marks "use the loan's
 * grace period". DisplayGrace is what the view shows: the loan's grace while that flag is on,
 * otherwise the fee's own value, which it writes back to Fee.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderInterface.LoanRecords
{
	public class LoanLateFeeVM : NotifyUIBase
	{
		/// <summary>
		/// Leaves Fee null, so Fee must be assigned before DisplayGrace or UseLoanGrace is set.
		/// </summary>
		public LoanLateFeeVM()
		{
		}

		private int _loanGrace;

		private LoanLateFeeSetting _Fee;

		public LoanLateFeeSetting Fee
		{
			get
			{
				return this._Fee;
			}
			set
			{
				base.NotifyChanged<LoanLateFeeSetting>(() => this.Fee, ref this._Fee, value, (string[])null);
			}
		}

		private bool _UseLoanGrace;

		private int _DisplayGrace;

		public LoanLateFeeVM(LoanLateFeeSetting fee, int LoanGrace)
		{
			this._loanGrace = LoanGrace;
			this.Fee = fee;
			// DisplayGrace is set while UseLoanGrace is still false, so it writes the same value
			// back. If fee.GracePeriod is int.MinValue and LoanGrace is 5, the next line then
			// shows 5 without touching Fee.
			this.DisplayGrace = fee.GracePeriod;
			this.UseLoanGrace = (fee.GracePeriod == -2147483648);
		}

		public bool UseLoanGrace
		{
			get
			{
				return this._UseLoanGrace;
			}
			set
			{
				base.NotifyChanged<bool>(() => this.UseLoanGrace, ref this._UseLoanGrace, value, (string[])null);
				// Clearing the flag changes nothing else; Fee keeps the marker until DisplayGrace
				// is next set.
				if (value)
				{
					this.Fee.GracePeriod = -2147483648;
					this.DisplayGrace = this._loanGrace;
				}
			}
		}

		public int DisplayGrace
		{
			get
			{
				return this._DisplayGrace;
			}
			set
			{
				base.NotifyChanged<int>(() => this.DisplayGrace, ref this._DisplayGrace, value, (string[])null);
				if (!this.UseLoanGrace)
				{
					this.Fee.GracePeriod = this.DisplayGrace;
				}
			}
		}
	}
}
