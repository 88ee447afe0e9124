namespace AutoPayIntercom
{
	/// <summary>
	/// Values start at 1, so 0 matches no member.
	/// </summary>
	public enum EnrollmentResponse : byte
	{
		RequestFailed = 1,
		BadLogin,
		NotEligible,
		EligibleNotEnrolled,
		PortfolioSuccess,
		PortfolioFail,
		/// <summary>
		/// Enrolled; the reply carries the portfolio's new AutoPay key after this byte.
		/// </summary>
		SuccessNeedR2,
		/// <summary>
		/// The request got no answer (the name the portfolio tasks use).
		/// </summary>
		LocalError = RequestFailed
	}
}
