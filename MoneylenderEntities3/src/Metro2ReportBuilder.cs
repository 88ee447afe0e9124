/*
 * Builds a fixed-width credit-reporting file in the Metro 2 layout from loan data. For each loan,
 * BuildRecord loads a LoanRecordSet, derives a base segment from ledger, principal, amount-due and
 * schedule transactions, and adds optional J2, K1, N1, K2 and K3 segments. TryBuildRecord is the
 * entry point for this and turns any failure into null. BuildReport writes a header line, one line
 * per record and a trailer of counts, rendering each segment by reflection over its
 * Metro2FieldAttribute properties. The instance fields periodStart and reportDate drive every
 * per-loan calculation. Several steps stamp reportDate onto borrower, setting and loan objects, so
 * a second run for the same date does not advance their reporting state again.
 */
using MoneylenderEntities3.Interop.Metro2;
using Evlatia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

public partial class Metro2ReportBuilder
{
    /// <summary>
    /// Written into the header through FormatNumeric with length 8, so only its MMddyyyy part
    /// appears.
    /// </summary>
    private static System.DateTime ProgramRevisionDate = new System.DateTime(2017, 10, 18);
    /// <summary>
    /// A setting whose consumer information indicator is in this list is reported once and then has
    /// the indicator cleared by AdvanceReportingState; any other indicator carries over to later
    /// reports.
    /// </summary>
    private static string[] ClearedConsumerInformationIndicators = new string[] { "Q", "S", "U" };
    /// <summary>
    /// Inclusive lower bound of the window in which ledger payments count toward
    /// ActualPaymentAmount.
    /// </summary>
    private System.DateTime periodStart;

    /// <summary>
    /// PaymentRating is filled in only when the chosen account status is in this list; for any
    /// other status the property is left as constructed.
    /// </summary>
    private static string[] RatedAccountStatuses = new string[] { "05", "13", "65", "88", "89", "94", "95" };
    /// <summary>
    /// Exclusive upper bound for most transaction lookups. The account information date is the day
    /// before it, and it is stamped onto borrowers, settings and loans as their last reporting
    /// date.
    /// </summary>
    private System.DateTime reportDate;

    /// <summary>
    /// The characters FormatNumeric keeps when it reduces a string to a number.
    /// </summary>
    private const string Digits = "0123456789";

    /// <summary>
    /// Returns the whole report text, or a plain message instead of a file when the list is null or
    /// empty; that early return also keeps the Min and Max calls below from running on an empty
    /// sequence. The header, each record and the trailer each end up on their own line.
    /// </summary>
    public string BuildReport(System.Collections.Generic.List<Metro2AccountRecord> records, MoneylenderEntities3.Records.Lender lender)
    {
        if (records == null || records.Count < 1)
        {
            return "There are no loans to include in this Metro2 Report.  Choose another lender.";
        }
        System.Text.StringBuilder report = new System.Text.StringBuilder();
        // Fixed literal prefix of the header line, followed by fixed-width fields in the order
        // they are appended.
        report.Append("0426HEADER");
        // The smallest cycle identifier across all records, cut or space-padded to 2 characters.
        report.Append(FormatAlphaNumeric(records.Min(r => r.Base.CycleIdentifier), 2));
        report.Append(FormatAlphaNumeric(lender.InnovisID, 10));
        report.Append(FormatAlphaNumeric(lender.EquifaxID, 10));
        report.Append(FormatAlphaNumeric(lender.ExperianID, 5));
        report.Append(FormatAlphaNumeric(lender.TransUnionID, 10));
        // Latest account information date across records; length 8 keeps the MMddyyyy part of the
        // 14-digit date text.
        report.Append(FormatNumeric(records.Max(r => r.Base.DateOfAccountInformation), 8));
        // Today's date is used here rather than reportDate, so the header records when the file
        // was produced.
        report.Append(FormatNumeric(System.DateTime.Today, 8));
        report.Append("10182017");
        report.Append(FormatNumeric(ProgramRevisionDate, 8));
        report.Append(FormatAlphaNumeric(lender.Company, 40));
        // The lender's address parts are joined into one string with separators, then trimmed and
        // cut or padded to 96 characters.
        report.Append(FormatAlphaNumeric(lender.MailingAddress + " " + lender.MailingAddress2 + ", " + lender.MailingCity + ",  " + lender.MailingState + lender.MailingPostalCode, 96));
        // The phone text is reduced to its digits and zero-padded to 10; a longer number keeps its
        // last 10 digits.
        report.Append(FormatNumeric(lender.ServicePhone, 10));
        report.Append(FormatAlphaNumeric("Zaldelix Technological Corporation", 40));
        // Major and minor version joined by a dot; anything past 5 characters is cut off.
        report.Append(FormatAlphaNumeric(MoneylenderEntities3.Common.EntitiesVersion.Major.ToString() + "." + MoneylenderEntities3.Common.EntitiesVersion.Minor.ToString(), 5));
        // Blank filler that brings the header up to its fixed width.
        report.Append(new string(' ', 10));
        report.Append(new string(' ', 146));
        report.AppendLine();
        // Each line starts with the record's own RecordLength as four digits. The segments then
        // follow in a fixed order: base, every J2, K1, N1, K2 and K3, with null optional segments
        // skipped.
        foreach (Metro2AccountRecord record in records)
        {
            report.Append(record.RecordLength.ToString("0000"));
            report.Append(FormatSegment(record.Base));
            foreach (Metro2J2Segment secondary in record.SecondaryBorrowers)
            {
                report.Append(FormatSegment(secondary));
            }
            if (record.OriginalCreditor != null)
            {
                report.Append(FormatSegment(record.OriginalCreditor));
            }
            if (record.Employer != null)
            {
                report.Append(FormatSegment(record.Employer));
            }
            if (record.BoughtSold != null)
            {
                report.Append(FormatSegment(record.BoughtSold));
            }
            if (record.Mortgage != null)
            {
                report.Append(FormatSegment(record.Mortgage));
            }
            report.AppendLine();
        }
        // The trailer holds counts of 9 digits each. FormatNumeric keeps only the low 9 digits of
        // any larger count.
        report.Append("0426TRAILER");
        report.Append(FormatNumeric(records.Count, 9));
        report.Append(new string(' ', 9));
        // Statuses DF and DA are never chosen by SetStatusAndHistory, so they can only come from a
        // loan's manual M2AccountStatusCode.
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "DF"), 9));
        // Fields written as a constant zero count.
        report.Append(FormatNumeric(0, 9));
        // Total number of J2 segments across all records.
        report.Append(FormatNumeric(records.Sum(r => r.SecondaryBorrowers.Count()), 9));
        // Written as a constant one.
        report.Append(FormatNumeric(1, 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "DA"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "05"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "11"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "13"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "61"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "62"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "63"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "64"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "65"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "71"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "78"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "80"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "82"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "83"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "84"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "88"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "89"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "93"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "94"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "95"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "96"), 9));
        report.Append(FormatNumeric(records.Count(r => r.Base.AccountStatus == "97"), 9));
        // Counts only the base segment's ECOA code; secondary borrowers are not included.
        report.Append(FormatNumeric(records.Count(r => r.Base.ECOACode == "Z"), 9));
        // The next four counts match the optional segments that were appended to the record lines
        // above.
        report.Append(FormatNumeric(records.Count(r => r.Employer != null), 9));
        report.Append(FormatNumeric(records.Count(r => r.OriginalCreditor != null), 9));
        report.Append(FormatNumeric(records.Count(r => r.BoughtSold != null), 9));
        report.Append(FormatNumeric(records.Count(r => r.Mortgage != null), 9));
        report.Append(FormatNumeric(0, 9));
        report.Append(FormatNumeric(0, 9));
        // Counts records whose base segment has an SSN. That field is empty when the borrower's
        // IsSSN flag was false.
        report.Append(FormatNumeric(records.Count(r => !string.IsNullOrEmpty(r.Base.SocialSecurityNumber)), 9));
        // DateTime.MinValue is the unset marker here, the same value FormatNumeric writes as all
        // zeros.
        report.Append(FormatNumeric(records.Count(r => r.Base.DateOfbirth != DateTime.MinValue), 9));
        report.Append(FormatNumeric(0, 9));
        report.Append(FormatNumeric(records.Sum(r => r.SecondaryBorrowers.Count(s => s.DateOfBirth != DateTime.MinValue)), 9));
        // Phone count combining base segments and every secondary borrower.
        report.Append(FormatNumeric(records.Count(r => !string.IsNullOrEmpty(r.Base.TelephoneNumber)) + records.Sum(r => r.SecondaryBorrowers.Count(s => !string.IsNullOrEmpty(s.TelephoneNumber))), 9));
        // An empty value padded to 19 spaces closes the trailer.
        report.Append(FormatAlphaNumeric("", 19));
        return report.ToString();
    }

    /// <summary>
    /// Writes the segment identifier, then each attributed property as a fixed-width field. Fields
    /// follow the order Type.GetProperties returns, so adding or reordering properties in a segment
    /// class can move fields in the output.
    /// </summary>
    public static string FormatSegment(MoneylenderEntities3.Interop.Metro2.IMetro2Segment segment)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        text.Append(segment.SegmentIdentifier);
        foreach (System.Reflection.PropertyInfo property in segment.GetType().GetProperties())
        {
            string field = FormatProperty(property, segment);
            if (field != null)
            {
                text.Append(field);
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Returns null for a property without Metro2FieldAttribute or with any other output format,
    /// and FormatSegment drops those properties.
    /// </summary>
    private static string FormatProperty(System.Reflection.PropertyInfo property, object owner)
    {
        Metro2FieldAttribute attribute = property.GetCustomAttribute<Metro2FieldAttribute>();
        if (attribute == null)
        {
            return null;
        }
        var format = attribute.Format;
        switch (format)
        {
            case MoneylenderEntities3.Interop.Metro2.OutputFormat.Numeric:
                return FormatNumeric(property.GetValue(owner), attribute.Length);
            case MoneylenderEntities3.Interop.Metro2.OutputFormat.AlphaNumeric:
                return FormatAlphaNumeric(property.GetValue(owner), attribute.Length);
        }
        return null;
    }

    /// <summary>
    /// The value's text is trimmed, then cut or space-padded to the given length. For example, " AB
    /// " at length 5 becomes "AB" followed by three spaces.
    /// </summary>
    private static string FormatAlphaNumeric(object value, int length)
    {
        string text = Evlatia.Nulls.TextOrEmpty(value).Trim();
        if (text.Length > length)
        {
            return text.Substring(0, length);
        }
        return text + new string(' ', length - text.Length);
    }

    /// <summary>
    /// Dates become MMddyyyyhhmmss cut to the given length, which must be at most 14 or Substring
    /// throws. DateTime.MinValue and MaxValue become zeros. Strings keep only their digits, so
    /// "(555) 123-4567" becomes 5551234567. Negative numbers are clamped to 0. Short numbers are
    /// zero-padded on the left, so 42 at length 5 gives "00042". Long ones keep the rightmost
    /// digits, so 1234567 at length 5 gives "34567".
    /// </summary>
    private static string FormatNumeric(object value, int length)
    {
        if (value == null)
        {
            // Null is written as a zero-filled field of the requested length.
            value = 0;
        }
        System.Type valueType = value.GetType();
        if (valueType.Name == "DateTime")
        {
            string dateText = "00000000000000";
            if (!((DateTime)value == System.DateTime.MinValue) && !((DateTime)value == System.DateTime.MaxValue))
            {
                dateText = ((System.DateTime)value).ToString("MMddyyyyhhmmss");
            }
            if (length == 14)
            {
                return dateText;
            }
            return dateText.Substring(0, length);
        }
        else if (valueType.Name == "String")
        {
            value = Evlatia.Nulls.TextOrEmpty(value);
            string digitsOnly = "";
            string source = (string)value;
            for (int index = 0; index < source.Length; index++)
            {
                char character = source[index];
                if (Digits.Contains(character))
                {
                    digitsOnly += character;
                }
            }
            value = digitsOnly;
        }
        long number = Evlatia.Nulls.ToWholeNumber(value);
        // A negative value, such as a credit balance, is written as zero.
        number = Math.Max(0, number);
        string numberText = number.ToString();
        if (numberText.Length > length)
        {
            return numberText.Substring(numberText.Length - length, length);
        }
        return new string('0', length - numberText.Length) + numberText;
    }

    /// <summary>
    /// Returns DateTime.MaxValue when no due date falls on or before asOf; SetStatusAndHistory
    /// treats that as the end of the loan's history.
    /// </summary>
    private System.DateTime GetOldestUnpaidDueDate(LoanRecordSet context, System.DateTime asOf)
    {
        if (!context.DueDates.Any(d => d <= asOf))
        {
            return DateTime.MaxValue;
        }

        // The walk starts from the latest due date on or before asOf.
        System.DateTime dueDate = context.DueDates.LastOrDefault(d => d <= asOf);
        // Stays equal to asOf, meaning nothing is overdue, unless an unpaid due date is found.
        System.DateTime oldest = asOf;

        // Walks back through consecutive unpaid due dates and stops at the first paid one or the
        // earliest one (itself unpaid when the run reaches it). It returns the oldest due date in
        // that unpaid run. If the latest due date
        // on or before `asOf` is already paid, it returns `asOf` itself, so the caller's days-late
        // is -1 and the month rates "0". For example, with dues on the 1st of each month where
        // March and February are unpaid and January is paid, an `asOf` of March 20 returns
        // February 1.
        while (!IsDuePaid(context, dueDate, asOf) && context.DueDates.Any(d => d < dueDate))
        {
            oldest = dueDate;
            dueDate = context.DueDates.Last(d => d < dueDate);
        }
        // The loop also ends when no earlier due date exists, so the earliest date's own payment
        // state is checked here.
        if (!IsDuePaid(context, dueDate, asOf))
        {
            oldest = dueDate;
        }
        return oldest;
    }

    /// <summary>
    /// Any exception from BuildRecord is swallowed and null is returned, so one bad loan does not
    /// stop the batch. Objects already changed or written before the failure are not rolled back
    /// here.
    /// </summary>
    private Metro2AccountRecord TryBuildRecord(MoneylenderEntities3.IPortfolioAccess portfolio, MoneylenderEntities3.Records.Lender lender, MoneylenderEntities3.Records.Loan loan, bool saveChanges)
    {
        try
        {
            return this.BuildRecord(portfolio, lender, loan, saveChanges);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The amount-due balance as of the due date counts as unpaid unless credits cover it. Only
    /// credits dated from the due date itself to 29 days after it count. For example, a balance of
    /// 100 with credits of 60 and 50 in that window gives 110, so the date is not unpaid. Unlike
    /// IsDuePaid, this window does not depend on an as-of date.
    /// </summary>
    private bool IsDueUnpaid(LoanRecordSet context, System.DateTime dueDate)
    {
        MoneylenderEntities3.Records.LoanTransaction due = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).LastOrDefault(t => t.TransactionDate <= dueDate);
        if (due == null)
        {
            return false;
        }

        if (due.AccountBalance <= 0)
        {
            return false;
        }

        double balance = due.AccountBalance;
        double credits = -context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).Where(t => t.TransactionDate >= dueDate && t.TransactionDate < dueDate.AddDays(30) && t.Amount < 0).Sum(t => t.Amount);
        return balance > credits;
    }

    /// <summary>
    /// The order of steps matters. PortfolioType must be set before SetCreditAmounts and SetTerms
    /// read it. AmountPastDue must be set before GetDateOfFirstDelinquency reads it. The borrower
    /// and primary setting must advance before their current and reported values are copied into
    /// the segment.
    /// </summary>
    private Metro2BaseRecordSegment BuildBaseSegment(LoanRecordSet context, MoneylenderEntities3.IPortfolioAccess portfolio, bool saveChanges)
    {
        Metro2BaseRecordSegment segment = new Metro2BaseRecordSegment();
        segment.ProcessingIndicator = 1;
        segment.TimeStamp = context.Loan.CalculationDate;
        segment.CorrectionIndicator = false;
        segment.IdentificationNumber = context.ServicingLender.M2IDNumber;
        segment.CycleIdentifier = "";
        segment.ConsumerAccountNumber = context.Loan.AccountNumber.Replace(" ", "");
        segment.PortfolioType = context.Loan.M2PortfolioType;
        segment.AccountType = context.Loan.M2AccountType;
        segment.DateOpened = context.Loan.OriginationDate;
        SetCreditAmounts(segment, context);
        SetTerms(segment, context);
        // Only payments dated on or after `periodStart` and before `reportDate` count. Payments are
        // booked on the ledger as negative amounts, so they are summed negated.
        segment.ActualPaymentAmount = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Ledger).Where(t => t.TransactionDate >= this.periodStart && t.TransactionDate < this.reportDate && t.SourceRecordType == MoneylenderEntities3.RecordID.Payment).Sum(t => -t.Amount);
        this.SetStatusAndHistory(segment, context);
        segment.SpecialComment = context.Loan.M2SpecialComment;
        // An XR code is reported on the first report date it is seen, and again on a rerun for
        // that same date. It is cleared on any later report date, so it appears in exactly one
        // reporting period.
        if (context.Loan.M2ComplianceCondition == "XR")
        {
            if (context.Loan.M2ComplianceConditionReported == System.DateTime.MinValue || context.Loan.M2ComplianceConditionReported == this.reportDate)
            {
                context.Loan.M2ComplianceConditionReported = this.reportDate;
            }
            else
            {
                context.Loan.M2ComplianceCondition = "";
                context.Loan.M2ComplianceConditionReported = DateTime.MinValue;
            }
        }
        else
        {
            // Any other compliance code is reported every time and carries no reported-date stamp.
            context.Loan.M2ComplianceConditionReported = DateTime.MinValue;
        }
        segment.ComplianceConditionCode = context.Loan.M2ComplianceCondition;
        this.SetCurrentBalance(segment, context);
        segment.AmountPastDue = this.GetAmountPastDue(context);
        // The day before reportDate, so the information date is the last day the transaction
        // cutoffs include.
        segment.DateOfAccountInformation = this.reportDate.AddDays(-1);
        segment.DateOfFirstDelinquency = this.GetDateOfFirstDelinquency(segment, context);
        segment.DateClosed = context.Loan.ClosedDate;
        MoneylenderEntities3.Records.Payment lastPayment = context.Payments.LastOrDefault();
        // Takes the last entry in the Payments order; DateTime.MinValue when there are no
        // payments.
        segment.DateOfLastPayment = lastPayment == null ? DateTime.MinValue : lastPayment.PaymentDate;
        // "V" when any rate has a non-empty PrimeIndexID, otherwise "F".
        segment.InterestTypeIndicator = context.Rates.Any(rate => !Guid.Empty.Equals(rate.PrimeIndexID)) ? "V" : "F";
        segment.Reserved = "";
        // The single & always runs AdvanceReportingState, so the in-memory state advances even
        // when saveChanges is false; only the write is skipped.
        if (this.AdvanceReportingState(context.ServicingBorrower) & saveChanges)
        {
            portfolio.Write(context.ServicingBorrower);
        }
        segment.ConsumerTransactionType = this.GetConsumerTransactionType(context.ServicingBorrower.M2ConsumerCurrentValues);
        segment.Surname = context.ServicingBorrower.LastName;
        segment.FirstName = context.ServicingBorrower.FirstName;
        segment.MiddleName = context.ServicingBorrower.MiddleName;
        segment.GenerationCode = "";
        segment.SocialSecurityNumber = context.ServicingBorrower.IsSSN ? context.ServicingBorrower.SSN : "";
        segment.DateOfbirth = context.ServicingBorrower.DOB;
        segment.TelephoneNumber = context.ServicingBorrower.DayPhone;
        // First throws when the loan has no primary borrower setting; TryBuildRecord then returns
        // null and the loan is left out.
        MoneylenderEntities3.Records.LoanBorrowerSetting primarySetting = context.BorrowerSettings.First(s => s.IsPrimary);
        if (this.AdvanceReportingState(primarySetting) & saveChanges)
        {
            portfolio.Write(primarySetting);
        }
        segment.ECOACode = primarySetting.M2ECOACode;
        segment.ConsumerInformationIndicator = primarySetting.M2ReportedConsumerInformationIndicator;
        segment.CountryCode = context.ServicingBorrower.M2CountryCode;
        segment.FirstLineOfAddress = context.ServicingBorrower.MailingAddress;
        segment.SecondLineOfAddress = context.ServicingBorrower.MailingAddress2;
        segment.City = context.ServicingBorrower.MailingCity;
        segment.State = context.ServicingBorrower.M2StateCode;
        segment.PostalCode = context.ServicingBorrower.MailingPostalCode;
        segment.AddressIndicator = context.ServicingBorrower.M2ReportedAddressIndicator;
        segment.ResidenceCode = context.ServicingBorrower.M2ResidenceCode;
        return segment;
    }

    /// <summary>
    /// Builds every segment for one loan. The loan object is written last, after BuildBaseSegment
    /// and BuildBoughtSoldSegment may have changed its compliance and bought or sold stamps.
    /// </summary>
    private Metro2AccountRecord BuildRecord(MoneylenderEntities3.IPortfolioAccess portfolio, MoneylenderEntities3.Records.Lender lender, MoneylenderEntities3.Records.Loan loan, bool saveChanges)
    {
        LoanRecordSet context = new LoanRecordSet(portfolio, loan);
        // With the borrowers loaded, ServicingBorrower is one instance: the one advanced, saved and reported.
        _ = context.Borrowers;
        Metro2AccountRecord record = new Metro2AccountRecord();
        record.Base = this.BuildBaseSegment(context, portfolio, saveChanges);
        // Each non-primary borrower setting produces one J2 segment. Single throws unless the
        // setting's borrower appears exactly once in Borrowers.
        var bs = context.BorrowerSettings.Where(s => !s.IsPrimary);
        foreach(var bst in bs )
        {
            var borrower = context.Borrowers.Single(x => x.BorrowerID == bst.BorrowerID);
            record.SecondaryBorrowers.Add(this.BuildSecondaryBorrowerSegment(bst, borrower, portfolio, saveChanges));
        }
        // A K1 segment is added only when an original lender name is set.
        if (!string.IsNullOrEmpty(loan.M2OriginalLender))
        {
            record.OriginalCreditor = new Metro2K1Segment
            {
                OriginalCreditorName = loan.M2OriginalLender,
                CreditorClassification = loan.M2OriginalLenderClassification
            };
        }
        // An N1 segment needs both an employer name and a first address line; either one alone
        // yields no segment.
        if (!string.IsNullOrEmpty(context.ServicingBorrower.EmployerName) && !string.IsNullOrEmpty(context.ServicingBorrower.EmployerAddress))
        {
            record.Employer = new Metro2N1Segment
            {
                EmployerName = context.ServicingBorrower.EmployerName,
                FirstLineOfEmployerAddress = context.ServicingBorrower.EmployerAddress,
                SecondLineOfEmployerAddress = context.ServicingBorrower.EmployerAddress2,
                EmployerCity = context.ServicingBorrower.EmployerCity,
                EmployerState = context.ServicingBorrower.EmployerStateCode,
                EmployerPostalCode = context.ServicingBorrower.EmployerPostalCode,
                Occupation = context.ServicingBorrower.Occupation,
                Reserved = ""
            };
        }
        // Both builders may return null. BuildBoughtSoldSegment can also stamp reported dates on
        // the loan, which the write below persists.
        record.BoughtSold = this.BuildBoughtSoldSegment(context);
        record.Mortgage = this.BuildMortgageSegment(context);
        if (saveChanges)
        {
            portfolio.Write(context.Loan);
        }
        return record;
    }

    /// <summary>
    /// The borrower and setting are advanced before their fields are read, so the segment carries
    /// the values for this reportDate. Writes happen only when a record actually changed and
    /// saveChanges is true.
    /// </summary>
    private Metro2J2Segment BuildSecondaryBorrowerSegment(MoneylenderEntities3.Records.LoanBorrowerSetting setting, MoneylenderEntities3.Records.Borrower borrower, MoneylenderEntities3.IPortfolioAccess portfolio, bool saveChanges)
    {
        if (this.AdvanceReportingState(borrower) & saveChanges)
        {
            portfolio.Write(borrower);
        }
        if (this.AdvanceReportingState(setting) & saveChanges)
        {
            portfolio.Write(setting);
        }
        return new Metro2J2Segment
        {
            consumerTransactionType = this.GetConsumerTransactionType(borrower.M2ConsumerCurrentValues),
            Surname = borrower.LastName,
            FirstName = borrower.FirstName,
            MiddleName = borrower.MiddleName,
            Generationcode = "",
            SocialSecurityNumber = borrower.IsSSN ? borrower.SSN : "",
            DateOfBirth = borrower.DOB,
            TelephoneNumber = borrower.DayPhone,
            ECOACode = setting.M2ECOACode,
            ConsumerInformationIndicator = setting.M2ReportedConsumerInformationIndicator,
            CountryCode = borrower.M2CountryCode,
            FirstLineOfAddress = borrower.MailingAddress,
            SecondLineOfAddress = borrower.MailingAddress2,
            City = borrower.MailingCity,
            State = borrower.M2StateCode,
            PostalCode = borrower.MailingPostalCode,
            AddressIndicator = borrower.M2AddressIndicator,
            ResidenceCode = borrower.M2ResidenceCode,
            Reserved = ""
        };
    }

    /// <summary>
    /// Runs at most once per reportDate for a borrower. Pending consumer changes become current and
    /// pending is reset, and the address indicator is copied to its reported form, with "C" turned
    /// into "Y" for later reports. Returns true only when something changed. A second call for the
    /// same date returns false and leaves the current values to be reported again.
    /// </summary>
    private bool AdvanceReportingState(MoneylenderEntities3.Records.Borrower borrower)
    {
        if (borrower.Metro2ReportingDate != this.reportDate)
        {
            borrower.M2ConsumerCurrentValues = borrower.M2ConsumerPendingValues;
            borrower.M2ConsumerPendingValues = MoneylenderEntities3.Records.Metro2ConsumerChanges.None;

            borrower.M2ReportedAddressIndicator = borrower.M2AddressIndicator;
            if (borrower.M2AddressIndicator == "C")
            {
                borrower.M2AddressIndicator = "Y";
            }

            borrower.Metro2ReportingDate = this.reportDate;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs at most once per reportDate for a setting. It copies the working indicator to the
    /// reported one and clears it when it is in ClearedConsumerInformationIndicators. Returns true
    /// only when it changed the setting, so callers write it just once.
    /// </summary>
    private bool AdvanceReportingState(MoneylenderEntities3.Records.LoanBorrowerSetting setting)
    {
        if (setting.Metro2ReportingDate != this.reportDate)
        {
            setting.Metro2ReportingDate = this.reportDate;

            setting.M2ReportedConsumerInformationIndicator = setting.M2ConsumerInformationIndicator;
            if (ClearedConsumerInformationIndicators.Contains(setting.M2ConsumerInformationIndicator))
            {
                setting.M2ConsumerInformationIndicator = "";
            }
            return true;
        }
        return false;
    }

    private void SetCreditAmounts(Metro2BaseRecordSegment segment, LoanRecordSet context)
    {
        switch (segment.PortfolioType)
        {
            case "I":
            case "M":
                {
                    segment.CreditLimit = 0;
                    segment.HighestCreditOrOriginalLoanAmount = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Principal).Where(t => t.TransactionDate < this.reportDate).Max(t => t.AccountBalance);
                    return;
                }
        }
        segment.CreditLimit = context.Loan.CreditLimit;
        double highest = segment.CreditLimit;
        // Guards the Max call, which throws on an empty sequence; with no earlier ledger entries
        // the credit limit stands alone.
        if (context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Ledger).Any(t => t.TransactionDate < this.reportDate))
        {
            highest = Math.Max(highest, context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Ledger).Where(t => t.TransactionDate < this.reportDate).Max(t => t.AccountBalance));
        }
        segment.HighestCreditOrOriginalLoanAmount = highest;
    }

    /// <summary>
    /// Without due dates, the defaults are monthly frequency and one term month. Otherwise the
    /// schedule type comes from the last regular payment starting on or before reportDate, or from
    /// the first regular payment if none has started yet. First throws when there are due dates but
    /// no regular payments.
    /// </summary>
    private void SetTerms(Metro2BaseRecordSegment segment, LoanRecordSet context)
    {
        double monthsPerPayment = 1;
        string frequency = "M";
        int termMonths = 1;
        if (context.DueDates.Count > 0)
        {
            Evlatia.Scheduling.ScheduleTypes scheduleType;
            if (context.RegularPayments.Any(p => p.FirstInstance <= this.reportDate))
            {
                scheduleType = context.RegularPayments.Last(p => p.FirstInstance <= this.reportDate).ScheduleType;
            }
            else
            {
                scheduleType = context.RegularPayments.First().ScheduleType;
            }

            // Each schedule type sets a frequency code and a months-per-payment factor. Schedule
            // types not listed keep the monthly defaults. Once and Unknown use 0, which makes the
            // term 0 months.
            switch (scheduleType)
            {
                case Evlatia.Scheduling.ScheduleTypes.Annually:
                    {
                        monthsPerPayment = 12;
                        frequency = "Y";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Bimonthly:
                    {
                        monthsPerPayment = 2;
                        frequency = "L";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Biweekly:
                    {
                        monthsPerPayment = 0.4629629629629629;
                        frequency = "B";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Monthly:
                    {
                        monthsPerPayment = 1;
                        frequency = "M";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Unknown:
                    {
                        monthsPerPayment = 0;
                        frequency = "P";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Quarterly:
                    {
                        monthsPerPayment = 3;
                        frequency = "Q";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Semiannually:
                    {
                        monthsPerPayment = 6;
                        frequency = "S";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Once:
                    {
                        monthsPerPayment = 0;
                        frequency = "E";
                        break;
                    }
                case Evlatia.Scheduling.ScheduleTypes.Weekly:
                    {
                        monthsPerPayment = 0.23094688221709006;
                        frequency = "W";
                        break;
                    }
            }
            // For example, 12 quarterly due dates give 12 × 3 = 36 term months; Ceiling rounds any
            // fractional result up.
            termMonths = (int)Math.Ceiling(context.DueDates.Count * monthsPerPayment);
        }
        double monthlyPayment = 0;
        if (context.Loan.Closed == MoneylenderEntities3.LoanClosedStatuses.Open)
        {
            // The last amount due created by a payment setting before reportDate; loans that are
            // not open report 0.
            MoneylenderEntities3.Records.LoanTransaction lastDue = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).LastOrDefault(t => t.TransactionDate < this.reportDate && t.SourceRecordType == MoneylenderEntities3.RecordID.LoanPaymentSetting);
            if (lastDue != null)
            {
                monthlyPayment = lastDue.Amount;
                // The last scheduled amount due is converted to a monthly amount. For example, a
                // quarterly 300 becomes 100.
                // A single-payment schedule (0 months) keeps the whole amount.
                if (monthsPerPayment > 0)
                monthlyPayment /= monthsPerPayment;
            }
        }
        segment.ScheduledMonthlyPaymentAmount = monthlyPayment;
        switch (segment.PortfolioType)
        {
            case "C":
                {
                    segment.TermsDuration = "LOC";
                    break;
                }
            case "I":
                {
                    segment.TermsDuration = Math.Min(termMonths, 999).ToString("000");
                    break;
                }
            case "M":
                {
                    segment.TermsDuration = Math.Min(Math.Ceiling(termMonths / 12.0), 999).ToString("000");
                    break;
                }
            case "O":
                {
                    segment.TermsDuration = "001";
                    segment.ScheduledMonthlyPaymentAmount = 0;
                    break;
                }
            case "R":
                {
                    segment.TermsDuration = "REV";
                    break;
                }
        }
        segment.TermsFrequency = frequency;
    }

    /// <summary>
    /// daysPastDue is the whole number of days from NextPaymentDue to reportDate, minus one; a
    /// payment due 45 days before reportDate gives 44, which selects status 71. A manual status
    /// code always wins. Otherwise a loan that is not open gets 13, and open loans fall into 30-day
    /// bands from 11 up to 84.
    /// </summary>
    private void SetStatusAndHistory(Metro2BaseRecordSegment segment, LoanRecordSet context)
    {
        int daysPastDue = (int)this.reportDate.Subtract(context.Loan.NextPaymentDue).TotalDays - 1;

        if (!string.IsNullOrEmpty(context.Loan.M2AccountStatusCode))
        {
            segment.AccountStatus = context.Loan.M2AccountStatusCode;
        }
        else if (context.Loan.Closed != MoneylenderEntities3.LoanClosedStatuses.Open)
        {
            segment.AccountStatus = "13";
        }
        else if (daysPastDue < 30)
        {
            segment.AccountStatus = "11";
        }
        else if (daysPastDue < 60)
        {
            segment.AccountStatus = "71";
        }
        else if (daysPastDue < 90)
        {
            segment.AccountStatus = "78";
        }
        else if (daysPastDue < 120)
        {
            segment.AccountStatus = "80";
        }
        else if (daysPastDue < 150)
        {
            segment.AccountStatus = "82";
        }
        else if (daysPastDue < 180)
        {
            segment.AccountStatus = "83";
        }
        else
        {
            segment.AccountStatus = "84";
        }

        // For rated statuses, a closed unsatisfied loan with a charge-off gets L. Any other rated
        // loan uses the same 30-day bands, from 0 up to 6.
        if (RatedAccountStatuses.Contains(segment.AccountStatus))
        {
            if (context.Loan.Closed == MoneylenderEntities3.LoanClosedStatuses.Unsatisfied && context.Loan.ChargeOffAmount > 0)
            {
                segment.PaymentRating = "L";
            }
            else if (daysPastDue < 30)
            {
                segment.PaymentRating = "0";
            }
            else if (daysPastDue < 60)
            {
                segment.PaymentRating = "1";
            }
            else if (daysPastDue < 90)
            {
                segment.PaymentRating = "2";
            }
            else if (daysPastDue < 120)
            {
                segment.PaymentRating = "3";
            }
            else if (daysPastDue < 150)
            {
                segment.PaymentRating = "4";
            }
            else if (daysPastDue < 180)
            {
                segment.PaymentRating = "5";
            }
            else
            {
                segment.PaymentRating = "6";
            }
        }
        // Builds up to 24 codes, newest first. Month n ends reportDate minus 30 × (n + 1) days.
        string history = "";
        for (int month = 0; month < 24; month++)
        {
            System.DateTime monthEnd = this.reportDate.AddDays((double)(-30 * (month + 1)));
            // A charged-off unsatisfied loan gets L for each month ending within one month before
            // its close date, or at any time after it.
            if (context.Loan.Closed == MoneylenderEntities3.LoanClosedStatuses.Unsatisfied && context.Loan.ChargeOffAmount > 0 && context.Loan.ClosedDate >= monthEnd.AddMonths(-1))
            {
                history += "L";
                continue;
            }
            System.DateTime oldestDue = this.GetOldestUnpaidDueDate(context, monthEnd);
            // No due date on or before this month end means the loan had no schedule yet, so this
            // month and all older ones stay unrated.
            if (oldestDue == DateTime.MaxValue)
            {
                break;
            }
            // Lines of credit get E for a month in which every amount-due balance dated in the
            // month before monthEnd is zero or less; a month with no such transactions also
            // qualifies.
            if (context.Loan.LoanType == MoneylenderEntities3.Records.LoanType.LineOfCreditADB || context.Loan.LoanType == MoneylenderEntities3.Records.LoanType.LineOfCreditDaily)
            {
                if (context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).Where(t => t.TransactionDate < monthEnd && t.TransactionDate >= monthEnd.AddMonths(-1)).All(t => t.AccountBalance <= 0))
                {
                    history += "E";
                    continue;
                }
            }

            // For example, if the oldest unpaid due date is 40 days before monthEnd, daysLate is
            // 39 and the code is 1.
            int daysLate = (int)monthEnd.Subtract(oldestDue).TotalDays - 1;
            if (daysLate < 30)
            {
                history += "0";
            }
            else if (daysLate < 60)
            {
                history += "1";
            }
            else if (daysLate < 90)
            {
                history += "2";
            }
            else if (daysLate < 120)
            {
                history += "3";
            }
            else if (daysLate < 150)
            {
                history += "4";
            }
            else if (daysLate < 180)
            {
                history += "5";
            }
            else
            {
                history += "6";
            }
        }
        // The history is padded with B to 24 codes, so a loan with due dates only in its latest 5
        // months reports 5 codes followed by 19 B.
        if (history.Length < 24)
        {
            history += new string('B', 24 - history.Length);
        }
        segment.PaymentHistoryProfile = history;
    }

    /// <summary>
    /// The latest ledger balance before reportDate plus the latest escrow-due balance, each floored
    /// at 0. For example, a ledger balance of -20 and an escrow balance of 150 report 150.
    /// </summary>
    private void SetCurrentBalance(Metro2BaseRecordSegment segment, LoanRecordSet context)
    {
        MoneylenderEntities3.Records.LoanTransaction last = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.Ledger).LastOrDefault(t => t.TransactionDate < this.reportDate);
        segment.CurrentBalance = last == null ? 0 : Math.Max(0, last.AccountBalance);
        last = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.EscrowDue).LastOrDefault(t => t.TransactionDate < this.reportDate);
        segment.CurrentBalance += last == null ? 0 : Math.Max(0, last.AccountBalance);
    }

    /// <summary>
    /// Returns MinValue when nothing is past due, when no due date falls before reportDate minus 30
    /// days, or when the latest such due date is paid. Otherwise it walks back while due dates stay
    /// unpaid and returns the earliest one plus 30 days. For example, with dues on days 0, 30 and
    /// 60 where 30 and 60 are unpaid, the result is day 60.
    /// </summary>
    private System.DateTime GetDateOfFirstDelinquency(Metro2BaseRecordSegment segment, LoanRecordSet context)
    {
        if (segment.AmountPastDue <= 0)
        {
            return System.DateTime.MinValue;
        }

        System.DateTime cycleStart = this.reportDate.AddDays(-30);
        if (!context.DueDates.Any(d => d < cycleStart))
        {
            return System.DateTime.MinValue;
        }

        // IndexOf finds the first occurrence, so duplicate due dates make the walk start at the
        // earlier copy.
        int index = context.DueDates.IndexOf(context.DueDates.Last(d => d < cycleStart));
        bool unpaid = this.IsDueUnpaid(context, context.DueDates[index]);
        if (!unpaid)
        {
            return System.DateTime.MinValue;
        }

        System.DateTime firstDelinquency = context.DueDates[index].AddDays(30);
        while (unpaid && index > 0)
        {
            index--;
            unpaid = this.IsDueUnpaid(context, context.DueDates[index]);
            if (unpaid)
            {
                firstDelinquency = context.DueDates[index].AddDays(30);
            }
        }
        return firstDelinquency;
    }

    /// <summary>
    /// A due date counts as paid when there is no positive amount-due balance as of that date, or
    /// when credits dated strictly after it and before asOf cover that balance. Credits on the due
    /// date itself are ignored here, unlike in IsDueUnpaid.
    /// </summary>
    private bool IsDuePaid(LoanRecordSet context, System.DateTime dueDate, System.DateTime asOf)
    {
        MoneylenderEntities3.Records.LoanTransaction due = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).LastOrDefault(t => t.TransactionDate <= dueDate);
        if (due == null || due.AccountBalance <= 0)
        {
            return true;
        }

        return -context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).Where(t => t.TransactionDate > dueDate && t.TransactionDate < asOf && t.Amount < 0).Sum(t => t.Amount) >= due.AccountBalance;
    }

    /// <summary>
    /// The amount-due balance as of the last transaction more than 30 days before reportDate, minus
    /// credits posted in the last 30 days, floored at 0. For example, 250 due with 100 paid since
    /// reports 150.
    /// </summary>
    private double GetAmountPastDue(LoanRecordSet context)
    {
        MoneylenderEntities3.Records.LoanTransaction due = context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).LastOrDefault(t => t.TransactionDate < this.reportDate.AddDays(-30));
        double balance = due == null ? 0 : Math.Max(0, due.AccountBalance);
        if (balance <= 0)
        {
            return 0;
        }
        double credits = -context.TransactionsForAccount(MoneylenderEntities3.Records.AccountType.AmountDue).Where(t => t.TransactionDate >= this.reportDate.AddDays(-30) && t.TransactionDate < this.reportDate && t.Amount < 0).Sum(t => t.Amount);

        return Math.Max(0, balance - credits);
    }

    /// <summary>
    /// New wins over every other flag. Three-way and two-way combinations are checked before single
    /// flags, so Name with SSN returns 8 and Name alone returns 2; with no matching flag the result
    /// is empty.
    /// </summary>
    private string GetConsumerTransactionType(MoneylenderEntities3.Records.Metro2ConsumerChanges changes)
    {
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.New))
        {
            return "1";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Name) && changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Address) && changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.SSN))
        {
            return "A";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Name) && changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Address))
        {
            return "6";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Name) && changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.SSN))
        {
            return "8";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Address) && changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.SSN))
        {
            return "9";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Name))
        {
            return "2";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.Address))
        {
            return "3";
        }
        if (changes.HasFlag(MoneylenderEntities3.Records.Metro2ConsumerChanges.SSN))
        {
            return "5";
        }
        return "";
    }

    /// <summary>
    /// A K2 segment appears only in the report whose date was first stamped on the loan for that
    /// side. A bought-from name is checked first, so if both sides are stamped with the same date,
    /// only the bought segment is returned. Once bought was reported on an earlier date, a new
    /// sold-to name is reported on its own first date.
    /// </summary>
    private Metro2K2Segment BuildBoughtSoldSegment(LoanRecordSet context)
    {
        if (!string.IsNullOrEmpty(context.Loan.M2BoughtFrom))
        {
            if (context.Loan.M2BoughtFromReported == DateTime.MinValue)
            {
                context.Loan.M2BoughtFromReported = this.reportDate;
            }
            if (context.Loan.M2BoughtFromReported == this.reportDate)
            {
                return new Metro2K2Segment
                {
                    PortfolioIndicator = "1",
                    PurchasedPortfolioOrSoldToName = context.Loan.M2BoughtFrom,
                    Reserved = ""
                };
            }
        }
        if (!string.IsNullOrEmpty(context.Loan.M2SoldTo))
        {
            if (context.Loan.M2SoldToReported == DateTime.MinValue)
            {
                context.Loan.M2SoldToReported = this.reportDate;
            }
            if (context.Loan.M2SoldToReported == this.reportDate)
            {
                return new Metro2K2Segment
                {
                    PortfolioIndicator = "2",
                    PurchasedPortfolioOrSoldToName = context.Loan.M2SoldTo,
                    Reserved = ""
                };
            }
        }
        return null;
    }

    /// <summary>
    /// A K3 segment is built when a mortgage ID is set, or when a secondary agency code is set and
    /// is not 00; otherwise the result is null.
    /// </summary>
    private Metro2K3Segment BuildMortgageSegment(LoanRecordSet context)
    {
        if (string.IsNullOrEmpty(context.Loan.M2MortgageID))
        {
            if (string.IsNullOrEmpty(context.Loan.M2SecondaryAgencyCode) || context.Loan.M2SecondaryAgencyCode == "00")
            {
                return null;
            }
        }
        return new Metro2K3Segment
        {
            AccountNumber = context.Loan.M2SecondaryAgencyAccount,
            AgencyIdentifier = context.Loan.M2SecondaryAgencyCode,
            MortgageIdentificationNumber = context.Loan.M2MortgageID
        };
    }
}
