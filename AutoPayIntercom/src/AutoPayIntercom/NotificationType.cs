/*
 * Combinable int flags: EmailUpcomingPayment | EmailReturned is 9, and None is zero.
 */
using System;

namespace AutoPayIntercom
{
	[Flags]
	public enum NotificationType : int
	{
		None = 0,
		EmailUpcomingPayment = 1,
		EmailProccessing = 2,
		EmailProccessingComplete = 4,
		EmailReturned = 8
	}
}
