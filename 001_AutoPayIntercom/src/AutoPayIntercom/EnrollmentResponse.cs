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
		/// The request got no answer (the name the portfolio tasks use).
		/// </summary>
		LocalError = RequestFailed
	}
}
