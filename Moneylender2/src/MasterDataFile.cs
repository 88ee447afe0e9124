/*
 * Holds the program-wide settings block and moves it to and from a binary stream: loan defaults,
 * custom and note field labels, notice and receipt options, and a loan template. Load reads fields
 * in a fixed order and Save writes that same order, so any field added, removed or moved must
 * change both methods together. Three copies of a signature string sit in the block as
 * checkpoints. The later sections exist only when the stored file version is past certain builds.
 * SetDefaults supplies the values for a new object, and Load calls it when reading fails or a
 * later checkpoint does not match.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static Microsoft.VisualBasic.CompilerServices.Operators;

public class MasterDataFile
{
    /// <summary>
    /// With the "MLP2_" prefix this forms the 13-character signature that Load compares and Save
    /// writes at three points in the block.
    /// </summary>
    public const string FileSignatureTag = "DranoVio";
    public string ActivationVersionText;
    public int TimerInterval;
    public bool TimerEnabled;

    public bool UseAuthority;
    public Moneylender2.UserAuthorityTypes UserAuthority;
    public int ReservedValue;
    public int DefaultLoanType;
    public int DefaultPaymentFrequency;
    public int DefaultPaymentCount;
    public bool DefaultSimpleInterest;
    public int DefaultStartNumber;
    public string AccountNumberPattern;
    public bool SendCollectionNotices;
    public bool SendBalanceReminders;
    /// <summary>
    /// True if the data connection was made via an Internet connection.
    /// </summary>
    public bool UsesInternetConnection;
    /// <summary>
    /// In the stream the custom labels are 38 consecutive 25-byte fields, in the declared order
    /// from A1 to K4, and both Load and Save depend on that order.
    /// </summary>
    public string CustomLabelA1;
    public string CustomLabelA2;
    public string CustomLabelA3;
    public string CustomLabelA4;
    public string CustomLabelB1;
    public string CustomLabelB2;
    public string CustomLabelB3;
    public string CustomLabelB4;
    public string CustomLabelC1;
    public string CustomLabelC2;
    public string CustomLabelD1;
    public string CustomLabelD2;
    public string CustomLabelE1;
    public string CustomLabelE2;
    public string CustomLabelF1;
    public string CustomLabelF2;
    public string CustomLabelF3;
    public string CustomLabelF4;
    public string CustomLabelG1;
    public string CustomLabelG2;
    public string CustomLabelG3;
    public string CustomLabelG4;
    public string CustomLabelH1;
    public string CustomLabelH2;
    public string CustomLabelH3;
    public string CustomLabelH4;
    public string CustomLabelI1;
    public string CustomLabelI2;
    public string CustomLabelI3;
    public string CustomLabelI4;
    public string CustomLabelJ1;
    public string CustomLabelJ2;
    public string CustomLabelJ3;
    public string CustomLabelJ4;
    public string CustomLabelK1;
    public string CustomLabelK2;
    public string CustomLabelK3;
    public string CustomLabelK4;
    /// <summary>
    /// The ten note labels come later in the stream, after the version and the third signature,
    /// also as 25-byte fields.
    /// </summary>
    public string NoteLabel0;
    public string NoteLabel1;
    public string NoteLabel2;
    public string NoteLabel3;
    public string NoteLabel4;
    public string NoteLabel5;
    public string NoteLabel6;
    public string NoteLabel7;
    public string NoteLabel8;
    public string NoteLabel9;
    /// <summary>
    /// Minimum number of days payments must be behind before sending the customer a collection notice.
    /// </summary>
    public int CollectionNoticeMinDays;
    /// <summary>
    /// Minimum number of days between balance reminders.
    /// </summary>
    public int BalanceReminderMinDays;
    /// <summary>
    /// Determines how minimum receipt waiting period should be calculated.
    /// </summary>
    public Moneylender2.DelayModes ReceiptDelayMode;
    /// <summary>
    /// True if customer should not receive a notice if payment is later received.
    /// </summary>
    public bool SkipNoticeIfPaid;
    public byte NoticeOption;
    public bool ShowNotes;
    public bool ReservedFlag;
    /// <summary>
    /// Load and Save both use this value to decide which version-gated sections exist, and
    /// SetDefaults sets it to the running assembly version.
    /// </summary>
    public Version FileVersion;
    /// <summary>
    /// Load sets this to true when the stored version is lower than the running assembly version,
    /// and Load never sets it back to false.
    /// </summary>
    public bool FileIsOutdated;
    public DateTime FileDate;
    public bool PrintReceipts;
    public byte ReceiptSetting1;

    public string OriginationReceipt;
    public string SettlementReceipt;

    public byte ReceiptSetting2;
    public string DefaultReceipt;
    public byte ReceiptSetting3;
    public byte ReceiptSetting4;
    public byte ReceiptSetting5;
    public byte ReceiptSetting6;
    // Determines the default receipt printed when creating a new loan refinancing entry.
    public string RefinanceReceipt;

    // Loan template data.
    public LoanTemplateCollection LoanTemplates;

    // If we should ask to exit the program even when no unsaved changes exist.
    public bool ConfirmExit;

    /// <summary>
    /// Only the first signature check in Load sets this; later signature mismatches and read
    /// failures leave it as that check set it.
    /// </summary>
    private bool fileValid;

    /// <summary>
    /// Only the constructor sets BalanceReminderMinDays and ReceiptDelayMode, because SetDefaults
    /// never assigns them; SetDefaults repeats the other two assignments.
    /// </summary>
    public MasterDataFile()
    {
        CollectionNoticeMinDays = 15;
        BalanceReminderMinDays = 14;
        ReceiptDelayMode = Moneylender2.DelayModes.After_Last_Payment;
        SkipNoticeIfPaid = true;
        SetDefaults();
    }

    /// <summary>
    /// This is false before any Load and after a Load whose first 13 bytes are not the signature.
    /// </summary>
    public bool FileValid
    {
        get
        {
            bool result = fileValid;
            return result;
        }
    }

    /// <summary>
    /// A wrong first signature only clears FileValid, and reading still goes on. Any exception
    /// thrown inside the try falls back to SetDefaults. Fields that SetDefaults does not assign
    /// keep whatever was read before the failure, such as UseAuthority, TimerEnabled, both send
    /// flags and BalanceReminderMinDays.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        fileValid = false;
        ASCIIEncoding encoding = new ASCIIEncoding();
        // ReadBytes returns fewer bytes at the end of the stream, so a short or empty stream fails
        // this case-sensitive comparison and does not throw here.
        if (Operators.CompareString(encoding.GetString(reader.ReadBytes(Strings.Len("MLP2_" + FileSignatureTag))), "MLP2_" + FileSignatureTag, false) == 0)
        {
            fileValid = true;
        }

        try
        {
            DefaultLoanType = reader.ReadInt32();
            DefaultPaymentFrequency = reader.ReadInt32();
            DefaultPaymentCount = reader.ReadInt32();
            DefaultSimpleInterest = reader.ReadBoolean();
            DefaultStartNumber = reader.ReadInt32();
            AccountNumberPattern = reader.ReadString();
            UseAuthority = reader.ReadBoolean();
            UserAuthority = (Moneylender2.UserAuthorityTypes)reader.ReadByte();
            TimerEnabled = reader.ReadBoolean();
            TimerInterval = reader.ReadInt32();
            // A byte and a length-prefixed string are read and discarded here; Save writes a zero
            // byte and an empty string in their place so later positions stay aligned.
            reader.ReadByte();
            reader.ReadString();
            // Each call consumes exactly 25 bytes, whatever the label's length, so every field
            // lands at a fixed offset.
            CustomLabelA1 = ReadFixedString(reader, 25);
            CustomLabelA2 = ReadFixedString(reader, 25);
            CustomLabelA3 = ReadFixedString(reader, 25);
            CustomLabelA4 = ReadFixedString(reader, 25);
            CustomLabelB1 = ReadFixedString(reader, 25);
            CustomLabelB2 = ReadFixedString(reader, 25);
            CustomLabelB3 = ReadFixedString(reader, 25);
            CustomLabelB4 = ReadFixedString(reader, 25);
            CustomLabelC1 = ReadFixedString(reader, 25);
            CustomLabelC2 = ReadFixedString(reader, 25);
            CustomLabelD1 = ReadFixedString(reader, 25);
            CustomLabelD2 = ReadFixedString(reader, 25);
            CustomLabelE1 = ReadFixedString(reader, 25);
            CustomLabelE2 = ReadFixedString(reader, 25);
            CustomLabelF1 = ReadFixedString(reader, 25);
            CustomLabelF2 = ReadFixedString(reader, 25);
            CustomLabelF3 = ReadFixedString(reader, 25);
            CustomLabelF4 = ReadFixedString(reader, 25);
            CustomLabelG1 = ReadFixedString(reader, 25);
            CustomLabelG2 = ReadFixedString(reader, 25);
            CustomLabelG3 = ReadFixedString(reader, 25);
            CustomLabelG4 = ReadFixedString(reader, 25);
            CustomLabelH1 = ReadFixedString(reader, 25);
            CustomLabelH2 = ReadFixedString(reader, 25);
            CustomLabelH3 = ReadFixedString(reader, 25);
            CustomLabelH4 = ReadFixedString(reader, 25);
            CustomLabelI1 = ReadFixedString(reader, 25);
            CustomLabelI2 = ReadFixedString(reader, 25);
            CustomLabelI3 = ReadFixedString(reader, 25);
            CustomLabelI4 = ReadFixedString(reader, 25);
            CustomLabelJ1 = ReadFixedString(reader, 25);
            CustomLabelJ2 = ReadFixedString(reader, 25);
            CustomLabelJ3 = ReadFixedString(reader, 25);
            CustomLabelJ4 = ReadFixedString(reader, 25);
            CustomLabelK1 = ReadFixedString(reader, 25);
            CustomLabelK2 = ReadFixedString(reader, 25);
            CustomLabelK3 = ReadFixedString(reader, 25);
            CustomLabelK4 = ReadFixedString(reader, 25);
            SendCollectionNotices = reader.ReadBoolean();
            SendBalanceReminders = reader.ReadBoolean();
            CollectionNoticeMinDays = reader.ReadInt32();
            SkipNoticeIfPaid = reader.ReadBoolean();
            NoticeOption = reader.ReadByte();

            // At this second checkpoint, a mismatch resets settings to defaults, but reading
            // continues from the current position, so the values read afterwards still overwrite
            // those defaults.
            if (Operators.CompareString(encoding.GetString(reader.ReadBytes(Strings.Len("MLP2_" + FileSignatureTag))), "MLP2_" + FileSignatureTag, false) != 0)
            {
                SetDefaults();
            }

            // The four 32-bit integers are major, minor, build and revision, in the order Save
            // writes them.
            FileVersion = new Version(reader.ReadInt32(), reader.ReadInt32(),
                                               reader.ReadInt32(), reader.ReadInt32());
            if (FileVersion.CompareTo(AppInfo.AssemblyVersion) < 0)
            {
                FileIsOutdated = true;
            }

            BalanceReminderMinDays = reader.ReadInt32();
            // At this third checkpoint, a mismatch also calls SetDefaults, which replaces
            // FileVersion with the running assembly version. The version-gated reads below then
            // follow the running version's layout, not the stored one, while FileIsOutdated has
            // already been decided.
            if (Operators.CompareString(encoding.GetString(reader.ReadBytes(Strings.Len("MLP2_" + FileSignatureTag))), "MLP2_" + FileSignatureTag, false) != 0)
            {
                SetDefaults();
            }

            NoteLabel0 = ReadFixedString(reader, 25);
            NoteLabel1 = ReadFixedString(reader, 25);
            NoteLabel2 = ReadFixedString(reader, 25);
            NoteLabel3 = ReadFixedString(reader, 25);
            NoteLabel4 = ReadFixedString(reader, 25);
            NoteLabel5 = ReadFixedString(reader, 25);
            NoteLabel6 = ReadFixedString(reader, 25);
            NoteLabel7 = ReadFixedString(reader, 25);
            NoteLabel8 = ReadFixedString(reader, 25);
            NoteLabel9 = ReadFixedString(reader, 25);
            ShowNotes = reader.ReadBoolean();
            if (FileVersion.CompareTo(new Version(2, 0, 0, 28)) > 0) {
                // The date is stored as DateTime ticks in a 64-bit integer, matching
                // FileDate.Ticks in Save.
                FileDate = new DateTime(reader.ReadInt64());
            }

            if (FileVersion.CompareTo(new Version(2, 0, 0, 45)) > 0) {
                ReceiptDelayMode = (Moneylender2.DelayModes)reader.ReadByte();
            }

            if (FileVersion.CompareTo(new Version(2, 0, 0, 69)) > 0) {
                PrintReceipts = reader.ReadBoolean();
                ReceiptSetting1 = reader.ReadByte();
                OriginationReceipt = reader.ReadString();
                SettlementReceipt = reader.ReadString();
                ReceiptSetting2 = reader.ReadByte();
                DefaultReceipt = reader.ReadString();
                ReceiptSetting3 = reader.ReadByte();
                ReceiptSetting4 = reader.ReadByte();
                ReceiptSetting5 = reader.ReadByte();
                ReceiptSetting6 = reader.ReadByte();
                RefinanceReceipt = reader.ReadString();
            }
            if (FileVersion.CompareTo(new Version(2, 0, 0, 100)) > 0) {
                UsesInternetConnection = reader.ReadBoolean();
            }
            else {
                // Assume the user doesn't have an internet connection.
                UsesInternetConnection = false;
            }

            // Every Load replaces the template collection with a new one built from 0L, and fills
            // it from the stream only for files newer than 2.0.0.118. Each key gets the value in
            // the width it was stored with, and Save converts each one back to that same type.
            LoanTemplates = new LoanTemplateCollection(0L);
            if (FileVersion.CompareTo(new Version(2, 0, 0, 118)) > 0) {
                LoanTemplates["LoanType"] = reader.ReadByte();
                LoanTemplates["AllowCarryover"] = reader.ReadBoolean();
                LoanTemplates["LateFeeFirst"] = reader.ReadBoolean();
                LoanTemplates["InitialRate"] = reader.ReadDouble();
                LoanTemplates["SimpleInterest"] = reader.ReadBoolean();
                LoanTemplates["PaymentCount"] = reader.ReadInt32();
                LoanTemplates["PaymentFrequency"] = reader.ReadByte();
                LoanTemplates["LateFee"] = reader.ReadDouble();
                LoanTemplates["LateFeeIsPercent"] = reader.ReadBoolean();
                LoanTemplates["CompoundWithPayment"] = reader.ReadByte();
                LoanTemplates["InterestType"] = reader.ReadByte();
                LoanTemplates["CompoundFrequency"] = reader.ReadByte();
            }

            // ConfirmExit is the last field and is read for every version, right after whichever
            // gated sections were present.
            ConfirmExit = reader.ReadBoolean();
        }
        catch (Exception ex)
        {
            // Any read failure lands here, such as the stream ending inside a field. The exception
            // is recorded and then cleared through the Visual Basic runtime's project-error state,
            // and settings fall back to defaults.
            ProjectData.SetProjectError(ex);
            Exception ex2 = ex;
            SetDefaults();
            ProjectData.ClearProjectError();
        }
    }

    /// <summary>
    /// The constructor calls this, and Load calls it on a later checkpoint mismatch or a read
    /// failure. Besides the labels and loan defaults, it sets FileDate to the current time,
    /// FileVersion to the running assembly version and LoanTemplates to a new collection. It leaves
    /// UseAuthority, TimerEnabled, both send flags, BalanceReminderMinDays, ReceiptDelayMode,
    /// UsesInternetConnection and FileIsOutdated unchanged.
    /// </summary>
    public void SetDefaults()
    {
        // The activation version is formatted with four digits after the decimal point.
        ActivationVersionText = Strings.FormatNumber(AppInfo.ActivationVersion, 4);
        DefaultLoanType = 3;
        DefaultPaymentFrequency = 2;
        DefaultPaymentCount = 36;
        DefaultSimpleInterest = false;
        DefaultStartNumber = 0;
        TimerInterval = 18000;
        AccountNumberPattern = "00000000";
        UserAuthority = Moneylender2.UserAuthorityTypes.Normal;

        CustomLabelA1 = "Custom1";
        CustomLabelA2 = "Custom2";
        CustomLabelA3 = "Custom3";
        CustomLabelA4 = "Custom4";
        CustomLabelB1 = "Custom1";
        CustomLabelB2 = "Custom2";
        CustomLabelB3 = "Custom3";
        CustomLabelB4 = "Custom4";
        CustomLabelC1 = "Custom1";
        CustomLabelC2 = "Custom2";
        CustomLabelD1 = "Custom1";
        CustomLabelD2 = "Custom2";
        CustomLabelE1 = "Custom1";
        CustomLabelE2 = "Custom2";
        CustomLabelF1 = "Custom1";
        CustomLabelF2 = "Custom2";
        CustomLabelF3 = "Custom3";
        CustomLabelF4 = "Custom4";
        CustomLabelG1 = "Custom1";
        CustomLabelG2 = "Custom2";
        CustomLabelG3 = "Custom3";
        CustomLabelG4 = "Custom4";
        CustomLabelH1 = "Custom1";
        CustomLabelH2 = "Custom2";
        CustomLabelH3 = "Custom3";
        CustomLabelH4 = "Custom4";
        CustomLabelI1 = "Custom1";
        CustomLabelI2 = "Custom2";
        CustomLabelI3 = "Custom3";
        CustomLabelI4 = "Custom4";
        CustomLabelJ1 = "Custom1";
        CustomLabelJ2 = "Custom2";
        CustomLabelJ3 = "Custom3";
        CustomLabelJ4 = "Custom4";
        CustomLabelK1 = "Custom1";
        CustomLabelK2 = "Custom2";
        CustomLabelK3 = "Custom3";
        CustomLabelK4 = "Custom4";
        NoteLabel0 = "Note0";
        NoteLabel1 = "Note1";
        NoteLabel2 = "Note2";
        NoteLabel3 = "Note3";
        NoteLabel4 = "Note4";
        NoteLabel5 = "Note5";
        NoteLabel6 = "Note6";
        NoteLabel7 = "Note7";
        NoteLabel8 = "Note8";
        NoteLabel9 = "Note9";
        ShowNotes = false;
        CollectionNoticeMinDays = 15;
        SkipNoticeIfPaid = true;
        NoticeOption = 1;
        FileDate = DateAndTime.Now;
        FileVersion = AppInfo.AssemblyVersion;
        PrintReceipts = false;
        ReceiptSetting1 = 2;
        OriginationReceipt = "orig";
        SettlementReceipt = "settle";
        ReceiptSetting2 = 2;
        DefaultReceipt = "default";
        ReceiptSetting3 = 2;
        ReceiptSetting4 = 2;
        ReceiptSetting5 = 1;
        ReceiptSetting6 = 1;
        RefinanceReceipt = "refi";
        LoanTemplates = new LoanTemplateCollection(0L);

        ConfirmExit = true;
    }

    /// <summary>
    /// This reads length bytes, or fewer at the end of the stream, and builds the text from the
    /// bytes before the first zero, converting each one with Chr. For example, "Fee" followed by 22
    /// zero bytes gives "Fee" while the reader still advances 25 bytes. A field with no zero gives
    /// all its characters, and an empty read makes UBound -1, so the loop does not run and "" is
    /// returned.
    /// </summary>
    private string ReadFixedString(BinaryReader reader, int length)
    {
        string result;
        var bytes = reader.ReadBytes(length);
        int lastIndex = Information.UBound((Array)bytes, 1);
        string text = "";
        for (int i = 0, loopTo = lastIndex; i <= loopTo; i += 1)
        {
            if (bytes[i] <= 0)
            {
                break;
            }

            text = text + Conversions.ToString(Strings.Chr((int)bytes[i]));
        }

        result = text;
        return result;
    }

    /// <summary>
    /// This builds the 25-byte field that ReadFixedString reads. The array starts all zero and at
    /// most the first 25 characters are encoded into it, so shorter text is zero-padded and longer
    /// text is cut. For example, "Custom1" fills 7 bytes and leaves 18 zeros. ASCIIEncoding writes
    /// characters outside ASCII as '?'.
    /// </summary>
    private byte[] ToFixedBytes(string text)
    {
        byte[] result;
        
        var bytes = (byte[])Array.CreateInstance(typeof(byte), 25);
        var encoding = new ASCIIEncoding();
        encoding.GetBytes(text, 0, Math.Min(25, Strings.Len(text)), bytes, 0);
        result = bytes;
        return result;
    }

    /// <summary>
    /// Writes the block as Load reads it. The parts Load reads only for later file versions are
    /// written when FileVersion is that late, so Load reads back what was written.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        // The same signature bytes are written at all three checkpoints that Load tests.
        byte[] signature = new ASCIIEncoding().GetBytes("MLP2_" + FileSignatureTag);
        writer.Write(signature);
        writer.Write(DefaultLoanType);
        writer.Write(DefaultPaymentFrequency);
        writer.Write(DefaultPaymentCount);
        writer.Write(DefaultSimpleInterest);
        writer.Write(DefaultStartNumber);
        // BinaryWriter writes strings length-prefixed, which matches ReadString in Load.
        writer.Write(AccountNumberPattern);
        writer.Write(UseAuthority);
        writer.Write((byte)UserAuthority);
        writer.Write(TimerEnabled);
        writer.Write(TimerInterval);
        // The two values Load skips.
        writer.Write((byte)0);
        writer.Write("");
        // The array order must match the assignment order in Load; reordering it in one place only
        // would swap labels on the next load.
        foreach (string label in new[] { CustomLabelA1, CustomLabelA2, CustomLabelA3, CustomLabelA4, CustomLabelB1, CustomLabelB2, CustomLabelB3, CustomLabelB4,
            CustomLabelC1, CustomLabelC2, CustomLabelD1, CustomLabelD2, CustomLabelE1, CustomLabelE2, CustomLabelF1, CustomLabelF2, CustomLabelF3, CustomLabelF4,
            CustomLabelG1, CustomLabelG2, CustomLabelG3, CustomLabelG4, CustomLabelH1, CustomLabelH2, CustomLabelH3, CustomLabelH4,
            CustomLabelI1, CustomLabelI2, CustomLabelI3, CustomLabelI4, CustomLabelJ1, CustomLabelJ2, CustomLabelJ3, CustomLabelJ4,
            CustomLabelK1, CustomLabelK2, CustomLabelK3, CustomLabelK4 })
        {
            writer.Write(ToFixedBytes(label));
        }
        writer.Write(SendCollectionNotices);
        writer.Write(SendBalanceReminders);
        writer.Write(CollectionNoticeMinDays);
        writer.Write(SkipNoticeIfPaid);
        writer.Write(NoticeOption);
        // The second checkpoint sits right after NoticeOption, where Load expects it.
        writer.Write(signature);
        writer.Write(FileVersion.Major);
        writer.Write(FileVersion.Minor);
        writer.Write(FileVersion.Build);
        writer.Write(FileVersion.Revision);
        writer.Write(BalanceReminderMinDays);
        writer.Write(signature);
        foreach (string label in new[] { NoteLabel0, NoteLabel1, NoteLabel2, NoteLabel3, NoteLabel4, NoteLabel5, NoteLabel6, NoteLabel7, NoteLabel8, NoteLabel9 })
        {
            writer.Write(ToFixedBytes(label));
        }
        writer.Write(ShowNotes);
        // The gates use the FileVersion held now. After a normal Load that is the stored version,
        // so an older file is written back in its older layout. After SetDefaults, the running
        // assembly version decides which sections are written.
        if (FileVersion.CompareTo(new Version(2, 0, 0, 28)) > 0) {
            writer.Write(FileDate.Ticks);
        }
        if (FileVersion.CompareTo(new Version(2, 0, 0, 45)) > 0) {
            writer.Write((byte)ReceiptDelayMode);
        }
        if (FileVersion.CompareTo(new Version(2, 0, 0, 69)) > 0) {
            writer.Write(PrintReceipts);
            writer.Write(ReceiptSetting1);
            writer.Write(OriginationReceipt);
            writer.Write(SettlementReceipt);
            writer.Write(ReceiptSetting2);
            writer.Write(DefaultReceipt);
            writer.Write(ReceiptSetting3);
            writer.Write(ReceiptSetting4);
            writer.Write(ReceiptSetting5);
            writer.Write(ReceiptSetting6);
            writer.Write(RefinanceReceipt);
        }
        if (FileVersion.CompareTo(new Version(2, 0, 0, 100)) > 0) {
            writer.Write(UsesInternetConnection);
        }
        // Each template value is converted to the type Load reads it as, and the key names must
        // match those in Load.
        if (FileVersion.CompareTo(new Version(2, 0, 0, 118)) > 0) {
            writer.Write(Conversions.ToByte(LoanTemplates["LoanType"]));
            writer.Write(Conversions.ToBoolean(LoanTemplates["AllowCarryover"]));
            writer.Write(Conversions.ToBoolean(LoanTemplates["LateFeeFirst"]));
            writer.Write(Conversions.ToDouble(LoanTemplates["InitialRate"]));
            writer.Write(Conversions.ToBoolean(LoanTemplates["SimpleInterest"]));
            writer.Write(Conversions.ToInteger(LoanTemplates["PaymentCount"]));
            writer.Write(Conversions.ToByte(LoanTemplates["PaymentFrequency"]));
            writer.Write(Conversions.ToDouble(LoanTemplates["LateFee"]));
            writer.Write(Conversions.ToBoolean(LoanTemplates["LateFeeIsPercent"]));
            writer.Write(Conversions.ToByte(LoanTemplates["CompoundWithPayment"]));
            writer.Write(Conversions.ToByte(LoanTemplates["InterestType"]));
            writer.Write(Conversions.ToByte(LoanTemplates["CompoundFrequency"]));
        }
        // ConfirmExit is written last for every version, matching the position Load reads it from.
        writer.Write(ConfirmExit);
    }
}
