using System;
using System.Text;
using MineDex;

namespace FendaFen.NACHA
{
	/// <summary>
	/// An ACH transaction is a single account to charge or credit to.
	/// </summary>
	public class AchTransaction
	{
		// store
		[SField(FieldTypes.Key)] public Guid AchTransactionID { get; set; }
		[SField(FieldTypes.Foreign, IndexType = IndexTypes.Index)] public Guid AchBatchID { get; set; }

		// polymorphism to attach the transaction to an arbitrary pseudo-record somewhere.
		[SField(FieldTypes.String, Length = 10)] public string SponsorRecordType { get; set; }
		[SField(FieldTypes.Foreign, IndexType = IndexTypes.Index)] public Guid SponsorRecordID { get; set; }
		
		// account information
		[SField(FieldTypes.Integer)] public AchAccountType AccountType { get; set; }
		/// <summary>
		/// Only Credit and Debit write a transaction code digit; any other value leaves the field
		/// out and shifts every later column.
		/// </summary>
		[SField(FieldTypes.Integer)] public AchDirection Direction { get; set; }
		/// <summary>
		/// Render fits this to 9 characters, while the batch hash reads only its first 8.
		/// </summary>
		[SField(FieldTypes.String, Length= 9)] public string RoutingNumber { get; set; }
		[SField(FieldTypes.String, Length=17)] public string AccountNumber { get; set; }
		/// <summary>
		/// Amount is rounded to cents as the batch and file totals are, e.g. 12.345 becomes 1234
		/// under banker's rounding.
		/// </summary>
		public decimal Amount { get; set; }
		[SField(FieldTypes.String, Length=15)] public string TransactionNumber { get; set; }
		[SField(FieldTypes.String, Length=22)] public string AccountHolderName { get; set; }
		/// <summary>
		/// This is replaced by the batch whenever the batch message is built.
		/// </summary>
		[SField(FieldTypes.String, Length=15)] public string TraceNumber { get; set; }

		/// <summary>
		/// Converts this transaction into an NACHA format.
		/// </summary>
		public byte[] Render()
		{
			// create target
			Buffer Buffer = new Buffer();

			// we are a detail record
			Buffer.Write('6');

			// to checking accounts
			if (AccountType == AchAccountType.Checking) Buffer.Write('2');

			// or savings
			if (AccountType == AchAccountType.Savings) Buffer.Write('3');

			// in an outgoing batch we are credits
			if (Direction == AchDirection.Credit) Buffer.Write('2');

			// in an incoming batch we are debits
			if (Direction == AchDirection.Debit) Buffer.Write('7');

			// now the routing number and account number
			Buffer.Write(StringFit(RoutingNumber, 9));
			// The fields are positional, so each one is written at its fixed width.
			Buffer.Write(StringFit(AccountNumber, 17));

			// the amount in cents
			Buffer.Write(NumberFit((long)(decimal.Round(Amount, 2) * 100), 10));

			// the transaction number used as identification
			Buffer.Write(StringFit(TransactionNumber, 15));

			// and the account holder's name
			Buffer.Write(StringFit(AccountHolderName, 22));

			// optional padding
			Buffer.Write("  0");

			// the trace number
			Buffer.Write(StringFit(TraceNumber, 15));

			// new line seperator
			Buffer.Write("\r\n");

			// done
			return Buffer.ToArray();
		}

		//
		//	Helper methods for fitting a number or string into a message.
		// 

		public static byte[] NumberFit(long Number, int Length)
		{
			// The digits are cut from the right, so a value too large for the field keeps its
			// leading digits, e.g. 12345 in 3 becomes 123.
			return Encoding.ASCII.GetBytes(FormatNumber(Number, Length));
		}

		public static byte[] StringFit(string String, int Length)
		{
			// A null becomes blanks, and characters outside ASCII are written as '?' by the ASCII
			// encoding.
			return Encoding.ASCII.GetBytes(FormatString(String, Length));
		}

		public static string FormatNumber(long Number, int Length)
		{
			//
			// convert number to string with minimial number of 
			// leading zeros, such that the resulting string has a total
			// length for Length characters.
			// 
			// 362 for length = 5                     becomes 00362
			// 2126 for length = 3                    becomes 212	(cut)
			// 42722162012 for length = 6             becomes 427221 (cut)

			// convert to string
			string Result = Number.ToString();

			// add required 00s in front
			if (Result.Length < Length)
			{
				// A negative number is padded in front of its sign, e.g. -5 in 4 becomes "00-5".
				Result = Result.PadLeft(Length, '0');
			}

			// if we are longer, trunch back the string to a shorter
			if (Result.Length > Length)
			{
				// truch it
				Result = Result.Substring(0, Length);
			}

			// and send
			return Result;
		}

		/// <summary>
		/// Left-aligns and pads with trailing spaces, e.g. "AB" in 4 becomes "AB  ", and cuts
		/// longer text at Length.
		/// </summary>
		public static string FormatString(string String, int Length)
		{
			// flag
			if (String == null) String = "";

			// if we are shorter add trailing spaces
			if (String.Length < Length)
			{
				String = String.PadRight(Length, ' ');
			}

			// if we are longer, truch it
			if (String.Length > Length)
			{
				String = String.Substring(0, Length);
			}

			// send string
			return String;
		}


		/// <summary>
		/// Writes YYMMDD from the last two year digits, e.g. 2024-03-07 becomes "240307"; this
		/// relies on a four-digit year.
		/// </summary>
		public static byte[] WriteDate(DateTime Date)
		{
			// generate date string
			string DateString = "" +
				Date.Year.ToString().Substring(2) +
				Date.Month.ToString("00") +
				Date.Day.ToString("00");

			// as date
			return Encoding.ASCII.GetBytes(DateString);
		}

		/// <summary>
		/// FormatString under the name AchFile calls it by.
		/// </summary>
		public static string LeftPad(string String, int Length)
		{
			return FormatString(String, Length);
		}

		/// <summary>
		/// FormatNumber under the name AchFile calls it by.
		/// </summary>
		public static string ZeroPad(long Number, int Length)
		{
			return FormatNumber(Number, Length);
		}
	}
}
