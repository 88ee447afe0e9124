/*
 * Holds the application's saved settings (display formats, network and API options, and default
 * values for each loan type) and converts them to and from a flat binary byte array. Serialize and
 * Deserialize walk the properties in one fixed order with matching value widths, so a field added
 * to one must be added at the same position in the other. The class also builds a column catalogue
 * from the public properties of Loan, Borrower and Lender plus any custom fields, with a bit array
 * that marks flagged columns. Deserialize rebuilds that catalogue after loading, because the
 * custom columns come from the loaded CustomFields. Formatting helpers turn the precision, symbol
 * and alignment settings into .NET format strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia.Scheduling;
using MineDex;

public partial class Preferences
    {
        /// <summary>
        /// Property initializers run before this body, so CustomFields is still empty here and the
        /// first catalogue holds only property-based and fixed loan columns; this also keeps
        /// Columns and ColumnFlags non-null from construction on.
        /// </summary>
        public Preferences()
        {
            ResetColumnFlags();
        }

        /// <summary>
        /// Deserialize replaces this with the stored version string, but Serialize writes
        /// Common.ApplicationVersion rather than this property, so saved bytes always carry the
        /// version of the build that wrote them.
        /// </summary>
        public System.Version ApplicationVersion { get; set; } = Common.ApplicationVersion;
        /// <summary>
        /// Both dates are saved as DateTime.Ticks and rebuilt from ticks; an unset value is
        /// DateTime.MinValue, whose 0 ticks round-trip unchanged.
        /// </summary>
        public DateTime LastBackup { get; set; }
        public DateTime LastCalculation { get; set; }
        public string CurrencySymbol { get; set; } = "$";
        /// <summary>
        /// Decimal places used by every currency format in this class and by TransactNumber when
        /// TransactWithInterestPrecision is false; kept as a byte and saved as one byte.
        /// </summary>
        public byte CurrencyPrecision { get; set; } = 2;
        public CurrencyAlignment CurrencyAlignment { get; set; }
        /// <summary>
        /// Decimal places for interest formats; TransactNumber uses it instead of CurrencyPrecision
        /// when TransactWithInterestPrecision is true.
        /// </summary>
        public byte InterestPrecision { get; set; } = 3;
        public bool TransactWithInterestPrecision { get; set; }
        public int DaysUntilCalculationHorizon { get; set; } = 370;
        public int FutureDaysforAmountDue { get; set; } = 15;
        public int GracePeriod { get; set; } = 10;
        public bool PreferCompany { get; set; }
        /// <summary>
        /// Keyed by record table; AddCustomColumns reads it to add one string column per field, so
        /// changes here only reach Columns after ResetColumnFlags runs again.
        /// </summary>
        public Dictionary<RecordID, List<CustomField>> CustomFields { get; set; } = new Dictionary<RecordID, List<CustomField>>();
        public LoanWizards DefaultWizard { get; set; }
        public bool EnableAutoPay { get; set; }
        /// <summary>
        /// Starts as an empty array so Serialize can write a length of 0 followed by no bytes;
        /// Deserialize replaces it only when the stored length is above zero.
        /// </summary>
        public byte[] AutoPayToken { get; set; } = new byte[0];
        public DateTime AutoPayLastSync { get; set; } = DateTime.MinValue;
        public bool UseLongDates { get; set; }
        public bool CCSender { get; set; }
        public bool ShowPromissoryNote { get; set; }
        public int LeadDaysForMaturityWarning { get; set; } = 65;
        public bool DefaultInterestOnDayOfClosing { get; set; }
        public bool LenientLateFees { get; set; } = true;
        public bool UnpaidFeesAlwaysCauseLateFees { get; set; }
        public bool NoLateFeeIfRegPaymentReceived { get; set; }
        public int NoLateFeeIfPaymentPercent { get; set; } = 100;

        public int NetworkPort { get; set; } = 18015;
        public bool AutoOpenNetwork { get; set; }
        public bool NetworkLogging { get; set; }

        /// <summary>
        /// No bit is set, so by default anonymous users hold no permission flag.
        /// </summary>
        public UserPermissions AnonymousPermission { get; set; } = UserPermissions.None;


        public bool EnableApiAccess { get; set; }
        public string SslCertificateName { get; set; } = "";
        public string SslCertificateStore { get; set; } = "";
        public byte SslStoreOwner { get; set; } = 2;
        public int ApiPort { get; set; } = 18014;

        public PaymentDefaultAmount PaymentDefaultAmount { get; set; } = PaymentDefaultAmount.AmountDue;
        public PaymentDefaultDate PaymentDefaultDate { get; set; }
        public PaymentTypes PaymentDefaultType { get; set; }

        public bool DefaultsExplicitlySet { get; set; }
        public double DefaultInterestRate { get; set; }
        public MoneylenderEntities3.Records.LoanInterestTypes DefaultInterestType { get; set; }
        public ScheduleTypes DefaultPaymentSchedule { get; set; } = ScheduleTypes.Monthly;
        public DailyInterestModifier InterestModifier { get; set; } = DailyInterestModifier.Days365;




        //AMORTIZED DEFAULTS
        public double AmortizedPrincipalAmount { get; set; }
        public double AmortizedPointsPaid { get; set; }
        public double AmortizedInterestRate { get; set; }
        public bool AmortizedCompoundInterest { get; set; }
        public bool AmortizedDailyInterest { get; set; } = true;
        public bool AmortizedInterestSeparate { get; set; }
        public ScheduleTypes AmortizedPaymentSchedule { get; set; } = ScheduleTypes.Monthly;
        public int AmortizedPaymentCount { get; set; } = 60;
        public double AmortizedRegularPayment { get; set; }
        public bool AmortizedUsePortfolioGrace { get; set; } = true;
        public int AmortizedDefaultGrace { get; set; } = 15;
        public bool AmortizedChargeLateFee { get; set; } = true;
        public LateFeeTypes AmortizedLateFeeType { get; set; }
        public double AmortizedLateFeeAmount { get; set; } = 25d;

        //LINE OF CREDIT DEFAULTS
        public double LineDefaultLimit { get; set; }
        public double LineInterestRate { get; set; }
        public bool LineUseDailyInterest { get; set; }
        public double LineMinimumCharge { get; set; }
        public bool LineNoInterestIfPaid { get; set; }
        public ScheduleTypes LineDefaultRevolvingCycle { get; set; } = ScheduleTypes.Monthly;
        public bool LinePaymentFromInterest { get; set; } = true;
        public double LineFixedPayment { get; set; }
        public double LineAdditionalPayment { get; set; }
        public double LineFirstDraw { get; set; }
        public bool LineUsePortfolioGrace { get; set; } = true;
        public int LineDefaultGrace { get; set; } = 15;
        public bool LineChargeLateFee { get; set; } = true;
        public LateFeeTypes LineLateFeeType { get; set; }
        public double LineLateFeeAmount { get; set; } = 25d;


        //FAMILY/FRIEND DEFAULTS
        public double InformalAmount { get; set; }
        public double InformalRate { get; set; }
        public bool InformalDailyInterest { get; set; } = true;
        public ScheduleTypes InformalSchedule { get; set; } = ScheduleTypes.Monthly;

        //CASH ADVANCE DEFAULTS
        public double CashAmount { get; set; }
        public double CashRate { get; set; }
        public LoanInterestTypes CashRateType { get; set; }
        public ScheduleTypes CashSchedule { get; set; } = ScheduleTypes.Monthly;
        public bool CashUsePortfolioGrace { get; set; } = true;
        public int CashDefaultGrace { get; set; } = 15;
        public bool CashChargeLateFee { get; set; } = true;
        public LateFeeTypes CashLateFeeType { get; set; }
        public double CashLateFeeAmount { get; set; } = 25d;
        public int CashPaymentCount { get; set; }

        public LoanType CashLoanType { get; set; } = LoanType.Amortized;


        //ADD-ON DEFAULTS
        public Dictionary<string, double> FeeSchedule { get; set; } = new Dictionary<string, double>();

        /// <summary>
        /// Saved as a 64-bit value next to AccountNumberFormat, both in Serialize's fixed order.
        /// </summary>
        public long NextAccountNumber { get; set; } = 101L;
        public string AccountNumberFormat { get; set; } = "000000";



        /// <summary>
        /// Builds a composite format for String.Format: with precision 2, symbol "$" and no
        /// SymbolRight flag the result is "${0:#,##0.00}", so 1234.5 formats as "$1,234.50".
        /// </summary>
        public string CurrencyStringFormat
        {
            get
            {
                // The doubled braces escape to literal braces, and one '0' is added per decimal
                // place, giving "{0:#,##0.00}" for precision 2.
                var format = $"{{0:#,##0.{new String('0', this.CurrencyPrecision)}}}";
                // CurrencyAlignment is tested as a flag set; with SymbolRight the symbol is
                // appended after the placeholder, giving "{0:#,##0.00}$" in the example above.
                if (this.CurrencyAlignment.HasFlag(CurrencyAlignment.SymbolRight)) format += this.CurrencySymbol;
                else format = this.CurrencySymbol + format;
                return format;
            }
        }

        /// <summary>
        /// The percent sign sits outside the placeholder, so it is a literal and the value is not
        /// multiplied by 100: precision 3 gives "{0:0.000}%", and 5.25 formats as "5.250%".
        /// </summary>
        public string InterestStringFormat { get => $"{{0:0.{new String('0', this.InterestPrecision)}}}%"; }

        public bool EnableMetro2 { get; set; }

        public bool SaveTemplateCopy { get; set; }
        public AutoContinuation DefaultContinuation { get; set; } = AutoContinuation.NoContinuation;
        public string ExpenseCategories { get; set; } = "";

        public string EmailOverrideName { get; set; } = "";

        public long DisplayLoanCount { get; set; }

        /// <summary>
        /// Columns[i] and ColumnFlags[i] describe the same column; ResetColumnFlags replaces both
        /// together so their lengths match.
        /// </summary>
        public ColumnDefinition[] Columns;
        public BitArray ColumnFlags;

        /// <summary>
        /// Reads settings in exactly the order and widths that Serialize writes them. If the array
        /// ends early or a value cannot be parsed, the read throws, the empty catch stops reading,
        /// and every later property keeps the value it held before the call, such as its
        /// initializer default on a new instance.
        /// </summary>
        public void Deserialize(byte[] databytes)
        {
            using (var stream = new MemoryStream(databytes))
            using (var reader = new BinaryReader(stream))
            {
                try
                {
                    // The version is a length-prefixed string that must parse as a Version; a
                    // failure here ends the read before any other setting is loaded.
                    this.ApplicationVersion = new Version(reader.ReadString());
                    this.LastCalculation = new DateTime(reader.ReadInt64());
                    this.LastBackup = new DateTime(reader.ReadInt64());
                    this.NetworkPort = reader.ReadInt32();
                    this.AutoOpenNetwork = reader.ReadBoolean();
                    this.AnonymousPermission = (UserPermissions)reader.ReadInt32();
                    this.CurrencySymbol = reader.ReadString();
                    this.CurrencyPrecision = reader.ReadByte();
                    this.InterestPrecision = reader.ReadByte();
                    // Read and discarded to stay aligned with the constant false that Serialize
                    // writes at this position.
                    var obsoleteinteger = reader.ReadBoolean();
                    this.DefaultInterestRate = reader.ReadDouble();
                    this.DefaultInterestType = (LoanInterestTypes)reader.ReadByte();
                    this.DefaultsExplicitlySet = reader.ReadBoolean();
                    this.DaysUntilCalculationHorizon = reader.ReadInt32();
                    this.CurrencyAlignment = (CurrencyAlignment)reader.ReadByte();
                    this.InterestModifier = (DailyInterestModifier)reader.ReadByte();
                    this.NextAccountNumber = reader.ReadInt64();
                    this.AccountNumberFormat = reader.ReadString();
                    this.FutureDaysforAmountDue = reader.ReadInt32();
                    this.GracePeriod = reader.ReadInt32();
                    this.PreferCompany = reader.ReadBoolean();
                    this.LineDefaultLimit = reader.ReadDouble();
                    this.LineInterestRate = reader.ReadDouble();
                    this.LineUseDailyInterest = reader.ReadBoolean();
                    this.LineMinimumCharge = reader.ReadDouble();
                    this.LineNoInterestIfPaid = reader.ReadBoolean();
                    this.LineDefaultRevolvingCycle = (ScheduleTypes)reader.ReadByte();
                    this.LinePaymentFromInterest = reader.ReadBoolean();
                    this.LineFixedPayment = reader.ReadDouble();
                    this.LineAdditionalPayment = reader.ReadDouble();
                    this.LineFirstDraw = reader.ReadDouble();
                    this.LineUsePortfolioGrace = reader.ReadBoolean();
                    this.LineDefaultGrace = reader.ReadInt32();
                    this.LineChargeLateFee = reader.ReadBoolean();
                    this.LineLateFeeType = (LateFeeTypes)reader.ReadByte();
                    this.LineLateFeeAmount = reader.ReadDouble();

                    // The fee table is an Int32 count followed by that many string/double pairs.
                    int countfees = reader.ReadInt32();
                    // A new dictionary is created, so the loaded fees replace any existing entries
                    // rather than merging with them.
                    this.FeeSchedule = new Dictionary<string, double>();
                    for (int i = 0; i < countfees; i++)
                    {
                        this.FeeSchedule.Add(reader.ReadString(), reader.ReadDouble());
                    }

                    this.NetworkLogging = reader.ReadBoolean();
                    this.PaymentDefaultAmount = (PaymentDefaultAmount)reader.ReadByte();
                    this.PaymentDefaultDate = (PaymentDefaultDate)reader.ReadByte();

                    // Layout is an Int32 table count, then for each table a 16-bit table id, a
                    // 16-bit field count, and that many name/height pairs.
                    var customfieldtableindex = reader.ReadInt32();
                    for (int tableindex = 0; tableindex < customfieldtableindex; tableindex++)
                    {
                        RecordID customfieldtable = (RecordID)reader.ReadInt16();
                        List<CustomField> fields = new List<CustomField>();
                        var fieldcount = reader.ReadInt16();
                        for (int fieldindex = 0; fieldindex < fieldcount; fieldindex++)
                        {
                            fields.Add(new CustomField
                            {
                                FieldName = reader.ReadString(),
                                DisplayHeight = reader.ReadInt32()
                            });
                        }
                        // Entries are added to the current dictionary, which is not cleared first;
                        // Dictionary.Add throws on a table id that is already present, and the
                        // catch then ends the read.
                        this.CustomFields.Add(customfieldtable, fields);
                    }

                    this.LenientLateFees = reader.ReadBoolean();
                    this.InformalAmount = reader.ReadDouble();
                    this.InformalDailyInterest = reader.ReadBoolean();
                    this.InformalRate = reader.ReadDouble();
                    this.InformalSchedule = (ScheduleTypes)reader.ReadByte();

                    this.EnableMetro2 = reader.ReadBoolean();
                    this.SaveTemplateCopy = reader.ReadBoolean();
                    this.LeadDaysForMaturityWarning = reader.ReadInt32();

                    this.AmortizedPrincipalAmount = reader.ReadDouble();
                    this.AmortizedPointsPaid = reader.ReadDouble();
                    this.AmortizedInterestRate = reader.ReadDouble();
                    this.AmortizedCompoundInterest = reader.ReadBoolean();
                    this.AmortizedDailyInterest = reader.ReadBoolean();
                    this.AmortizedInterestSeparate = reader.ReadBoolean();
                    this.AmortizedPaymentSchedule = (ScheduleTypes)reader.ReadByte();
                    this.AmortizedPaymentCount = reader.ReadInt32();
                    this.AmortizedRegularPayment = reader.ReadDouble();
                    this.AmortizedUsePortfolioGrace = reader.ReadBoolean();
                    this.AmortizedDefaultGrace = reader.ReadInt32();
                    this.AmortizedChargeLateFee = reader.ReadBoolean();
                    this.AmortizedLateFeeType = (LateFeeTypes)reader.ReadByte();
                    this.AmortizedLateFeeAmount = reader.ReadDouble();
                    this.DefaultWizard = (LoanWizards)reader.ReadByte();

                    this.CashAmount = reader.ReadDouble();
                    this.CashRate = reader.ReadDouble();
                    this.CashRateType = (LoanInterestTypes)reader.ReadByte();
                    this.CashSchedule = (ScheduleTypes)reader.ReadByte();
                    this.CashUsePortfolioGrace = reader.ReadBoolean();
                    this.CashDefaultGrace = reader.ReadInt32();
                    this.CashChargeLateFee = reader.ReadBoolean();
                    this.CashLateFeeType = (LateFeeTypes)reader.ReadByte();
                    this.CashLateFeeAmount = reader.ReadDouble();
                    this.CashPaymentCount = reader.ReadInt32();

                    this.CCSender = reader.ReadBoolean();

                    this.EnableAutoPay = reader.ReadBoolean();
                    // The token is length-prefixed by an Int32; a length of 0 reads no bytes and
                    // leaves the current token as it was.
                    var tokenlength = reader.ReadInt32();
                    if (tokenlength > 0) this.AutoPayToken = reader.ReadBytes(tokenlength);

                    this.PaymentDefaultType = (PaymentTypes)reader.ReadByte();
                    this.UnpaidFeesAlwaysCauseLateFees = reader.ReadBoolean();
                    this.AutoPayLastSync = new DateTime(reader.ReadInt64());
                    this.NoLateFeeIfRegPaymentReceived = reader.ReadBoolean();
                    this.DefaultContinuation = (AutoContinuation)reader.ReadByte();
                    this.CashLoanType = (LoanType)reader.ReadByte();
                    this.TransactWithInterestPrecision = reader.ReadBoolean();
                    this.NoLateFeeIfPaymentPercent = reader.ReadInt32();
                    this.ExpenseCategories = reader.ReadString();
                    this.UseLongDates = reader.ReadBoolean();
                    this.DefaultInterestOnDayOfClosing = reader.ReadBoolean();
                    this.EnableApiAccess = reader.ReadBoolean();
                    this.SslCertificateName = reader.ReadString();
                    this.SslCertificateStore = reader.ReadString();
                    this.SslStoreOwner = reader.ReadByte();
                    this.ApiPort = reader.ReadInt32();
                    this.EmailOverrideName = reader.ReadString();
                    this.DisplayLoanCount = reader.ReadInt64();
                }
                catch { }
                // Runs whether or not every field was read, so the column catalogue always
                // reflects whatever CustomFields now holds and all column flags start cleared.
                ResetColumnFlags();
            }

        }

        /// <summary>
        /// Writes every setting with BinaryWriter in the fixed order Deserialize expects: strings
        /// length-prefixed, dates as ticks, enums narrowed to a byte, except AnonymousPermission,
        /// which is written as an Int32.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] buffer;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // Writes the running build's version, not the ApplicationVersion property, so a
                // loaded version is overwritten on the next save.
                writer.Write(Common.ApplicationVersion.ToString());
                writer.Write(this.LastCalculation.Ticks);
                writer.Write(this.LastBackup.Ticks);
                writer.Write(this.NetworkPort);
                writer.Write(this.AutoOpenNetwork);
                writer.Write((int)this.AnonymousPermission);
                writer.Write(this.CurrencySymbol);
                writer.Write(this.CurrencyPrecision);
                writer.Write(this.InterestPrecision);
                // Constant filler that keeps the byte layout aligned with the boolean Deserialize
                // reads and discards.
                writer.Write(false);
                writer.Write(this.DefaultInterestRate);
                writer.Write((byte)DefaultInterestType);
                writer.Write(this.DefaultsExplicitlySet);
                writer.Write(this.DaysUntilCalculationHorizon);
                writer.Write((byte)this.CurrencyAlignment);
                writer.Write((byte)this.InterestModifier);
                writer.Write(this.NextAccountNumber);
                writer.Write(this.AccountNumberFormat);
                writer.Write(this.FutureDaysforAmountDue);
                writer.Write(this.GracePeriod);
                writer.Write(this.PreferCompany);
                writer.Write(this.LineDefaultLimit);
                writer.Write(this.LineInterestRate);
                writer.Write(this.LineUseDailyInterest);
                writer.Write(this.LineMinimumCharge);
                writer.Write(this.LineNoInterestIfPaid);
                writer.Write((byte)this.LineDefaultRevolvingCycle);
                writer.Write(this.LinePaymentFromInterest);
                writer.Write(this.LineFixedPayment);
                writer.Write(this.LineAdditionalPayment);
                writer.Write(this.LineFirstDraw);
                writer.Write(this.LineUsePortfolioGrace);
                writer.Write(this.LineDefaultGrace);
                writer.Write(this.LineChargeLateFee);
                writer.Write((byte)this.LineLateFeeType);
                writer.Write(this.LineLateFeeAmount);
                // Count first, then each key followed by its amount; keys are fetched by position
                // from the Keys collection, so pairs stay matched.
                writer.Write(this.FeeSchedule.Count);
                for (int i = 0; i < this.FeeSchedule.Count; i++)
                {
                    var key = this.FeeSchedule.Keys.ElementAt(i);
                    writer.Write(key);
                    writer.Write(this.FeeSchedule[key]);
                }

                writer.Write(this.NetworkLogging);
                writer.Write((byte)this.PaymentDefaultAmount);
                writer.Write((byte)this.PaymentDefaultDate);

                // Table ids and per-table field counts are cast to 16-bit values, matching the
                // ReadInt16 calls in Deserialize, while the table count stays 32-bit.
                writer.Write(this.CustomFields.Count);
                foreach (var custom in this.CustomFields.Keys)
                {
                    writer.Write((short)custom);
                    writer.Write((short)this.CustomFields[custom].Count);
                    foreach (var columninfo in this.CustomFields[custom])
                    {
                        writer.Write(columninfo.FieldName);
                        writer.Write(columninfo.DisplayHeight);
                    }
                }

                writer.Write(this.LenientLateFees);
                writer.Write(this.InformalAmount);

                writer.Write(this.InformalDailyInterest);
                writer.Write(this.InformalRate);
                writer.Write((byte)this.InformalSchedule);

                writer.Write(this.EnableMetro2);
                writer.Write(this.SaveTemplateCopy);
                writer.Write(this.LeadDaysForMaturityWarning);

                writer.Write(this.AmortizedPrincipalAmount);
                writer.Write(this.AmortizedPointsPaid);
                writer.Write(this.AmortizedInterestRate);
                writer.Write(this.AmortizedCompoundInterest);
                writer.Write(this.AmortizedDailyInterest);
                writer.Write(this.AmortizedInterestSeparate);
                writer.Write((byte)this.AmortizedPaymentSchedule);
                writer.Write(this.AmortizedPaymentCount);
                writer.Write(this.AmortizedRegularPayment);
                writer.Write(this.AmortizedUsePortfolioGrace);
                writer.Write(this.AmortizedDefaultGrace);
                writer.Write(this.AmortizedChargeLateFee);
                writer.Write((byte)this.AmortizedLateFeeType);
                writer.Write(this.AmortizedLateFeeAmount);
                writer.Write((byte)this.DefaultWizard);
                writer.Write(this.CashAmount);
                writer.Write(this.CashRate);
                writer.Write((byte)this.CashRateType);
                writer.Write((byte)this.CashSchedule);
                writer.Write(this.CashUsePortfolioGrace);
                writer.Write(this.CashDefaultGrace);
                writer.Write(this.CashChargeLateFee);
                writer.Write((byte)this.CashLateFeeType);
                writer.Write(this.CashLateFeeAmount);
                writer.Write(this.CashPaymentCount);
                writer.Write(this.CCSender);

                writer.Write(this.EnableAutoPay);
                // The length goes first because Write(byte[]) emits only the raw bytes; an empty
                // token writes 0 and nothing more.
                writer.Write(this.AutoPayToken.Length);
                writer.Write(this.AutoPayToken);

                writer.Write((byte)PaymentDefaultType);
                writer.Write(UnpaidFeesAlwaysCauseLateFees);
                writer.Write(AutoPayLastSync.Ticks);
                writer.Write(NoLateFeeIfRegPaymentReceived);
                writer.Write((byte)DefaultContinuation);
                writer.Write((byte)CashLoanType);
                writer.Write(TransactWithInterestPrecision);
                writer.Write(NoLateFeeIfPaymentPercent);
                writer.Write(ExpenseCategories);
                writer.Write(UseLongDates);

                writer.Write(DefaultInterestOnDayOfClosing);
                writer.Write(EnableApiAccess);
                writer.Write(SslCertificateName);
                writer.Write(SslCertificateStore);
                writer.Write(SslStoreOwner);
                writer.Write(ApiPort);
                writer.Write(EmailOverrideName);
                writer.Write(DisplayLoanCount);


                // The array is copied out of the memory stream before the using blocks close it,
                // and holds every byte written above.
                buffer = stream.ToArray();
            }
            return buffer;

        }

        /// <summary>
        /// Rebuilds the column catalogue in a fixed sequence and clears every flag, because a new
        /// BitArray starts with all bits false. Positions matter: FlagColumn(int) and
        /// GetColumnIndex work with indices into this array, so inserting a column earlier shifts
        /// every index after it.
        /// </summary>
        public void ResetColumnFlags()
        {
            //Do not re-arrange columns in this list
            List<ColumnDefinition> columns = new List<ColumnDefinition>();

            // Order is Loan properties, seven fixed loan columns, Loan custom fields, then
            // Borrower properties and custom fields, then Lender properties and custom fields.
            AddPropertyColumns(columns, "Loan", typeof(Loan));

            // These seven columns have no Property set, unlike the reflected ones, and carry only
            // a name, a field type and the currency or rate marking.
            columns.Add(new ColumnDefinition { ColumnName = "LoanLastPaymentDate", ColumnType = FieldTypes.DateTime });
            columns.Add(new ColumnDefinition { ColumnName = "LoanRegularPayment", ColumnType = FieldTypes.Double, IsCurrency = true });
            columns.Add(new ColumnDefinition { ColumnName = "LoanRecentPaymentAmount", ColumnType = FieldTypes.Double, IsCurrency = true });
            columns.Add(new ColumnDefinition { ColumnName = "LoanRecentPaymentDate", ColumnType = FieldTypes.DateTime });
            columns.Add(new ColumnDefinition { ColumnName = "LoanInitialRate", ColumnType = FieldTypes.Double, IsRate = true });
            columns.Add(new ColumnDefinition { ColumnName = "LoanCurrentRate", ColumnType = FieldTypes.Double, IsRate = true });
            columns.Add(new ColumnDefinition { ColumnName = "LoanPaymentFrequency", ColumnType = FieldTypes.Int32 });

            // Adds nothing when CustomFields has no entry for the table.
            AddCustomColumns(columns, "Loan", RecordID.Loan);

            AddPropertyColumns(columns, "Borrower", typeof(Borrower));
            AddCustomColumns(columns, "Borrower", RecordID.Borrower);

            AddPropertyColumns(columns, "Lender", typeof(Lender));
            AddCustomColumns(columns, "Lender", RecordID.Lender);

            this.Columns = columns.ToArray();
            // One flag per column, all false, sized to the rebuilt array.
            this.ColumnFlags = new BitArray(this.Columns.Length);
        }

        /// <summary>
        /// Set to true by either FlagColumn overload only when a flag changes from false to true;
        /// nothing in this class sets it back to false.
        /// </summary>
        public bool ColumnsChanged { get; set; }

        /// <summary>
        /// Linear search by exact, case-sensitive name; only the first match is flagged, and a name
        /// that is not found leaves flags and ColumnsChanged untouched.
        /// </summary>
        public void FlagColumn(string columnname)
        {
            if (this.Columns == null) ResetColumnFlags();
            for (int i = 0; i < Columns.Length; i++)
            {
                if (this.Columns[i].ColumnName == columnname)
                {
                    // Flagging a column that is already flagged leaves ColumnsChanged as it was.
                    if (!ColumnFlags[i]) this.ColumnsChanged = true;
                    this.ColumnFlags.Set(i, true);
                    break;
                }
            }
        }

        /// <summary>
        /// The index is used directly, so it must be within 0 and Columns.Length - 1; BitArray
        /// throws ArgumentOutOfRangeException otherwise.
        /// </summary>
        public void FlagColumn(int index)
        {
            if (this.Columns == null) ResetColumnFlags();
            if (!ColumnFlags[index]) this.ColumnsChanged = true;
            this.ColumnFlags.Set(index, true);
        }

        /// <summary>
        /// Returns the first position whose name matches exactly, or -1 when none does; the result
        /// is meant for FlagColumn(int) and ColumnFlags.
        /// </summary>
        public int GetColumnIndex(string name)
        {
            for (int i = 0; i < Columns.Length; i++)
            {
                if (this.Columns[i].ColumnName == name) return i;
            }
            return -1;
        }

        /// <summary>
        /// Adds one column per readable public property of the record type, named prefix plus
        /// property name (a property X on Loan becomes "LoanX"), with its field type taken from
        /// FieldTypeHelper and currency or rate marking taken from the property's attributes.
        /// </summary>
        private void AddPropertyColumns(List<ColumnDefinition> columns, string prefix, Type recordtype)
        {
            foreach (var property in recordtype.GetProperties())
            {
                // Write-only properties are skipped, since a column needs a readable value through
                // Property.
                if (property.CanRead)
                {
                    bool iscurrency = property.GetCustomAttribute<CurrencyAttribute>() != null;
                    bool israte = property.GetCustomAttribute<RateAttribute>() != null;
                    columns.Add(new ColumnDefinition
                    {
                        ColumnName = prefix + property.Name,
                        Property = property,
                        ColumnType = FieldTypeHelper.GetFieldType(property.PropertyType),
                        IsCurrency = iscurrency,
                        IsRate = israte
                    });
                }
            }
        }

        /// <summary>
        /// Adds one string column per custom field of the table, named prefix + "Custom" + field
        /// name, so a Borrower field "Region" becomes "BorrowerCustomRegion"; CustomFieldName keeps
        /// the bare field name.
        /// </summary>
        private void AddCustomColumns(List<ColumnDefinition> columns, string prefix, RecordID table)
        {
            // A table with no custom fields contributes no columns, and the lookup is skipped.
            if (!this.CustomFields.ContainsKey(table)) return;
            foreach (var customfield in this.CustomFields[table])
            {
                columns.Add(new ColumnDefinition
                {
                    ColumnName = prefix + "Custom" + customfield.FieldName,
                    ColumnType = FieldTypes.String,
                    IsCustom = true,
                    CustomFieldName = customfield.FieldName
                });
            }
        }

        /// <summary>
        /// Standard "N" format with CurrencyPrecision decimals ("N2" by default); it uses the
        /// culture's group and decimal separators and adds no currency symbol.
        /// </summary>
        public string GenericCurrencyFormat => $"N{this.CurrencyPrecision}";
        /// <summary>
        /// Formats the number alone, without the symbol or alignment that CurrencyToString applies;
        /// 1234.5 gives "1,234.50" under an English culture.
        /// </summary>
        public string CurrencyToStringFormatSideOnly(double amount)
        {
            return amount.ToString(GenericCurrencyFormat);
        }
        /// <summary>
        /// Applies CurrencyStringFormat, so the symbol is placed on the side chosen by
        /// CurrencyAlignment.
        /// </summary>
        public string CurrencyToString(double amount)
        {
            return String.Format(this.CurrencyStringFormat, amount);
        }
        /// <summary>
        /// Returns only the number pattern, with no currency symbol. The default is "{0:#,##0.00}"
        /// for precision 2; when UseCommas is set, the pattern swaps the positions of the '.' and
        /// ',' characters.
        /// </summary>
        public string CurrencyStringBindingFormat
        {
            get
            {
                var precision = 2;
                precision = this.CurrencyPrecision;
                var format = $"{{0:#,##0.{new String('0', precision)}}}";
                if (this.CurrencyAlignment.HasFlag(CurrencyAlignment.UseCommas))
                    format = $"{{0:#.##0,{new String('0', precision)}}}";

                return format;
            }
        }
        /// <summary>
        /// Same as the binding format but without group separators: precision 2 gives
        /// "{0:###0.00}", so 1234.5 formats as "1234.50". UseCommas puts ',' where the '.' was.
        /// </summary>
        public string CurrencyStringTaxFormat
        {
            get
            {
                var precision = 2;
                precision = this.CurrencyPrecision;
                var format = $"{{0:###0.{new String('0', precision)}}}";
                if (this.CurrencyAlignment.HasFlag(CurrencyAlignment.UseCommas))
                    format = $"{{0:###0,{new String('0', precision)}}}";
                return format;
            }
        }
        /// <summary>
        /// Standard "N" format with InterestPrecision decimals, "N3" by default.
        /// </summary>
        private string GenericInterestFormat => $"N{this.InterestPrecision}";
        /// <summary>
        /// Formats the rate with group separators and no percent sign; 5.25 gives "5.250" at the
        /// default precision.
        /// </summary>
        public string InterestRateToStringFormatSideOnly(double rate)
        {
            return rate.ToString(GenericInterestFormat);
        }
        /// <summary>
        /// Rounds to InterestPrecision when TransactWithInterestPrecision is set, otherwise to
        /// CurrencyPrecision; with the defaults, 10.4567 becomes 10.457 or 10.46. Math.Round's
        /// default midpoint rule rounds halves to the even digit.
        /// </summary>
        public double TransactNumber(double number)
        {
            return Math.Round(number, this.TransactWithInterestPrecision ? this.InterestPrecision : this.CurrencyPrecision);
        }

        public partial class CustomField
        {
            /// <summary>
            /// FieldName becomes part of the generated column name and is kept as CustomFieldName;
            /// DisplayHeight is saved as an Int32 after the name.
            /// </summary>
            public string FieldName { get; set; }
            public int DisplayHeight { get; set; }
        }
    }
