using MineDex;
using System;

namespace MoneylenderEntities3.Records {
	/// <summary>
	/// A loan note whose text over 250 chars is split between rawText and binary data under the
	/// "Text" key; sync_from_raw must run before SaveExtraBinaryData so extraText holds the current
	/// tail.
	/// </summary>
	public class QuickNote {
		const int MaximumRawTextLength = 250;
		const string extensionKey = "Text";

		string extraText;

		[Field(FieldTypes.UniqueIdentifier)]
		public Guid QuicknoteID { get; set; }

		[Field(FieldTypes.UniqueReference, IndexType = IndexTypes.Iterable)]
		public Guid LoanID { get; set; }

		[Field(FieldTypes.Date, IndexType = IndexTypes.Sortable)]
		[NotBlank]
		public DateTime NoteDate { get; set; }

		[Field(FieldTypes.Text, Length = 100)]
		public string Title { get; set; }

		/// <summary>
		/// A reminder quicknote needs an acknowledgment to "Defer", "Close" or to "Complete" an associated Toll Free Agent Task.
		/// </summary>
		[Field(FieldTypes.Flag, IndexType = IndexTypes.Iterable)]
		public bool Reminder { get; set; }

		[Field(FieldTypes.Extension, Length = MaximumRawTextLength)]
		[HasPdfBoxField]
		public string rawText { get; set; }

		/// <summary>
		/// A note is considered to be "Long" if its Text length is greater than 250 chars long.
		/// It will use a kind of hybrid system between the "regular" fields, and extension binary data.
		/// </summary>
		/// <remarks>
		/// I chose to add the extra data in the Ext binary field because extension key/value pairs
		/// are only saved once (as "New"), while the binary data is re-saved every time a record is saved.
		/// Because of this behavior, it would be possible if the client were to change the text length
		/// above and below 250 one or more times, the binary data would eventually be saved for the record twice.
		/// Because of this behavior, it is possible that the rawText or the Text fields contain the entire text,
		/// and the field that does not contain the entire text actually contains the first 250 chars.
		/// </remarks>
		[Field(FieldTypes.Extension, Exclude = true)]
		public string Text { get; set; }

		public void sync_from_raw() {
			// Null or empty Text stores an empty rawText and no tail, so a later save clears the
			// binary data.
			if (string.IsNullOrEmpty(Text)) {
				rawText = "";
				extraText = null;
			} else {
				// Keeps the first 250 chars in the extension field and the rest in extraText; for
				// a 300-char Text, rawText gets 250 and extraText the last 50.
				rawText = Text.Substring(0, Math.Min(Text.Length, MaximumRawTextLength));
				if (Text.Length > MaximumRawTextLength) {
					extraText = Text.Substring(MaximumRawTextLength);
				} else {
					extraText = null;
				}
			}
		}

		/// <remarks>
		/// This function must be called after reading Extension Key/Value data from the db.
		/// </remarks>
		public void RetrieveExtraBinaryData(IPortfolioAccess access) {
			if (!Guid.Empty.Equals(QuicknoteID)) {
				// Only a record with an identity can own binary data; for an empty ID the tail
				// stays as it is and Text is just rawText plus it.
				byte[] buf = access.readBinary(QuicknoteID, RecordID.Quicknote, extensionKey);
				extraText = null;
				if (buf != null && buf.Length != 0) {
					// append two pieces of string here:
					extraText = System.Text.Encoding.UTF32.GetString(buf);
				}
			}
			// Text is rawText plus whatever sits in extraText. It must run after rawText is read,
			// or the first 250 chars are lost.
			Text = rawText + extraText;
		}

		/// <remarks>
		/// This function must be called prior to saving Extension Key/Value data to the db. Calling this
		/// function prior to saving other data in the PortalfolioAccess will save rows that will not be saved
		/// immediately! Callers should plan to (usually) UpdateAll all records in one step as a result.
		/// </remarks>
		public void SaveExtraBinaryData(IPortfolioAccess access) {
			// An empty tail clears any earlier binary data, so a note shortened below 250 chars
			// does not keep an old tail that would be appended on the next read.
			if (string.IsNullOrEmpty(extraText)) {
				access.clearBinary(QuicknoteID, RecordID.Quicknote, extensionKey);
				return;
			}
			// UTF-32 must match the decoding in RetrieveExtraBinaryData; each char takes four
			// bytes, so a 50-char tail is 200 bytes.
			byte[] buf = System.Text.Encoding.UTF32.GetBytes(extraText);
			access.saveBinary(QuicknoteID, RecordID.Quicknote, extensionKey, buf);
		}

		public override string ToString() {
			// A leading "*" marks a reminder; the date uses the current culture's format.
			return (Reminder ? "*" : "") + NoteDate.ToString() + " " + Title;
		}
	}

	public class Payment {
		/// <summary>
		/// In NCCF Payment Docs, the Memo text seems to be mapped over from Desc field on the transaction of the
		/// main account only, with a maximum length of 50 chars.
		/// NCCF Docs pdf values: &lt;&lt; 6=0, 7=3, 8=HPML, 9=1, 10=Monthly Installment , 11=-617.143&gt;&gt;
		/// </summary>
		public const short MaximumDescriptionLength = 50;

		[Field(FieldTypes.UniqueIdentifier)]
		public Guid PaymentID { get; set; }

		[Field(FieldTypes.UniqueReference, IndexType = IndexTypes.Iterable)]
		public Guid LoanID { get; set; }

		public DateTime PaymentDate { get; set; }

		[HasPdfBoxField]
		public DateTime DateApplied { get; set; }

		[HasPdfBoxField]
		public DateTime OldestDueDate { get; set; }

		[NotZero]
		public double Amount { get; set; }

		[HasPdfBoxField]
		public double Principal { get; set; }

		[HasPdfBoxField]
		public double Interest { get; set; }

		[HasPdfBoxField]
		public double Escrow { get; set; }

		[HasPdfBoxField]
		public double Fees { get; set; }

		[HasPdfBoxField]
		public double LoanBalance { get; set; }

		[HasPdfBoxField]
		public double InterestBalance { get; set; }

		[HasPdfBoxField]
		public double FeesBalance { get; set; }

		[HasPdfBoxField]
		public double EscrowBalance { get; set; }

		[HasPdfBoxField]
		public double LedgerBalance { get; set; }

		[HasPdfBoxField]
		public double AmountDueBeforePayment { get; set; }

		[HasPdfBoxField]
		public double EscrowDueBeforePayment { get; set; }

		[HasPdfBoxField]
		public double AmountStillDue { get; set; }

		[HasPdfBoxField]
		public double EscrowStillDue { get; set; }

		/// <summary>
		/// Note: Processed as "Memo" in NCCF PaymentDocs procedure, and saved with a maximum length of 50 chars. When full text
		/// is read again from NDS, it is split at 50th character, first 50 chars are shown in the Screen Payment.Memo Caption, with
		/// full text assigned at once to the textbox.
		/// </summary>
		[Field(FieldTypes.Text, Length = MaximumDescriptionLength)]
		public string Description { get; set; }

		[Field(FieldTypes.Enum)]
		public PaymentTypes PaymentType { get; set; }

		/// <remarks>
		/// Not populated by NYX.NET during save
		/// </remarks>
		public bool Returned { get; set; }

		[Field(FieldTypes.UniqueReference, IndexType = IndexTypes.Iterable)]
		[HasPdfBoxField]
		public Guid AutoPayID { get; set; }

		/// <summary>
		/// When this field is not Guid.Empty that means this pmt row was generated by Intercom and serves as information to the primary pmt.
		/// Note that partially applied payments are stored with the remaining balance linked to the original to indicate where it came from.
		/// In the case of a returned payment, this field points to a new row because the original row must be kept for audit, matches the original pmt.
		/// </summary>
		[HasPdfBoxField]
		public Guid ParentID { get; set; } = Guid.Empty;

		[HasPdfBoxField]
		public double ExtensionAccount1 { get; set; }

		[HasPdfBoxField]
		public double ExtensionBalance1 { get; set; }

		[HasPdfBoxField]
		public double ExtensionAccount2 { get; set; }

		[HasPdfBoxField]
		public double ExtensionBalance2 { get; set; }

		[HasPdfBoxField]
		public double ExtensionAccount3 { get; set; }

		[HasPdfBoxField]
		public double ExtensionBalance3 { get; set; }

		/// <summary>
		/// This date is used to store the power platform RowCreatedDate
		/// </summary>
		/// <remarks>
		/// If it is unset, then it defaults to DateTime.Now and then is used like other dates that require save. 
		/// </remarks>
		public DateTime CreationDate { get; set; } = DateTime.Now;

		// true if this is a partial payment and ParentID has been set; see ParentID comments about partials
		public bool HasParent {
			get {
				// True for any non-empty ParentID, which covers rows linked to a parent payment as
				// described on ParentID.
				return !Guid.Empty.Equals(ParentID);
			}
		}
	}

	/// <summary>
	/// A named value whose text over 100 chars is split between rawValue and binary data under the
	/// "Text" key, for the record given by ParentID and RecordType.
	/// </summary>
	public class CustomValue {
		const int MaximumRawValueLength = 100;
		const string extensionKey = "Text";

		string _text;

		[Field(FieldTypes.UniqueIdentifier)]
		public Guid CustomValueID { get; set; }

		[Field(FieldTypes.UniqueReference, IndexType = IndexTypes.Sortable)]
		public Guid ParentID { get; set; }

		[Field(FieldTypes.Int16)]
		public RecordID RecordType { get; set; }

		[Field(FieldTypes.Text, Length = 100)]
		public string Name { get; set; }

		[Field(FieldTypes.Extension, Length = MaximumRawValueLength)]
		public string rawValue { get; set; }

		[Field(FieldTypes.Text, Exclude = true)]
		public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
				if (value == null) { rawValue = null; }
				else {
					// Truncates to 100 chars for the extension field, while _text keeps the full
					// value.
					rawValue = _text.Substring(0, Math.Min(MaximumRawValueLength, _text.Length));
				}
			}
		}

		public void RetrieveExtraBinaryData(IPortfolioAccess access) {
			// the first 100 chars of Text are retrieved by Nyx typically before calling this function
			Text = rawValue; // always do this first = possible to recover from rawValue text only
			if (Guid.Empty.Equals(CustomValueID)) { return; }
			byte[] buf = access.readBinary(CustomValueID, RecordID.CustomValue, extensionKey);
			if (buf != null && buf.Length != 0) {
				// append two pieces of string here:
				Text += System.Text.Encoding.UTF32.GetString(buf);
			}
		}

		public void SaveExtraBinaryData(IPortfolioAccess access) {
			// Null or empty Text empties rawValue and drops any stored tail.
			if (Text == null || Text.Length < 1) {
				rawValue = "";
				access.clearBinary(CustomValueID, RecordID.CustomValue, extensionKey);
			} else {
				int overallLength = Text.Length;
				// Sets rawValue again even though the Text setter already did, so it matches Text
				// at save time; for 130 chars, 100 go to rawValue and 30 to binary.
				rawValue = Text.Substring(0, Math.Min(overallLength, MaximumRawValueLength));
				if (overallLength > MaximumRawValueLength) {
					byte[] buf = System.Text.Encoding.UTF32.GetBytes(Text.Substring(MaximumRawValueLength));
					access.saveBinary(CustomValueID, RecordID.CustomValue, extensionKey, buf);
				} else {
					// Text of 100 chars or fewer fits in rawValue, so any older tail is cleared to
					// keep it from being appended on read.
					access.clearBinary(CustomValueID, RecordID.CustomValue, extensionKey);
				}
			}
		}
	}
}
