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
		PortfolioFail
	}
}
