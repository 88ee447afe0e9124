/*
 * Applies one chosen loan engine and overpayment-carry flag to a fixed set of loans once the user
 * confirms. The constructor stores the ids and exposes their count; ApplyEngineChange handles each
 * loan in turn.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using Evlatia;
using MineDex;
using System;

public class LoanEngineViewModel : HLKGPSWVGSWJVMZMDBJH
{
	private IPortfolioAccess portfolio;

	private Guid[] loanIds;

	private int loanCount;

	private bool overpaymentCarry;

	/// <summary>
	/// Standard unless the user picks another engine.
	/// </summary>
	private LoanType newEngine = LoanType.Standard;

	public LoanEngineViewModel()
	{
	}

	public LoanEngineViewModel(Guid[] ids, IPortfolioAccess portfolioAccess)
	{
		portfolio = portfolioAccess;
		loanIds = ids;
		LoanCount = ids.Length;
	}

	public int LoanCount
	{
		get
		{
			return loanCount;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => LoanCount, ref loanCount, value);
		}
	}

	public bool OverpaymentCarry
	{
		get
		{
			return overpaymentCarry;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => OverpaymentCarry, ref overpaymentCarry, value);
		}
	}

	public LoanType NewEngine
	{
		get
		{
			return newEngine;
		}
		set
		{
			HNBTTLPQKJWQZPNWRKRT(() => NewEngine, ref newEngine, value);
		}
	}

	public void ApplyEngineChange()
	{
		string value = new Evlatia.ValueConverters.EnumDescriptionTypeConverter(typeof(LoanType)).ConvertToString(NewEngine);
		// The prompt uses the enum's description text and pluralizes by count: 1 gives "Set all 1
		// loan" and 3 gives "Set all 3 loans". A false answer changes nothing.
		if (!MoneylenderInterface.Common.QDMBWKPXTFFMLNMFJQWF("Set all " + LoanCount + " loan" + ((LoanCount == 1) ? "" : "s") + " to use the " + value + " engine?", "Confirm Delete"))
		{
			return;
		}
		Guid[] ids = loanIds;
		foreach (Guid id in ids)
		{
			// Each loan is read by id, given the engine and carry flag, and written before
			// calculateLoan is called with its id.
			Loan loan = ((IDataConnector)portfolio).Read<Loan>(id);
			loan.BDMZFXRVRTTGNXHJNXLB(NewEngine);
			loan.GBCWLLNCDCRNJSGPZPXS(OverpaymentCarry);
			((IDataConnector)portfolio).Write(loan);
			portfolio.calculateLoan(id);
		}
	}
}
