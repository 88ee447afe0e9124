/// <summary>
/// Holds the loan inputs and the computed payment options for the regular payment calculator
/// dialog. The caller sets the input properties, then calls Calculate, which fills the result
/// properties through CalculatorManager using the currency precision and interest modifier from
/// settings. Result properties go through SetProperty, while inputs and the selection fields assign
/// their fields directly. The dialog writes IsAmountSelected and SelectedAmount back after the user
/// picks an amount.
/// </summary>
public class RegularPaymentCalculatorModel : ObservableModelBase
{
	private CalculationSettings settings;

	private double balance;

	private double amortizedBalance;

	private double rate;

	private int paymentCount;

	private Evlatia.Scheduling.ScheduleTypes paymentSchedule;

	private MoneylenderEntities3.DailyInterestModifier modifier;

	private int oddDays;

	private double amortized;

	private double interest;

	private double advanced;

	private bool hasAdvanced;

	private double amortizedRegular;

	private double amortizedInterest;

	private bool hasAmortized;

	private double recursiveCalculation;

	private bool hasRecursiveCalculation;

	private bool isAmountSelected;

	private double selectedAmount;

	/// <summary>
	/// Defaults to true and is passed only to CalculateLevelPaymentAmount.
	/// </summary>
	private bool fullFirstCycle = true;

	/// <summary>
	/// Creates default settings so that Calculate always has a settings object to read.
	/// </summary>
	public RegularPaymentCalculatorModel()
	{
		settings = new CalculationSettings();
	}

	/// <summary>
	/// The settings object is stored as given, and Calculate reads its CurrencyPrecision and
	/// InterestModifier on every call.
	/// </summary>
	public RegularPaymentCalculatorModel(CalculationSettings settings)
	{
		this.settings = settings;
	}

	public double Balance
	{
		get
		{
			return balance;
		}
		set
		{
			balance = value;
		}
	}

	public double AmortizedBalance
	{
		get
		{
			return amortizedBalance;
		}
		set
		{
			amortizedBalance = value;
		}
	}

	public double Rate
	{
		get
		{
			return rate;
		}
		set
		{
			rate = value;
		}
	}

	public int PaymentCount
	{
		get
		{
			return paymentCount;
		}
		set
		{
			paymentCount = value;
		}
	}

	public Evlatia.Scheduling.ScheduleTypes PaymentSchedule
	{
		get
		{
			return paymentSchedule;
		}
		set
		{
			paymentSchedule = value;
		}
	}

	public MoneylenderEntities3.DailyInterestModifier Modifier
	{
		get
		{
			return modifier;
		}
		set
		{
			modifier = value;
		}
	}

	public int OddDays
	{
		get
		{
			return oddDays;
		}
		set
		{
			oddDays = value;
		}
	}

	public bool FullFirstCycle
	{
		get
		{
			return fullFirstCycle;
		}
		set
		{
			fullFirstCycle = value;
		}
	}

	public void Calculate()
	{
		// Amortized and Interest are recomputed from Balance on every call.
		Amortized = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePaymentAmount(Balance, Rate, PaymentSchedule, PaymentCount, Modifier, settings.CurrencyPrecision, settings.InterestModifier);
		Interest = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePeriodInterest(Balance, Rate, PaymentSchedule, Modifier, settings.CurrencyPrecision, settings.InterestModifier);
		// The second pair of figures is worked out only when AmortizedBalance is positive and
		// differs from Balance, for example 800 against 1000. A value of 0 or 1000 skips it and
		// leaves the earlier AmortizedRegular, AmortizedInterest and HasAmortized untouched.
		if (AmortizedBalance > 0.0 && AmortizedBalance != Balance)
		{
			HasAmortized = true;
			AmortizedRegular = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePaymentAmount(AmortizedBalance, Rate, PaymentSchedule, PaymentCount, Modifier, settings.CurrencyPrecision, settings.InterestModifier);
			AmortizedInterest = MoneylenderEntities3.Calculator.CalculatorManager.CalculatePeriodInterest(AmortizedBalance, Rate, PaymentSchedule, Modifier, settings.CurrencyPrecision, settings.InterestModifier);
		}
		// Once HasAdvanced is true it stays true, whether it was set before the call or came from
		// a nonzero OddDays such as 5.
		HasAdvanced = HasAdvanced || OddDays != 0;
		if (HasAdvanced)
		{
			Advanced = MoneylenderEntities3.Calculator.CalculatorManager.CalculateLevelPaymentAmount(Balance, Rate, PaymentSchedule, PaymentCount, Modifier, OddDays, FullFirstCycle, settings.CurrencyPrecision, settings.InterestModifier);
		}
	}

	public double Amortized
	{
		get
		{
			return amortized;
		}
		set
		{
			// Unlike the input properties above, each result property is assigned through the base
			// class SetProperty.
			SetProperty(() => Amortized, ref amortized, value);
		}
	}

	public double Interest
	{
		get
		{
			return interest;
		}
		set
		{
			SetProperty(() => Interest, ref interest, value);
		}
	}

	public double Advanced
	{
		get
		{
			return advanced;
		}
		set
		{
			SetProperty(() => Advanced, ref advanced, value);
		}
	}

	public bool HasAdvanced
	{
		get
		{
			return hasAdvanced;
		}
		set
		{
			SetProperty(() => HasAdvanced, ref hasAdvanced, value);
		}
	}

	public double AmortizedRegular
	{
		get
		{
			return amortizedRegular;
		}
		set
		{
			SetProperty(() => AmortizedRegular, ref amortizedRegular, value);
		}
	}

	public double AmortizedInterest
	{
		get
		{
			return amortizedInterest;
		}
		set
		{
			SetProperty(() => AmortizedInterest, ref amortizedInterest, value);
		}
	}

	public bool HasAmortized
	{
		get
		{
			return hasAmortized;
		}
		set
		{
			SetProperty(() => HasAmortized, ref hasAmortized, value);
		}
	}

	public double RecursiveCalculation
	{
		get
		{
			return recursiveCalculation;
		}
		set
		{
			SetProperty(() => RecursiveCalculation, ref recursiveCalculation, value);
			// Derived on every assignment: setting 0.0 makes HasRecursiveCalculation false, and
			// any other value makes it true.
			HasRecursiveCalculation = RecursiveCalculation != 0.0;
		}
	}

	public bool HasRecursiveCalculation
	{
		get
		{
			return hasRecursiveCalculation;
		}
		set
		{
			SetProperty(() => HasRecursiveCalculation, ref hasRecursiveCalculation, value);
		}
	}

	public bool IsAmountSelected
	{
		get
		{
			return isAmountSelected;
		}
		set
		{
			// A plain setter that the dialog's click handlers set to true together with
			// SelectedAmount.
			isAmountSelected = value;
		}
	}

	public double SelectedAmount
	{
		get
		{
			return selectedAmount;
		}
		set
		{
			selectedAmount = value;
		}
	}
}
