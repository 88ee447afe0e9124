/*
 * Maps a report tag name to a value computed from the loan data held in XXJJTLTCGHSHDVTCPQJP.
 * GetLoanValue switches on the tag and does one of these: returns a stored loan field, counts or
 * indexes into the DueDates, Rates, Principal and Payments lists, sums filtered payments or
 * account transactions, or asks RSHNJRCCBSQZMBBFHTZL for an account amount as of a date. Several
 * tags are built from other tags by reading LCHDQBWJQJZMRSDRTHHF[tag].TagValue, so those entries
 * must resolve for the dependent tag to work. Yearly totals take their year from
 * HTDJQRKVZCCDXRTHPXXZ, and late dates add GraceDays.
 */
using System;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;
using Records = MoneylenderEntities3.Records;

public partial class BXHDQKHHLSBDBKJFJNDT {
	/// <summary>
	/// Returns a boxed value whose runtime type depends on the tag (double, int, DateTime, string
	/// or null), so callers must cast to match, as the derived tags below do with (double).
	/// </summary>
	private object GetLoanValue(string Tag) {
		// With no loan data loaded, every tag yields null, including those that have their own
		// fallback values further down.
		if ( XXJJTLTCGHSHDVTCPQJP == null || XXJJTLTCGHSHDVTCPQJP.Loan == null )
			return null;

		// Tag names are matched case-sensitively, and any unrecognized name falls through to the
		// default case.
		switch ( Tag ) {
			case "LoanAccountNumber":
				return XXJJTLTCGHSHDVTCPQJP.Loan.AccountNumber;
			case "LoanAmountDue":
				return XXJJTLTCGHSHDVTCPQJP.Loan.AmountDue;
			case "LoanAmountDueDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
			case "LoanAmountDueIfLate":
				// A due date of DateTime.MaxValue marks that nothing is due, and adding days to it
				// would throw, so 0.0 is returned instead. Example: with a due date of the 1st and
				// GraceDays 10, the amount due is asked for as of the 11th.
				return ( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate < DateTime.MaxValue )
					? RSHNJRCCBSQZMBBFHTZL( AccountType.AmountDue, XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate.AddDays( GraceDays ) )
					: 0.0;
			case "LoanAmountDueLateDate":
				// Uses the same guard as above, so the late date stays at DateTime.MaxValue when
				// there is no due date.
				return ( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate < DateTime.MaxValue )
					? XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate.AddDays( GraceDays )
					: DateTime.MaxValue;
			case "LoanAmountPastDue":
				// A negative previous amount is clamped to zero, so -25.0 gives 0.0. This relies
				// on the LoanPreviousAmountDue entry holding a double.
				return Math.Max( (double) LCHDQBWJQJZMRSDRTHHF[ "LoanPreviousAmountDue" ].TagValue, 0.0 );
			case "LoanPreviousAmountDue": {
					// Scope carries the candidate date into the payment predicates
					// TGKCVJCXKNRSMDSKTLCR and SKSZVBFFDJHSHHRQCFXZ, so it must be set before
					// those predicates run.
					SDTFCGMQZWRVSMDWSMZN Scope = new SDTFCGMQZWRVSMDWSMZN();
					Scope.TLDVMQHRSXMVVPGLXKQB = PreviousDueDate;

					// Without a PreviousDueDate, a fallback is tried only when the last scheduled
					// due date lies before the loan's current due date; otherwise nothing counts
					// as previously due.
					if ( !Scope.TLDVMQHRSXMVVPGLXKQB.HasValue ) {
						if ( XXJJTLTCGHSHDVTCPQJP.DueDates.Any() && XXJJTLTCGHSHDVTCPQJP.DueDates.Last() < XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate ) {
							Scope.TLDVMQHRSXMVVPGLXKQB = ExtendedPreviousDueDate;

							if ( !Scope.TLDVMQHRSXMVVPGLXKQB.HasValue )
								return 0.0;

							// When matching payments exist, the date moves to the largest value
							// SVCTVDHCZBLFJLZPWDBQ selects among them.
							if ( XXJJTLTCGHSHDVTCPQJP.Payments.Any( Scope.TGKCVJCXKNRSMDSKTLCR ) )
								Scope.TLDVMQHRSXMVVPGLXKQB = XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.TGKCVJCXKNRSMDSKTLCR ).Max( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.SVCTVDHCZBLFJLZPWDBQ );

							// Takes the smaller of the balance and the amount due on that date, so
							// the result never exceeds the total still owed.
							return Math.Min( RSHNJRCCBSQZMBBFHTZL( AccountType.Balance, Scope.TLDVMQHRSXMVVPGLXKQB.Value ), RSHNJRCCBSQZMBBFHTZL( AccountType.AmountDue, Scope.TLDVMQHRSXMVVPGLXKQB.Value ) );
						} else
							return 0.0;
					}

					// On the normal path the date likewise moves to the largest value
					// KLQXHZPDJQQQKSVFBCQM selects among payments that pass SKSZVBFFDJHSHHRQCFXZ.
					if ( XXJJTLTCGHSHDVTCPQJP.Payments.Any( Scope.SKSZVBFFDJHSHHRQCFXZ ) )
						Scope.TLDVMQHRSXMVVPGLXKQB = XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.SKSZVBFFDJHSHHRQCFXZ ).Max( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.KLQXHZPDJQQQKSVFBCQM );

					return RSHNJRCCBSQZMBBFHTZL( AccountType.AmountDue, Scope.TLDVMQHRSXMVVPGLXKQB.Value );
				}
			case "LoanBalloonDate":
				// GMRCTNXTWZWSVRWVJPXZ must run first, because both balloon tags then read from
				// TQTVQKDPVHJQHDJPPZTS.
				GMRCTNXTWZWSVRWVJPXZ();
				return TQTVQKDPVHJQHDJPPZTS.PaymentDate;
			case "LoanBalloonAmount":
				GMRCTNXTWZWSVRWVJPXZ();
				return TQTVQKDPVHJQHDJPPZTS.Amount;
			case "LoanChargeOffAmount":
				return XXJJTLTCGHSHDVTCPQJP.Loan.ChargeOffAmount;
			case "LoanCheckIssueDate":
				// The first principal entry supplies the check date and check number, and with no
				// entries the result is null.
				return (XXJJTLTCGHSHDVTCPQJP.Principal.Count < 1) ? null : (object)XXJJTLTCGHSHDVTCPQJP.Principal[ 0 ].DatePaid;
			case "LoanCheckNumber":
				return (XXJJTLTCGHSHDVTCPQJP.Principal.Count < 1) ? null : (object)XXJJTLTCGHSHDVTCPQJP.Principal[ 0 ].CheckNumber;
			case "LoanClosed":
				// Closed is compared as a byte, so any nonzero value reads as Closed.
				return ( (byte) XXJJTLTCGHSHDVTCPQJP.Loan.Closed != (byte) 0 ) ? "Closed" : "Open";
			case "LoanCloseDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.ClosedDate;
			case "LoanCollateral":
				return XXJJTLTCGHSHDVTCPQJP.Loan.Collateral;
			case "LoanCompoundFrequency": {
					// Returns an empty string rather than null when no rate settings exist or none
					// passes CompoundFrequencyRateFilter, and the last matching setting wins.
					if ( XXJJTLTCGHSHDVTCPQJP.Rates.Count < 1 )
						return "";

					Records.LoanInterestSetting Rate = XXJJTLTCGHSHDVTCPQJP.Rates.LastOrDefault( CompoundFrequencyRateFilter );

					if ( Rate == null )
						return "";

					// When interest follows the payment schedule, the frequency text comes from
					// the LoanPaymentFrequency tag instead of from the rate.
					if ( Rate.FollowPaymentSchedule )
						return LCHDQBWJQJZMRSDRTHHF[ "LoanPaymentFrequency" ].TagValue;

					return ScheduleManager.DescribeFrequency( Rate );
				}
			case "LoanCompoundWithPayment": {
					if ( XXJJTLTCGHSHDVTCPQJP.Rates.Count < 1 )
						return "";

					Records.LoanInterestSetting Rate = XXJJTLTCGHSHDVTCPQJP.Rates.LastOrDefault( CompoundWithPaymentRateFilter );

					if ( Rate == null )
						return "";

					return Rate.FollowPaymentSchedule ? "Interest on Payment Schedule" : "Interest on Separate Schedule";
				}
			case "LoanComputationDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.CalculationDate;
			case "LoanCurrentDailyRate": {
					// Builds on LoanCurrentRate, and a null or non-positive rate gives 0.0. The
					// loan's DailyInterestModifier is used unless it is zero, in which case the
					// portfolio InterestModifier applies, and the value VZHLSLVRHLBNDNRVPHRX
					// returns for that modifier multiplies the rate.
					double? CurrentRate = (double?) LCHDQBWJQJZMRSDRTHHF[ "LoanCurrentRate" ].TagValue;

					return ( !CurrentRate.HasValue || CurrentRate <= 0.0 )
						? 0.0
						: ( CalculatorManager.VZHLSLVRHLBNDNRVPHRX( ( ( XXJJTLTCGHSHDVTCPQJP.Loan.DailyInterestModifier == (byte) 0 )
						? Common.OpenPortfolioSettings.InterestModifier
						: XXJJTLTCGHSHDVTCPQJP.Loan.DailyInterestModifier ) ) * CurrentRate.Value );
				}
			case "LoanCurrentFees":
				return RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Fees, XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate );
			case "LoanCurrentPaymentDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate;
			case "LoanCurrentPaymentNumber":
				// Payment numbers are 1-based positions in DueDates. A date not found in the list
				// makes IndexOf return -1, so the result is 0.
				return XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate ) + 1;
			case "LoanDuePaymentNumber":
				return XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 1;
			case "LoanCurrentRate": {
					if ( XXJJTLTCGHSHDVTCPQJP.Rates.Count < 1 )
						return null;

					Records.LoanInterestSetting Rate = XXJJTLTCGHSHDVTCPQJP.Rates.LastOrDefault( CurrentRateFilter );

					// The last rate passing CurrentRateFilter is evaluated as of AmountDueDate
					// through JVLVWZFRCFLCCQQHFPMD with KRJLLTRDHKRJDNBNSZKF. With no match the
					// result is a null double.
					return ( Rate == null ) ? (double?) null : ( Rate.JVLVWZFRCFLCCQQHFPMD( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate, KRJLLTRDHKRJDNBNSZKF ) );
				}
			case "LoanCycle":
				return XXJJTLTCGHSHDVTCPQJP.Loan.M2Cycle;
			case "LoanDownPayment":
				return XXJJTLTCGHSHDVTCPQJP.Loan.DownPayment;
			case "LoanDueFees":
				return RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Fees, XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate );
			case "LoanDueInterest":
				return RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Interest, XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate );
			case "LoanDuePrincipal":
				// Principal due is what is left of the amount due after due interest, fees and
				// escrow are subtracted. For example, 500 due with 120 interest, 15 fees and 80
				// escrow gives 285. With no regular payment settings the result is 0.0.
				return ( XXJJTLTCGHSHDVTCPQJP.RegularPayments.Count < 1 )
					? 0.0
					: (double) LCHDQBWJQJZMRSDRTHHF[ "LoanAmountDue" ].TagValue - (double) LCHDQBWJQJZMRSDRTHHF[ "LoanDueInterest" ].TagValue - (double) LCHDQBWJQJZMRSDRTHHF[ "LoanDueFees" ].TagValue -
						(double) LCHDQBWJQJZMRSDRTHHF[ "EscrowTotalDue" ].TagValue;
			case "LoanFinalPaymentDate":
				// On an empty DueDates list, LastOrDefault and FirstOrDefault return the element
				// type's default value rather than throwing.
				return XXJJTLTCGHSHDVTCPQJP.DueDates.LastOrDefault();
			case "LoanFirstInterestDate":
				return ( XXJJTLTCGHSHDVTCPQJP.Rates.Count < 1 ) ? null : (object)XXJJTLTCGHSHDVTCPQJP.Rates[ 0 ].FirstInstance;
			case "LoanFirstPaymentDate":
				return XXJJTLTCGHSHDVTCPQJP.DueDates.FirstOrDefault();
			case "LoanFutureDueDate1": {
					// The six future due date tags count forward from the position of
					// AmountDueDate. With AmountDueDate at index 3, LoanFutureDueDate2 reads index
					// 5, and an index past the end gives null. If AmountDueDate is missing,
					// IndexOf is -1, so LoanFutureDueDate1 reads index 0.
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 1;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanFutureDueDate2": {
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 2;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanFutureDueDate3": {
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 3;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanFutureDueDate4": {
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 4;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanFutureDueDate5": {
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 5;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanFutureDueDate6": {
					int Index = XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) + 6;

					return ( Index < XXJJTLTCGHSHDVTCPQJP.DueDates.Count ) ? XXJJTLTCGHSHDVTCPQJP.DueDates[ Index ] : (object) null;
				}
			case "LoanGracePeriod":
				return GraceDays;
			case "LoanInitialRate":
				// With no rates this returns the int 0, not a double. Otherwise the first rate is
				// evaluated as of its own FirstInstance.
				return ( XXJJTLTCGHSHDVTCPQJP.Rates.Count < 1 )
					? 0
					: (object) XXJJTLTCGHSHDVTCPQJP.Rates[ 0 ].JVLVWZFRCFLCCQQHFPMD( XXJJTLTCGHSHDVTCPQJP.Rates[ 0 ].FirstInstance, KRJLLTRDHKRJDNBNSZKF );
			case "LoanInterestAndPointsPaidLastYear": {
					// Last year runs from 1 January of the year before HTDJQRKVZCCDXRTHPXXZ up to
					// the following 1 January, so for a date in year Y it covers Y-1. Scope
					// carries the start date into PMNCDKNCKBLTCNKFHNZH.
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					RJXMWNHFBPDWRWPRHNSR Scope = new RJXMWNHFBPDWRWPRHNSR();
					Scope.WDTJLNNRCHQWLSLJCKNT = Start;

					double Result = XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.PMNCDKNCKBLTCNKFHNZH ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.TTKVSJTDQGWHJFKVVZVZ );

					// Points paid are added only when the loan originated within that calendar
					// year.
					if ( ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate >= Start ) && ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate < Start.AddYears( 1 ) ) )
						Result += XXJJTLTCGHSHDVTCPQJP.Loan.PointsPaid;

					return Result;
				}
			case "LoanInterestAndPointsPaidYTD": {
					// Year to date starts on 1 January of the year of HTDJQRKVZCCDXRTHPXXZ.
					// Origination is bounded by that date itself (<=) rather than by the end of
					// the year.
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year, 1, 1 );

					QNSBZZMTCBPWGGQHKMQG Scope = new QNSBZZMTCBPWGGQHKMQG();
					Scope.SLBDQKCRLCJQSSHRJVDW = this;
					Scope.XNGMHNRCXQLGKLHCGKRF = Start;

					double Result = XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.LZQWHVNRFQTKGVBMJXQL ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.NFHVGXRJCKMZDRPCSFLC );

					if ( ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate >= Start ) && ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate <= HTDJQRKVZCCDXRTHPXXZ ) )
						Result += XXJJTLTCGHSHDVTCPQJP.Loan.PointsPaid;

					return Result;
				}
			case "LoanInterestAssessed":
				// A null or empty interest transaction list gives 0.0 before any filtering or
				// summing is attempted.
				return ( ( XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Interest ) == null ) || ( XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Interest ).Count < 1 ) )
					? 0.0
					: XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Interest ).Where( InterestAssessedFilter ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.BTWDBHZSWRRBJVPRNDTL );
			case "LoanInterestPaidLastYear": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					RDFRZBJHNSFPLLHRPZFN Scope = new RDFRZBJHNSFPLLHRPZFN();
					Scope.LGQSQPWNZTPQCHLHZVGM = Start;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.QVZQJHBTNMNSNGZCJZWN ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.TDBTHPSGLVWJMPMGWTJR );
				}
			case "LoanInterestEarnedLastYear": {
					DateTime DateStart = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					// DateEnd is the 1 January after DateStart, and both dates reach the predicate
					// NTCCTPTPQDZTHXGWPZBG through Scope.
					DateTime DateEnd = DateStart.AddYears( 1 );

					CSXFHKJBNBSVNGVHZTZP Scope = new CSXFHKJBNBSVNGVHZTZP();
					Scope.LJZFRRZVPQVQJTRNDTFH = DateStart;
					Scope.SFRKJRFGSMVHVSDNPKNH = DateEnd;

					return XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Interest ).Where( Scope.NTCCTPTPQDZTHXGWPZBG ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.QQRLGJZPLTNGGLKWPHSB );
				}
			case "LoanInterestPaidYTD": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year, 1, 1 );

					JDGNZLKPLRRRQRBFGHTQ Scope = new JDGNZLKPLRRRQRBFGHTQ();
					Scope.GQMLNPRKSGCDLWWQZWNC = this;
					Scope.TFRNGFJWMPBMSJBQSMHX = Start;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.NXDHMWBWLKRVXFFWKXMW ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.HJBBRLTQRTJMLSNJGLHJ );
				}
			case "LoanInterestRepaid":
				return XXJJTLTCGHSHDVTCPQJP.Payments.Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.DQTFGZJGPSPTWFPTSFSX );
			case "LoanLateFee": {
					// Returns the text None when no late fee setting exists or none passes
					// LateFeeSettingFilter. Otherwise the last matching setting produces its value
					// for this loan through QDBDQSHJHGVFCJJDXZLH.
					if ( XXJJTLTCGHSHDVTCPQJP.LateFees.Count < 1 )
						return "None";

					Records.LoanLateFeeSetting Setting = XXJJTLTCGHSHDVTCPQJP.LateFees.LastOrDefault( LateFeeSettingFilter );

					return ( Setting == null ) ? "None" : (object) Setting.QDBDQSHJHGVFCJJDXZLH( XXJJTLTCGHSHDVTCPQJP );
				}
			case "LoanMaturationDate":
				return LCHDQBWJQJZMRSDRTHHF[ "LoanFinalPaymentDate" ].TagValue;
			case "LoanNewFees": {
					// New fees are the fees as of AmountDueDate minus the fees as of a cutoff. The
					// cutoff starts as ExtendedPreviousDueDate. If qualifying payments exist, it
					// is combined with the latest payment value through
					// Evlatia.Common.LVTCJGPSKVDFBCWCTVVF, or, with no previous date, replaced by
					// the latest fallback-filtered payment value.
					DateTime? Date = ExtendedPreviousDueDate;

					if ( XXJJTLTCGHSHDVTCPQJP.Payments.Any( PaymentBeforeDueDateAnyFilter ) ) {
						if ( Date.HasValue )
							Date = Evlatia.Common.LVTCJGPSKVDFBCWCTVVF( XXJJTLTCGHSHDVTCPQJP.Payments.Where( PaymentBeforeDueDateMaxFilter ).Max( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.LBMRBVPQLZPCRRPLKRBJ ), Date.Value );
						else
							Date = XXJJTLTCGHSHDVTCPQJP.Payments.Where( PaymentBeforeDueDateFallbackFilter ).Max( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.JDXZQZDGZTDBLJBLTDBH );
					}

					// With no cutoff date, nothing is subtracted, so all fees due count as new.
					double PreviousFees = 0.0;

					if ( Date.HasValue )
						PreviousFees = RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Fees, Date.Value );

					// A negative difference is clamped to 0.0 before Common.NTFXJXWSKBPMNVGJDWPM
					// is applied. For example, 45 due now and 30 at the cutoff gives 15.
					return Common.NTFXJXWSKBPMNVGJDWPM( Math.Max( RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Fees, XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate ) - PreviousFees, 0.0 ) );
				}
			case "LoanNextPaymentDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.NextPaymentDue;
			case "LoanNextPaymentLateDate":
				// DateTime.MaxValue means there is no next payment, and it is returned unchanged
				// because adding grace days to it would overflow.
				return ( XXJJTLTCGHSHDVTCPQJP.Loan.NextPaymentDue != DateTime.MaxValue )
					? XXJJTLTCGHSHDVTCPQJP.Loan.NextPaymentDue.AddDays( GraceDays )
					: XXJJTLTCGHSHDVTCPQJP.Loan.NextPaymentDue;
			case "LoanNextPaymentNumber":
				return XXJJTLTCGHSHDVTCPQJP.DueDates.IndexOf( XXJJTLTCGHSHDVTCPQJP.Loan.NextPaymentDue ) + 1;
			case "LoanOpenDate":
				return LCHDQBWJQJZMRSDRTHHF[ "LoanOriginationDate" ].TagValue;
			case "LoanOriginationDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate;
			case "LoanOverallBalance":
				return XXJJTLTCGHSHDVTCPQJP.Loan.OverallBalance;
			case "LoanOwnershipDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.OwnershipDate;
			case "LoanPaidThroughDate":
				return XXJJTLTCGHSHDVTCPQJP.Loan.PaidThrough;
			case "LoanPaymentCount":
				return XXJJTLTCGHSHDVTCPQJP.DueDates.Count();
			case "LoanPaymentFrequency":
				// Returns null when there are no regular payment settings. Otherwise the last
				// setting passing PaymentFrequencySettingFilter is described.
				return ( XXJJTLTCGHSHDVTCPQJP.RegularPayments.Count < 1 )
					? null
					: ScheduleManager.DescribeFrequency( XXJJTLTCGHSHDVTCPQJP.RegularPayments.LastOrDefault( PaymentFrequencySettingFilter ) );
			case "LoanPointsPaid":
				return XXJJTLTCGHSHDVTCPQJP.Loan.PointsPaid;
			case "LoanPointsPaidYTD": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year, 1, 1 );

					// Returns the int 0 when origination falls outside the year to date, and
					// PointsPaid otherwise.
					return ( ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate >= Start ) && ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate <= HTDJQRKVZCCDXRTHPXXZ ) )
						? (object) XXJJTLTCGHSHDVTCPQJP.Loan.PointsPaid
						: 0;
				}
			case "LoanPointsPaidLastYear": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					return ( ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate >= Start ) && ( XXJJTLTCGHSHDVTCPQJP.Loan.OriginationDate < Start.AddYears( 1 ) ) )
						? (object) XXJJTLTCGHSHDVTCPQJP.Loan.PointsPaid
						: 0;
				}
			case "LoanPrincipal": {
					// The first principal entry gives the original amount, while
					// LoanRecentPrincipalAmount below uses the last entry.
					Records.LoanPrincipalSetting Setting = XXJJTLTCGHSHDVTCPQJP.Principal.FirstOrDefault();

					return ( Setting == null ) ? 0.0 : Setting.PrincipalAmount;
				}
			case "LoanPrincipalBalance":
				return XXJJTLTCGHSHDVTCPQJP.Loan.PrincipalBalance;
			case "LoanPrincipalDisbursed":
				return XXJJTLTCGHSHDVTCPQJP.Principal.Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.QRKFZZWGKBKCNTKCMPBJ );
			case "LoanPrincipalPaidLastYear": {
					DateTime DateStart = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					QMHVPGSQTVTVTDLPSQFC Scope = new QMHVPGSQTVTVTDLPSQFC();
					Scope.RSSLZCZTMXBPVZMBVPHQ = DateStart;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.BDNSKBPWXFXDCHPZVKGP ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.LKWDBDHWJWSMGMJVRTQR );
				}
			case "LoanPrincipalPaidYTD": {
					DateTime DateStart = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year, 1, 1 );

					VCKRSVHMTKBNBGJKGRSR Scope = new VCKRSVHMTKBNBGJKGRSR();
					Scope.MCVKQLDZMHCXNNJWLBPJ = this;
					Scope.KJRGRRPPNGZNNHXSVDQK = DateStart;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.NQDHFBBZZCJTNJQSKLZL ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.CNKMDXGWBVPCVRKGMJMC );
				}
			case "LoanPrincipalRepaid":
				return XXJJTLTCGHSHDVTCPQJP.Payments.Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.RXFJQDGPRRNQLMCZTGTL );
			case "LoanPurchasePrice":
				// Purchase price is principal plus down payment, each read through its own tag, so
				// both must hold doubles.
				return (double) LCHDQBWJQJZMRSDRTHHF[ "LoanPrincipal" ].TagValue + (double) LCHDQBWJQJZMRSDRTHHF[ "LoanDownPayment" ].TagValue;
			case "LoanRegularPayment": {
					// Fixed and Interest modes report the set amount plus FixedAdditional.
					// InterestIsAmountDue reports the last AmountDue transaction passing
					// AmountDueChangeOnDueDateFilter, or 0.0 if none. A missing setting or any
					// other mode gives 0.0.
					Records.LoanPaymentSetting Payment = XXJJTLTCGHSHDVTCPQJP.RegularPayments.LastOrDefault( RegularPaymentSettingFilter );

					if ( Payment == null )
						return 0.0;

					switch ( Payment.PaymentMode ) {
						case Records.PaymentMode.Fixed:
						case Records.PaymentMode.Interest:
							return ( Payment.PaymentAmount + Payment.FixedAdditional );
						case Records.PaymentMode.InterestIsAmountDue:
							Records.LoanTransaction Change = XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.AmountDue ).LastOrDefault( AmountDueChangeOnDueDateFilter );

							if ( Change == null )
								return ( 0.0 );

							return ( Change == null ) ? 0.0 : Change.Amount;
					}

					return 0.0;
				}
			case "LoanRegularPITIPayment":
				// Each part passes through Evlatia.Nulls.CZWSNVQVCKFJZLHQRCCS before the two are
				// added, and the sum then goes through Common.NTFXJXWSKBPMNVGJDWPM.
				return Common.NTFXJXWSKBPMNVGJDWPM( Evlatia.Nulls.CZWSNVQVCKFJZLHQRCCS( LCHDQBWJQJZMRSDRTHHF[ "LoanRegularPayment" ].TagValue ) + Evlatia.Nulls.CZWSNVQVCKFJZLHQRCCS( LCHDQBWJQJZMRSDRTHHF[ "EscrowCurrentCharge" ].TagValue ) );
			case "LoanSimpleInterest":
				return ( XXJJTLTCGHSHDVTCPQJP.Loan.CompoundingInterest ) ? "Compound" : "Simple";
			case "LoanStatus":
				return XXJJTLTCGHSHDVTCPQJP.Loan.LateStatus;
			case "LoanTodaysBalance":
				// Uses DateTime.Today rather than HTDJQRKVZCCDXRTHPXXZ, so these values follow the
				// machine's clock.
				return RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Balance, DateTime.Today );
			// Both tag names resolve to the same fees-as-of-today value.
			case "LoanTodaysOtherFees":
			case "LoanTodaysFees":
				return RSHNJRCCBSQZMBBFHTZL( Records.AccountType.Fees, DateTime.Today );
			case "LoanTotalDue":
				// LoanTotalDue, and LoanTotalFees below, simply repeat other tags' values.
				return LCHDQBWJQJZMRSDRTHHF[ "LoanAmountDue" ].TagValue;
			case "LoanTotalLateFeesCharged":
				return XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Fees ).Where( LateFeesChargedFilter ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.MQNWSFKTFQHNQBBQPLKV );
			case "LoanTotalFeesCharged":
				return XXJJTLTCGHSHDVTCPQJP.AccountTransactionList( Records.AccountType.Fees ).Where( FeesChargedFilter ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.LBLLBXMWSTWMCSHVDDRH );
			case "LoanTotalFees":
				return LCHDQBWJQJZMRSDRTHHF[ "LoanDueFees" ].TagValue;
			case "LoanTotalPaidLastYear": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year - 1, 1, 1 );

					FCCBSMQJDZXCKFXMTRHG Scope = new FCCBSMQJDZXCKFXMTRHG();
					Scope.HZQWCHSHKHKZDBQWXDJN = Start;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.MCWGFDVFXKJVMGKWFBZC ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.ZWWGSQJBZCXLTSJSHVWD );
				}
			case "LoanTotalPaidYTD": {
					DateTime Start = new DateTime( HTDJQRKVZCCDXRTHPXXZ.Year, 1, 1 );

					FSWQKRMTLDPSJVZNSGMS Scope = new FSWQKRMTLDPSJVZNSGMS();
					Scope.CXPFVXDCWJLBXKSXMFTS = this;
					Scope.ZGZXHMGLXMKJCSPSPTLQ = Start;

					return XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.JFNQCJLSZRGKBSDVJXHV ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.QVLZCRKRGRZLGGGWDDNZ );
				}
			case "LoanTotalPaidAllTime":
				return XXJJTLTCGHSHDVTCPQJP.Payments.Where( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.JKGRCFVPDLLRZWJTDNMF ).Sum( RXBFFXLKLBFBHKVFKWJM.ZXWKNBWQPFTLFQZQXVFR.BBHZKGVCRSDDJNXJDVXW );
			case "LoanCreditLimit":
				return XXJJTLTCGHSHDVTCPQJP.Loan.CreditLimit;
			case "LoanAvailableCredit":
				return XXJJTLTCGHSHDVTCPQJP.Loan.AvailableCredit;
			case "LoanPaymentsSinceLastDueDate": {
					// Each since-last-due-date total needs ExtendedPreviousDueDate. Without one,
					// this tag returns the int 0, while the four below return 0.0. Matching
					// payments are added one at a time, and each partial sum passes through
					// Common.NTFXJXWSKBPMNVGJDWPM.
					if ( !( ExtendedPreviousDueDate is DateTime DueDate ) )
						return 0;

					QBNPSTPRQQJBZVBXKNJG Scope = new QBNPSTPRQQJBZVBXKNJG();
					Scope.GNJDQVQZFPVWHLVSHWXN = this;
					Scope.KZVJPSFKCHNRMXHNVBJL = DueDate;

					double Amount = 0.0;

					foreach ( var Transaction in XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.VDGBZTRLSBCPFGMZXMQJ ) )
						Amount = Common.NTFXJXWSKBPMNVGJDWPM( Amount + Transaction.Amount );

					return Amount;
				}
			case "LoanInterestPaidSinceLastDueDate": {
					if ( !( ExtendedPreviousDueDate is DateTime DueDate ) )
						return 0.0;

					// Follows the same pattern as above but adds each payment's Interest. The next
					// three cases add Principal, Fees and Escrow in the same way.
					ZZJCMQVVJJFCQWJWSBDJ Scope = new ZZJCMQVVJJFCQWJWSBDJ();
					Scope.PCMVJLDQNJHKHVNRGQSQ = this;
					Scope.VDCGLDTQDZGXCFVSDFHV = DueDate;

					double Amount = 0.0;

					foreach ( var Transaction in XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.SJLXNWJJDTBXTSQSKVSM ) )
						Amount = Common.NTFXJXWSKBPMNVGJDWPM( Amount + Transaction.Interest );

					return Amount;
				}
			case "LoanPrincipalPaidSinceLastDueDate": {
					if ( !( ExtendedPreviousDueDate is DateTime DueDate ) )
						return 0.0;

					MJDWFNSSBFSQKZWHFMTF Scope = new MJDWFNSSBFSQKZWHFMTF();
					Scope.KPGDFNDNZTXWQFNSQMNV = this;
					Scope.QGJVXQFTSXNHKDWNBRLR = DueDate;

					double Amount = 0.0;

					foreach ( var Transaction in XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.RSMNSHBMXNSLVDJRQMPS ) )
						Amount = Common.NTFXJXWSKBPMNVGJDWPM( Amount + Transaction.Principal );

					return Amount;
				}
			case "LoanFeesPaidSinceLastDueDate": {
					if ( !( ExtendedPreviousDueDate is DateTime DueDate ) )
						return 0.0;

					QFHCLNRZHRHRCBKCWQZD Scope = new QFHCLNRZHRHRCBKCWQZD();
					Scope.PBNTFWLGZLSCGXHCRRQN = this;
					Scope.WQBCBDHLVQXNHCBXLQKC = DueDate;

					double Amount = 0.0;

					foreach ( var Transaction in XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.THLVXBRWLKBLTNVDCLXR ) )
						Amount = Common.NTFXJXWSKBPMNVGJDWPM( Amount + Transaction.Fees );

					return Amount;
				}
			case "LoanEscrowPaidSinceLastDueDate": {
					if ( !( ExtendedPreviousDueDate is DateTime DueDate ) )
						return 0.0;

					FKZLXVBLBVZTTNLCXPWF Scope = new FKZLXVBLBVZTTNLCXPWF();
					Scope.NBFPHPVRZCHBPTMWNWNV = this;
					Scope.SKPPLWPPJHMBTJQCXZSG = DueDate;

					double Amount = 0.0;

					foreach ( var Transaction in XXJJTLTCGHSHDVTCPQJP.Payments.Where( Scope.ZGGPQNVWGTSPPRTDFLZL ) )
						Amount = Common.NTFXJXWSKBPMNVGJDWPM( Amount + Transaction.Escrow );

					return Amount;
				}
			case "LoanRecentPrincipalAmount": {
					// The last principal entry is taken as the most recent one. With no entries,
					// the amount is the int 0 and the date is DateTime.MinValue.
					Records.LoanPrincipalSetting Principal = XXJJTLTCGHSHDVTCPQJP.Principal.LastOrDefault();

					return ( Principal == null ) ? 0 : Principal.PrincipalAmount;
				}
			case "LoanRecentPrincipalDate": {
					Records.LoanPrincipalSetting Principal = XXJJTLTCGHSHDVTCPQJP.Principal.LastOrDefault();

					return ( Principal == null ) ? DateTime.MinValue : Principal.DatePaid;
				}

			// The literal tag name and any unknown tag both resolve to null.
			case "tag":
			default:
				return null;
		}
	}
}
