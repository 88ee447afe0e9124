/*
 * Holds two bindable view models built on ViewModelBase.SetProperty. LineItem wraps a Payment and
 * builds a one-line description with a payment-type marker. Setting Missed or Late recomputes
 * Normal, which in turn drives IsEnabled. GuageData holds a label and value, and setting RowCount
 * derives its display height and multi-row flag.
 */
using System.ComponentModel;
using System.Windows.Controls;
using MoneylenderInterface;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;

public class LineItem : ViewModelBase, IIsEnabled
{
    private bool _Normal = true;
    /// <summary>
    /// Starts at 1, so Multiples stays false until the count is raised above 1.
    /// </summary>
    private int _MissCount = 1;
	private Payment _Payment;
	private string _PaymentDescription;
	private bool _Missed;
	private bool _Late;
	private bool _Waived;
	private string _Description;

	public LineItem()
	{
	}

	public LineItem(Payment Pay)
	{
		Payment = Pay;

		// Payment types not listed in the switch keep the plain " - " separator.
		string Prefix = " - ";
		switch (Pay.PaymentType)
		{
			case MoneylenderEntities3.PaymentTypes.EscrowOnly:
				Prefix = " -E- ";
				break;
			case MoneylenderEntities3.PaymentTypes.InterestOnly:
				Prefix = " -I- ";
				break;
			case MoneylenderEntities3.PaymentTypes.PrincipalOnly:
				Prefix = " -P- ";
				break;
			case MoneylenderEntities3.PaymentTypes.Payoff:
				Prefix = " -F- ";
				break;
			case MoneylenderEntities3.PaymentTypes.PrepaidInterest:
				Prefix = " -PP- ";
				break;
				
		}
		// For example, an interest-only payment with description "fee" yields the date, " -I- ",
		// the formatted amount and " (fee)". A null or empty description adds nothing.
		PaymentDescription = Pay.PaymentDate.ToString("yyyy-MM-dd") + Prefix + Common.FormatMoney(Pay.Amount) + ((Pay.Description == null || Pay.Description.Length < 1) ? "" : " (" + Pay.Description + ")");
	}

	public Payment Payment
	{
		get => this._Payment;
		set => this.SetProperty(() => this.Payment, ref this._Payment, value);
	}

	public string PaymentDescription
	{
		get => this._PaymentDescription;
		set => this.SetProperty(() => this.PaymentDescription, ref this._PaymentDescription, value);
	}

	public bool Missed
	{
		get => this._Missed;
		set
		{
			this.SetProperty(() => Missed, ref _Missed, value);
			// Normal is rebuilt from both flags, so clearing Missed while Late is still true
			// leaves Normal false.
			Normal = !Missed && !Late;
		}
	}

	public bool Late
	{
		get => this._Late;
		set
		{
			this.SetProperty(() => Late, ref _Late, value);
			Normal = !Missed && !Late;
		}
	}

	public bool Waived
	{
		get => this._Waived;
		set => this.SetProperty(() => this.Waived, ref this._Waived, value);
	}

	public bool Normal
	{
		get => this._Normal;
		set => this.SetProperty(() => Normal, ref this._Normal, value);
	}

	public int MissCount
	{
		get => _MissCount;
		set => this.SetProperty(() => MissCount, ref this._MissCount, value);
	}

	public bool Multiples
	{
		// Computed on each read from MissCount rather than stored.
		get => MissCount > 1;
	}

	public bool IsEnabled
	{
		// An item is enabled only while it is neither missed nor late.
		get => Normal;
	}

    public string Description
	{
		get => this._Description;
		set => this.SetProperty(() => Description, ref this._Description, value);
	}
}

public class GuageData : ViewModelBase
{
	private string _Label;
	private string _Value;
	private int _DisplayHeight = 24;
	private bool _IsMultiRow;

	public GuageData()
	{

	}

	public string Label
	{
		get => _Label;
		set => SetProperty(() => Label, ref this._Label, value);
	}

	public string Value
	{
		get => _Value;
		set => SetProperty(() => Value, ref this._Value, value);
	}

    const int INITIAL_HEIGHT = 24;
    const int MULTI_ROW_HEIGHT = 20;

    public int DisplayHeight
	{
		get => _DisplayHeight;
		set => SetProperty(() => DisplayHeight, ref this._DisplayHeight, value);
	}
	private int _RowCount;

	public int RowCount
	{
		get => _RowCount;
		set
		{
			SetProperty(() => RowCount, ref this._RowCount, value);
			// The first row is 24 high and each further row adds 20. A RowCount of 3 gives 24 + 2
			// * 20 = 64, and a RowCount of 1 gives 24.
			DisplayHeight = INITIAL_HEIGHT + (RowCount - 1) * MULTI_ROW_HEIGHT;
			IsMultiRow = RowCount > 1;
		}
	}

	public bool IsMultiRow
	{
		get => _IsMultiRow;
		set => SetProperty(() => IsMultiRow, ref this._IsMultiRow, value);
	}
}
