/*
 * Flag results that combine: NeedBorrower | NeedLoan gives 5, and Failure is zero.
 */
using System;

namespace AutoPayIntercom
{
    [Flags]
	public enum AddPaymentResponses : byte
	{
		Failure = 0,
		NeedBorrower = 1,
		NeedLender = 2,
		NeedLoan = 4,
		Invalid = 8,
		Success = 0x10
	}
}
