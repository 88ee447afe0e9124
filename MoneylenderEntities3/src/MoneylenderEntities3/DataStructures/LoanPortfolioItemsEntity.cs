/*
 * Builds and caches one row of the loan list. UpdateFromLoan reads a loan and its open portfolio
 * connection, works out days past due, grace period, a lateness tier, the auto-pay flags, an error
 * summary and a display status, then fills per-column display strings and sort values and reports
 * whether anything shown changed. GetColumnValue resolves one column's raw value from the loan,
 * the servicing borrower, the servicing lender, a custom field or a few computed loan columns.
 * ToBytes and FromBytes write and read the same fields in one fixed order, so the two must change
 * together.
 */
using System;
using System.Collections;
using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.DataStructures;
using Evlatia.ValueConverters;
using System.Windows;
using MineDex;

namespace MoneylenderEntities3.DataStructures
{
    public class LoanPortfolioItemsEntity
    {
        /// <summary>
        /// Raw column values, aligned by column index with DisplayValues and Columns, used for
        /// sorting; slots for disabled columns stay null.
        /// </summary>
        public object[] SortValues { get; set; }
        /// <summary>
        /// Formatted text per column, indexed like SortValues; slots for disabled columns and for
        /// columns whose value came back null are left null.
        /// </summary>
        public string[] DisplayValues { get; set; }
        /// <summary>
        /// Today minus the next payment due date, in days; negative while the due date is still
        /// ahead, so a loan due in three days holds -3.
        /// </summary>
        public double DaysPastDue { get; set; }
        /// <summary>
        /// Grace period in days after resolution: the loan's own value, or the portfolio default
        /// when the loan stores int.MinValue.
        /// </summary>
        public int GracePeriod { get; set; }
        /// <summary>
        /// Lateness tier from 0 to 6, set by UpdateFromLoan and mapped one-to-one onto
        /// DisplayStatus for open loans.
        /// </summary>
        public int LatenessValue { get; set; }
        /// <summary>
        /// Shared by every instance; when false, every loan gets tier 0, so open loans all show as
        /// Current.
        /// </summary>
        public static bool SupportedByAutoPay = true;
        /// <summary>
        /// Whether the loan list colours the rows of due and late loans (the user's setting).
        /// </summary>
        public static bool HighlightDueAccounts = true;
        /// <summary>
        /// Starts true so a row that has not been updated yet shows auto-pay as off, matching the
        /// state a loan without auto-payment gets.
        /// </summary>
        public bool AutoPayDisabled { get; set; } = true;
        public bool AutoPaySyncNeeded { get; set; }
        public bool AutoPayScheduled { get; set; }
        /// <summary>
        /// Must stay equal to the no-errors text set in UpdateFromLoan, or an error-free loan would
        /// be counted as changed on its first update.
        /// </summary>
        public string ErrorMessage { get; set; } = "No messages for this loan.";
        public bool HasErrors { get; set; }
        public ListOfLoans.LoanDisplayStatus DisplayStatus { get; set; } = ListOfLoans.LoanDisplayStatus.Current;
        public Guid LoanID { get; set; }
        public LoanClosedStatuses Closed { get; set; }

        /// <summary>
        /// Returns false without touching any field when the portfolio, its connection or the loan
        /// is missing, or the connection is not Open; otherwise returns true when any tracked value
        /// or any enabled column's text differs from the previous call. A false result therefore
        /// means either nothing changed or the update could not run.
        /// </summary>
        public bool UpdateFromLoan(PortfolioAndSettings portfolio)
        {
            if (portfolio == null ||
                portfolio.ConnectedPortfolio == null ||
                portfolio.ConnectedPortfolio.ConnectionState != PortfolioConnectionStates.Open ||
                portfolio.Loan == null)
            {
                return false;
            }
            // LoanID is copied but not compared, so a new LoanID alone does not count as a change.
            LoanID = portfolio.Loan.LoanID;
            var changed = false;
            changed |= Closed != portfolio.Loan.Closed;
            Closed = portfolio.Loan.Closed;
            // Example: due on the 10th and today is the 15th gives 5; due on the 20th gives -5.
            var daysPastDue = DateTime.Today.Subtract(portfolio.Loan.NextPaymentDue).TotalDays;
            changed |= daysPastDue != DaysPastDue;
            DaysPastDue = daysPastDue;
            var previousGracePeriod = GracePeriod;
            // int.MinValue marks a loan without its own grace period, so the portfolio's default
            // applies.
            if (portfolio.Loan.GracePeriod == int.MinValue)
            {
                GracePeriod = portfolio.ConnectedPortfolio.PortfolioSettings.GracePeriod;
            }
            else
            {
                GracePeriod = portfolio.Loan.GracePeriod;
            }
            changed |= previousGracePeriod != GracePeriod;
            var previousLateness = LatenessValue;
            // Tiers are tried top to bottom. With a grace period of 10: 5 days gives 1 (Due), 12
            // gives 2 (Late), 45 gives 3, 100 gives 5, and 150 gives 6. With a grace period of 0,
            // a loan due today (0 days) already lands in tier 2.
            if (!SupportedByAutoPay)
            {
                //Loan lateness is suppressed.
                LatenessValue = 0;
            }
            else if (portfolio.Loan.Closed != LoanClosedStatuses.None || DaysPastDue < 0)
            {
                LatenessValue = 0;

            }
            else if (DaysPastDue < GracePeriod)
            {
                LatenessValue = 1;
            }
            else if (DaysPastDue < 30)
            {
                LatenessValue = 2;
            }
            else if (DaysPastDue < 60)
            {
                LatenessValue = 3;
            }
            else if (DaysPastDue < 90)
            {
                LatenessValue = 4;
            }
            else if (DaysPastDue < 120)
            {
                LatenessValue = 5;
            }
            else
            {
                LatenessValue = 6;
            }
            changed |= previousLateness != LatenessValue;
            var previousAutoPayDisabled = AutoPayDisabled;
            var previousAutoPaySyncNeeded = AutoPaySyncNeeded;
            var previousAutoPayScheduled = AutoPayScheduled;
            // Without auto-payment, all three flags reset. With it, the loan counts as scheduled
            // and needs a sync only when the loan says its auto-payment needs an update.
            if (!portfolio.Loan.AutoPaymentEnabled)
            {
                AutoPayDisabled = true;
                AutoPaySyncNeeded = false;
                AutoPayScheduled = false;
            }
            else
            {
                AutoPayDisabled = false;
                AutoPayScheduled = true;
                AutoPaySyncNeeded = portfolio.Loan.AutoPaymentNeedUpdate;
            }
            changed |= previousAutoPayDisabled != AutoPayDisabled ||
                previousAutoPaySyncNeeded != AutoPaySyncNeeded ||
                previousAutoPayScheduled != AutoPayScheduled;
            var previousErrorMessage = ErrorMessage;
            // Three errors give the first error's text followed by " and 2 more..."; one error
            // gives just its text.
            if (portfolio.Errors.Count < 1)
            {
                HasErrors = false;
                ErrorMessage = "No messages for this loan.";
            }
            else
            {
                HasErrors = true;
                var errorCount = portfolio.Errors.Count;
                var message = portfolio.Errors.First().ToString();

                if (errorCount > 1)
                {
                    message += " and " + (errorCount - 1).ToString() + " more...";
                }
                ErrorMessage = message;
            }
            changed |= previousErrorMessage != ErrorMessage;

            // Closed statuses are checked before lateness. Any closed status not listed here gets
            // tier 0 from the ladder above and so shows as Current.
            if (portfolio.Loan.Closed == LoanClosedStatuses.Satisfied)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Satisfied;
            }
            else if (portfolio.Loan.Closed == LoanClosedStatuses.Unsatisfied)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Shorted;
            }
            else if (portfolio.Loan.Closed == LoanClosedStatuses.DeniedApplication)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Denied;
            }
            else if (portfolio.Loan.Closed == LoanClosedStatuses.Application)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Application;
            }
            else if (LatenessValue < 1)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Current;
            }
            else if (LatenessValue == 1)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Due;
            }
            else if (LatenessValue == 2)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Late;
            }
            else if (LatenessValue == 3)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.L30;
            }
            else if (LatenessValue == 4)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.L60;
            }
            else if (LatenessValue == 5)
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.L90;
            }
            else
            {
                DisplayStatus = ListOfLoans.LoanDisplayStatus.Severe;
            }
            // Both arrays span every configured column so index i lines up with Columns and
            // ColumnEnabled.
            var displayValues = new string[portfolio.ConnectedPortfolio.PortfolioSettings.Columns.Length];
            var sortValues = new object[displayValues.Length];
            for (var i = 0; i < displayValues.Length; i++)
            {
                // Disabled columns are skipped entirely; their slots stay null and never count as
                // a change.
                if (!portfolio.ConnectedPortfolio.PortfolioSettings.ColumnEnabled[i]) { continue; }
                var column = portfolio.ConnectedPortfolio.PortfolioSettings.Columns[i];
                string displayValue = null;
                object value = null;
                value = GetColumnValue(portfolio, column);
                // A null value counts as a change only when the previous text for this column was
                // not null. Null values are never stored, so a column that stays null does not
                // trigger repeated changes.
                if (value == null)
                {
                    displayValue = "";
                    if (DisplayValues != null && DisplayValues[i] != null)
                    {
                        changed = true;
                    }
                }
                else
                {
                    // Currency and rate format strings from the portfolio settings apply only to
                    // numeric column types; other currency or rate columns fall through to the
                    // later branches.
                    if (column.IsCurrency && (
                        column.ColumnType == FieldTypes.Float ||
                        column.ColumnType == FieldTypes.Integer))
                    {
                        displayValue = String.Format(portfolio.ConnectedPortfolio.PortfolioSettings.CurrencyStringFormat, value);
                    }
                    else if (column.IsRate && (
                        column.ColumnType == FieldTypes.Float ||
                        column.ColumnType == FieldTypes.Integer))
                    {
                        displayValue = String.Format(portfolio.ConnectedPortfolio.PortfolioSettings.InterestStringFormat, value);
                    }
                    else if (column.ColumnType == FieldTypes.DateTime)
                    {
                        // DateTime.MinValue and DateTime.MaxValue are shown as placeholders
                        // instead of real dates; GetColumnValue returns MinValue for a loan with
                        // no recent payment.
                        var date = (DateTime)value;
                        if (date == DateTime.MinValue)
                        {
                            displayValue = "- - -";
                        }
                        else if (date == DateTime.MaxValue)
                        {
                            displayValue = "+ + +";
                        }
                        else
                        {
                            displayValue = date.ToString("d");
                        }
                    }
                    else if (column.ColumnName.Contains("GracePeriod"))
                    {
                        // Same sentinel as above: the portfolio default replaces int.MinValue in
                        // both the text and the stored sort value.
                        if ((int)value == int.MinValue)
                        {
                            value = portfolio.ConnectedPortfolio.PortfolioSettings.GracePeriod;
                        }
                        displayValue = value.ToString();
                    }
                    else if (column.Property != null && column.Property.PropertyType.IsEnum)
                    {
                        var converter = new EnumDescriptionTypeConverter(column.Property.PropertyType);
                        displayValue = converter.ConvertToString(value);
                    }
                    else
                    {
                        displayValue = value.ToString();
                    }
                    displayValues[i] = displayValue;
                    sortValues[i] = value;
                    // Once a change is known, the remaining columns skip the comparison, but they
                    // are still formatted and stored.
                    if (!changed)
                    {
                        if (DisplayValues == null || DisplayValues[i] != displayValue)
                        {
                            changed = true;
                        }
                    }
                }
            }
            // Both arrays are replaced as a whole, so values from disabled columns or columns that
            // are now null do not carry over.
            DisplayValues = displayValues;
            SortValues = sortValues;
            return changed;
        }


        /// <summary>
        /// The prefix of the column name picks the source record: Loan, Borrower (the servicing
        /// borrower, with its formatted name refreshed first) or Lender (the servicing lender). Any
        /// exception in the lookup is swallowed and yields null.
        /// </summary>
        public static object GetColumnValue(PortfolioAndSettings portfolio, CSVColumnItem column)
        {
            try
            {
                object record = null;
                Type recordType = null;
                Guid recordId = Guid.Empty;
                RecordID recordKind = RecordID.Loan;
                if (column.ColumnName.StartsWith("Loan"))
                {
                    //Loan only.
                    recordType = typeof(Loan);
                    record = portfolio.Loan;
                    recordId = portfolio.Loan.LoanID;
                    recordKind = RecordID.Loan;
                }
                else if (column.ColumnName.StartsWith("Borrower"))
                {
                    //Servicing Borrower only.
                    recordType = typeof(Borrower);
                    record = portfolio.ServicingBorrower;
                    ((Borrower)record)?.FormatFormattedName(portfolio.ConnectedPortfolio.PortfolioSettings);
                    recordId = portfolio.ServicingBorrower == null ? Guid.Empty : portfolio.ServicingBorrower.BorrowerID;
                    recordKind = RecordID.Borrower;
                }
                else if (column.ColumnName.StartsWith("Lender"))
                {
                    //Servicing Lender Row
                    recordType = typeof(Lender);
                    record = portfolio.ServicingLender;
                    recordId = portfolio.ServicingLender == null ? Guid.Empty : portfolio.ServicingLender.LenderID;
                    recordKind = RecordID.Lender;
                }

                // Custom fields are found by record id and kind. A name with none of the three
                // prefixes looks up Guid.Empty with the Loan kind.
                if (column.IsCustom)
                {
                    return portfolio.FindCustomField(recordId, recordKind, column.CustomFieldName)?.Text;
                }

                // Non-custom columns need both a known prefix and an existing record; a missing
                // borrower or lender gives null here.
                if (recordType == null || record == null)
                {
                    return null;
                }
                // Columns bound to a property read it by reflection from the chosen record; the
                // named cases below handle columns without a property.
                if (column.Property != null)
                {
                    if (record == null)
                    {
                        return null;
                    }
                    return column.Property.GetValue(record);
                }
                else if (column.ColumnName == "LoanLastPaymentDate")
                {
                    // Returns the last entry of DueDates, or the default of its element type when
                    // the list is empty.
                    return portfolio.DueDates.LastOrDefault();
                }
                else if (column.ColumnName == "LoanRegularPayment")
                {
                    // Takes the last payment setting that started on or before the amount due
                    // date. Fixed amounts return a number and the two interest modes return a text
                    // label; any other mode leaves the switch and reaches the final null.
                    var paymentSetting = portfolio.RegularPayments
                        .LastOrDefault((setting) => setting.FirstInstance <= portfolio.Loan.AmountDueDate);
                    if (paymentSetting == null) { return null; }
                    switch (paymentSetting.PaymentMode)
                    {
                        case PaymentMode.FixedAmount:
                            return paymentSetting.PaymentAmount;
                        case PaymentMode.ForcedInterest:
                            return "Forced Interest";
                        case PaymentMode.InterestIsAmountDue:
                            return "Accrued Interest";
                    }
                }
                else if (column.ColumnName == "LoanRecentPaymentAmount")
                {
                    // Payments marked Returned are ignored; with no other payment the amount is 0.
                    var recentPayment = portfolio.Payments.LastOrDefault(payment => !payment.Returned);
                    return recentPayment == null ? 0 : recentPayment.Amount;
                }
                else if (column.ColumnName == "LoanRecentPaymentDate")
                {
                    var recentPayment = portfolio.Payments.LastOrDefault(payment => !payment.Returned);
                    // DateTime.MinValue here is shown as "- - -" by UpdateFromLoan.
                    return recentPayment == null ? DateTime.MinValue : recentPayment.PaymentDate;
                }
                else if (column.ColumnName == "LoanInitialRate")
                {
                    // The first rate entry is evaluated at whichever comes later, its own start or
                    // the loan's origination. So a rate starting before origination is read at the
                    // origination date.
                    var initialRate = portfolio.Rates.FirstOrDefault();
                    if (initialRate == null)
                    {
                        return 0.0;
                    }
                    return initialRate.GetRate(initialRate.FirstInstance > portfolio.Loan.OriginationDate ? initialRate.FirstInstance : portfolio.Loan.OriginationDate, portfolio.ConnectedPortfolio);
                }
                else if (column.ColumnName == "LoanCurrentRate")
                {
                    // Uses the latest rate that started on or before the amount due date,
                    // evaluated at that date; 0.0 when no rate qualifies.
                    var currentRate = portfolio.Rates.LastOrDefault(rate => rate.FirstInstance <= portfolio.Loan.AmountDueDate);
                    if (currentRate == null)
                    {
                        return 0.0;
                    }
                    return currentRate.GetRate(portfolio.Loan.AmountDueDate, portfolio.ConnectedPortfolio);
                }
                else if (column.ColumnName == "LoanPaymentFrequency")
                {
                    // Falls back to the first setting when none has started by the amount due
                    // date. The result is null only when there are no settings at all.
                    var paymentSetting = portfolio.RegularPayments
                        .LastOrDefault(setting => setting.FirstInstance <= portfolio.Loan.AmountDueDate);
                    if (paymentSetting == null)
                    {
                        paymentSetting = portfolio.RegularPayments.FirstOrDefault();
                    }

                    return paymentSetting?.ScheduleType;
                }
            }
            catch
            {

            }
            // Reached for unknown column names, swallowed exceptions and unhandled payment modes.
            return null;
        }

        /// <summary>
        /// Looks the column up by index in the connected portfolio's settings, then delegates to
        /// the static overload.
        /// </summary>
        public object GetColumnValue(int columnIndex, PortfolioAndSettings portfolio) => GetColumnValue(portfolio, portfolio.ConnectedPortfolio.PortfolioSettings.Columns[columnIndex]);

        /// <summary>
        /// Make sure SortValues and DisplayValues are set before calling.
        /// </summary>
        public byte[] ToBytes(BitArray enabledColumns, ConfigurationClass settings)
        {
            //Currently the size of a loan observable is 38 + length of error message (encoded string) size +
            //number of enabled loan columns (bit array size) * 2 + the collection size of actual sizes for those columns (encoded string size)
            var wrapper = new ByteArrayWrapperList();
            // The write order here must match the read order in FromBytes field by field. The
            // fixed-size fields total 38 bytes, plus the encoded error message.
            wrapper.AddData(DaysPastDue);
            wrapper.AddData(GracePeriod);
            wrapper.AddData(LatenessValue);
            wrapper.AddData(AutoPayDisabled);
            wrapper.AddData(AutoPaySyncNeeded);
            wrapper.AddData(AutoPayScheduled);
            wrapper.AddEncodedString(ErrorMessage);
            wrapper.AddData(HasErrors);
            wrapper.AddData((byte)DisplayStatus);
            wrapper.AddData(LoanID.ToByteArray());
            wrapper.AddData((byte)Closed);
            // Each enabled column writes its display text, then its sort value in the column's own
            // type. DisplayValues and SortValues are indexed by column position, so both must be
            // at least as long as enabledColumns.
            for (int i = 0; i < enabledColumns.Count; i++)
            {
                if (!enabledColumns[i]) { continue; }
                wrapper.AddData(FieldValueSerializer.Serialize(DisplayValues[i], FieldTypes.Blob));
                wrapper.AddData(FieldValueSerializer.Serialize(SortValues[i], settings.Columns[i].ColumnType));
            }
            return wrapper.ToByteArray();
        }

        /// <summary>
        /// Make sure SortValues and DisplayValues will have correct number of entries before calling.
        /// </summary>
        public bool FromBytes(BitArray enabledColumns, byte[] data, ConfigurationClass settings)
        {
            // 38 is the size of the fixed fields (8+4+4+1+1+1+1+1+16+1); shorter data is rejected
            // before any field is assigned.
            if (data == null || data.Length < 38) { return false; }
            int offset = 0;

            DaysPastDue = BitConverter.ToDouble(data, offset); offset += 8;
            GracePeriod = BitConverter.ToInt32(data, offset); offset += 4;
            LatenessValue = BitConverter.ToInt32(data, offset); offset += 4;
            AutoPayDisabled = BitConverter.ToBoolean(data, offset); offset += 1;
            AutoPaySyncNeeded = BitConverter.ToBoolean(data, offset); offset += 1;
            AutoPayScheduled = BitConverter.ToBoolean(data, offset); offset += 1;
            // ReadEncodedString advances offset past the string itself, so the reads that follow
            // stay aligned.
            ErrorMessage = ByteArrayWrapperList.ReadEncodedString(data, ref offset);
            HasErrors = BitConverter.ToBoolean(data, offset); offset += 1;
            DisplayStatus = (ListOfLoans.LoanDisplayStatus)data[offset]; offset += 1;
            // The Guid takes the next 16 bytes, written by ToByteArray in ToBytes.
            LoanID = new Guid(data.Skip(offset).Take(16).ToArray()); offset += 16;
            Closed = (LoanClosedStatuses)data[offset]; offset += 1;
            // The new arrays are sized by the column mask, not by the settings, and slots for
            // disabled columns stay null. The mask and the settings must match the ones used when
            // the data was written.
            var displayValues = new string[enabledColumns.Count];
            var sortValues = new object[enabledColumns.Count];
            for (int i = 0; i < enabledColumns.Count; i++)
            {
                if (!enabledColumns[i]) { continue; }
                string displayValue = (string)FieldValueSerializer.Deserialize(data, FieldTypes.Blob, ref offset);
                object sortValue = FieldValueSerializer.Deserialize(data, settings.Columns[i].ColumnType, ref offset);
                displayValues[i] = displayValue;
                sortValues[i] = sortValue;
            }
            DisplayValues = displayValues;
            SortValues = sortValues;
            // True once every field has been read; the arrays are replaced only after the whole
            // loop completes.
            return true;
        }
    }
}
