namespace AutoPayIntercom
{
	/// <summary>
	/// Reply to SendBankAccount: the account can be paid from now, or it was refused.
	/// </summary>
	public enum EnrollBankAccountResponses : byte
	{
		Failure = 0,
		SuccessNow
	}
}
