using System;
using System.Collections.Generic;
using System.Linq;
using MineDex;

namespace FendaFen.NACHA
{
	/// <summary>
	/// An ACH batch contains a single company's account holder information.
	/// </summary>
	public class AchBatch
	{
		// store
		[SField(FieldTypes.Key)] public Guid AchBatchID { get; set; }
		[SField(FieldTypes.Foreign, IndexType = IndexTypes.Index)] public Guid FileID { get; set; }

		// list of transction in this batch
		[SField(FieldTypes.Binary, Exclude = true)]
		public List<AchTransaction> Transactions { get; set; } = new List<AchTransaction>();

		// direction of this ach batch.
		public AchDirection BatchDirection { get; set; } = AchDirection.Debit;

		// batch information
		[SField(FieldTypes.String, Length=16)] public string CompanyName { get; set; }
		/// <summary>
		/// CompanyIdNumber is written into both the header and the control line, each fitted to 10
		/// characters.
		/// </summary>
		[SField(FieldTypes.String, Length=10)] public string CompanyIdNumber { get; set; }
		/// <summary>
		/// BatchNumber goes into 7 digits in both the header and the control line; a longer number
		/// keeps only its leading digits.
		/// </summary>
		public int BatchNumber { get; set; }
		[SField(FieldTypes.String, Length=10)] public string BatchDescription { get; set; }
		/// <summary>
		/// The same date is written as both the descriptive date and the effective date.
		/// </summary>
		public DateTime BatchDescDate { get; set; }
		[SField(FieldTypes.String, Length=8)] public string ODFINumber { get; set; }

		/// <summary>
		/// Builds the header, one detail line per transaction and the control line, each ending in
		/// CRLF; calling this also overwrites every transaction's TraceNumber, counting on from
		/// firstTrace (the entries of the file's earlier batches).
		/// </summary>
		public byte[] CreateMessage(int firstTrace = 0)
		{
			// open buffer
			Buffer Buffer = new Buffer();

			// this is a batch header
			Buffer.Write("5200");

			// then the batch info
			Buffer.Write(AchTransaction.StringFit(CompanyName, 16));
			// The 20 characters after the company name are written as blanks.
			Buffer.Write(AchTransaction.StringFit("", 20));
			Buffer.Write(AchTransaction.StringFit(CompanyIdNumber, 10));

			// write standard entry class type
			Buffer.Write("PPD");

			// write more info
			Buffer.Write(AchTransaction.StringFit(BatchDescription, 10));

			// next comes the description date
			Buffer.Write(AchTransaction.WriteDate(BatchDescDate));

			// and the effective date
			Buffer.Write(AchTransaction.WriteDate(BatchDescDate));

			// some padding
			Buffer.Write("   1");

			// the ODFI number
			Buffer.Write(AchTransaction.StringFit(ODFINumber, 8));

			// batch number
			Buffer.Write(AchTransaction.NumberFit(BatchNumber, 7));

			// seperator
			Buffer.Write("\r\n");

			// batch content
			int T = firstTrace;
			// Each entry's trace number is overwritten here as the ODFI number (8) plus a counter
			// (7) that goes on from firstTrace, so traces stay unique across a file's batches.
			foreach(AchTransaction Transaction in Transactions)
			{ 
				// increase
				T++;

				// replace trace number with unique one
				Transaction.TraceNumber = 
					AchTransaction.FormatString(ODFINumber, 8) + AchTransaction.FormatNumber(T, 7);

				// save it
				Buffer.Write(Transaction.Render());
			}

			// write pseudo record
			Buffer.Write("8200");

			// batch count based on number of transactions
			Buffer.Write(AchTransaction.NumberFit(Transactions.Count, 6));

			// write hash
			long EntryTotal = 0;
			// The routing hash sums the first 8 digits of each routing number, so a routing number
			// with a non-digit among them makes long.Parse throw.
			AddHash(ref EntryTotal, Transactions);

			// rep as string
			Buffer.Write(AchTransaction.NumberFit(EntryTotal, 10));
		
			// debit sum, based on number of decimals
			Buffer.Write(AchTransaction.NumberFit(Convert.ToInt64(Transactions.Where(t => t.Direction == AchDirection.Debit).Sum(t => decimal.Round(t.Amount, 2) * 100)), 12));
		
			// credit sum, based on number of decimals
			Buffer.Write(AchTransaction.NumberFit(Convert.ToInt64(Transactions.Where(t => t.Direction == AchDirection.Credit).Sum(t => decimal.Round(t.Amount, 2) * 100)), 12));
		
			// write company id
			Buffer.Write(AchTransaction.StringFit(CompanyIdNumber, 10));

			// some padding
			Buffer.Write(new string(' ', 25));

			// origin dfi
			Buffer.Write(AchTransaction.StringFit(ODFINumber, 8));

			// batch number
			Buffer.Write(AchTransaction.NumberFit(BatchNumber, 7));

			// seperator
			Buffer.Write("\r\n");

			// send
			return Buffer.ToArray();
		}

		/// <summary>
		/// Total is passed by ref and keeps whatever value it arrives with, so several lists can be
		/// folded into one 10-digit hash.
		/// </summary>
		public static void AddHash(ref long Total, List<AchTransaction> Transactions)
		{
			// compute routing number hash
			foreach (AchTransaction Transaction in Transactions)
			{
				// first 8 digits of routing number.
				Total = Total + 
					long.Parse(Transaction.RoutingNumber.Substring(0, 
						Math.Min(8, Transaction.RoutingNumber.Length)));

				// there is limited storage, so here we uses a 10-digit.
				if (Total > 9999999999)			
				{
					// but by going above 10'digits, then we have an overflow
					// therefore, that continues from zero.
					Total -= 10000000000;
				}
			}
		}
	}
}
