/*
 * Holds one flag whose property reads and writes a plain backing field, with no checks.
 */
using System.Windows;

public class BankLink
{
	bool hasInterest;
	public bool HasInterest
	{
		get
		{
			return hasInterest;
		}
		set
		{
			hasInterest = value;
		}
	}
}
