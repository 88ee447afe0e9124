/*
 * Gathers one loan and its dependent records from a portfolio into array properties, and converts
 * that set to and from one byte array. LoadFromPortfolio sets Loan first through LoanGetter, then
 * filters each other record type on Loan.LoanID, so the Load helpers need Loan already set. Pack
 * writes the loan as one block followed by fifteen arrays, each a count and one block per record.
 * Unpack reads them back in the same fixed order, so the two sequences must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3.Records;
using MineDex;

public class PortableLoan
{
    public void LoadFromPortfolio(MoneylenderEntities3.IPortfolioAccess portfolio, System.Guid loanId)
    {
        // generates an export of a loan
        LoanGetter getter = new LoanGetter(portfolio, loanId);
        this.Loan = getter.Loan;
        this.Payments = getter.Payments.ToArray();
        // An ascending sort followed by Reverse puts the newest FirstInstance first; unlike
        // OrderByDescending, Reverse also flips the source order of records with equal keys.
        this.InterestRateSettings = portfolio.Matches<LoanInterestSetting>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.FirstInstance).Reverse().ToArray();
        // Sorting by DatePaid then PrincipalAmount and reversing puts the latest date first and,
        // within one date, the larger amount first: (day 5, 100), (day 5, 300), (day 9, 50) come
        // out as day 9/50, day 5/300, day 5/100.
        this.PrincipalSettings = portfolio.Matches<LoanPrincipalSetting>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.DatePaid).ThenBy(rr => rr.PrincipalAmount).Reverse().ToArray();
        this.Adjustments = portfolio.Matches<LoanAdjustment>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.AdjustmentDate).Reverse().ToArray();
        this.LateFeeSettings = portfolio.Matches<LoanLateFeeSetting>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.EffectiveDate).Reverse().ToArray();
        this.RegularPaymentSettings = portfolio.Matches<LoanPaymentSetting>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.FirstInstance).Reverse().ToArray();
        this.OtherFeeSettings = portfolio.Matches<LoanOtherFeeSettings>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.FirstInstance).Reverse().ToArray();
        this.SpecialSettings = portfolio.Matches<LoanSpecialSetting>(ss => ss.LoanID == this.Loan.LoanID).OrderBy(rr => rr.ReturnToNormalDate).Reverse().ToArray();
        this.ExtensionSettings = portfolio.Matches<LoanExtensionAccountSetting>(pp => pp.LoanID == this.Loan.LoanID).OrderBy(rr => rr.FirstInstance).Reverse().ToArray();
        this.LoadExpenses(portfolio);
        this.LoadNotes(portfolio);
        this.LoadAttachments(portfolio);
        this.LoadBorrowers(portfolio);
        this.LoadLenders(portfolio);
    }

    public void LoadNotes(MoneylenderEntities3.IPortfolioAccess portfolio)
    {
        this.Notes = portfolio.Matches<QuickNote>(qq => qq.LoanID == this.Loan.LoanID).OrderByDescending(rr => rr.NoteDate).ToArray();
    }

    public void LoadAttachments(MoneylenderEntities3.IPortfolioAccess portfolio)
    {
        this.Folders = portfolio.Matches<AttachmentFolder>(ff => ff.LoanID == this.Loan.LoanID).OrderBy(rr => rr.Name).ToArray();
        this.Attachments = portfolio.Matches<Attachment>(aa => aa.LoanID == this.Loan.LoanID).OrderByDescending(rr => rr.AttachmentDate).ToArray();
    }

    public void LoadExpenses(MoneylenderEntities3.IPortfolioAccess portfolio)
    {
        // Unlike the reversed sorts, ties on ExpenseDate keep ascending Amount, so two expenses on
        // one day of 20 and 80 come out 20 then 80.
        this.Expenses = portfolio.Matches<LoanExpense>(ee => ee.LoanID == this.Loan.LoanID).OrderByDescending(qq => qq.ExpenseDate).ThenBy(qq => qq.Amount).ToArray();
    }
    public void LoadBorrowers(MoneylenderEntities3.IPortfolioAccess portfolio)
    {
        // Both keys are ascending and nothing is reversed here.
        this.Borrowers = portfolio.Matches<LoanBorrowerSetting>(ll => ll.LoanID == this.Loan.LoanID).OrderBy(qq => qq.IsPrimary).ThenBy(qq => qq.DateBeginning).ToArray();
    }

    public void LoadLenders(MoneylenderEntities3.IPortfolioAccess portfolio)
    {
        // Kept in the order Matches returns, without sorting.
        this.Lenders = portfolio.Matches<LoanLenderSetting>(ll => ll.LoanID == this.Loan.LoanID);
    }
    public void Unpack(byte[] data, Dictionary<String, RecordTemplate> templates)
    {
        try
        {
            // Running read position shared through ref by every read below; each read starts where
            // the previous one stopped.
            int ddd = 0;
            // The loan is stored as a single block, matching AddBlock in Pack.
            byte[] internalData = BytePacker.ReadBlock(data, ref ddd);
            this.Loan = this.UnpackRecord<Loan>(internalData, templates);

            // These reads follow the same order as the Append calls in Pack; swapping any two
            // would decode later arrays with the wrong template.
            this.Payments = this.UnpackArray<Payment>(data, templates, ref ddd);
            this.InterestRateSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanInterestSetting>(data, templates, ref ddd);
            this.PrincipalSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanPrincipalSetting>(data, templates, ref ddd);
            this.Adjustments = this.UnpackArray<MoneylenderEntities3.Records.LoanAdjustment>(data, templates, ref ddd);
            this.LateFeeSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanLateFeeSetting>(data, templates, ref ddd);
            this.RegularPaymentSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanPaymentSetting>(data, templates, ref ddd);
            this.OtherFeeSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanOtherFeeSettings>(data, templates, ref ddd);
            this.SpecialSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanSpecialSetting>(data, templates, ref ddd);
            this.ExtensionSettings = this.UnpackArray<MoneylenderEntities3.Records.LoanExtensionAccountSetting>(data, templates, ref ddd);
            this.Expenses = this.UnpackArray<MoneylenderEntities3.Records.LoanExpense>(data, templates, ref ddd);
            this.Notes = this.UnpackArray<MoneylenderEntities3.Records.QuickNote>(data, templates, ref ddd);
            this.Attachments = this.UnpackArray<MoneylenderEntities3.Records.Attachment>(data, templates, ref ddd);
            this.Folders = this.UnpackArray<MoneylenderEntities3.Records.AttachmentFolder>(data, templates, ref ddd);
            this.Borrowers = this.UnpackArray<MoneylenderEntities3.Records.LoanBorrowerSetting>(data, templates, ref ddd);
            this.Lenders = this.UnpackArray<MoneylenderEntities3.Records.LoanLenderSetting>(data, templates, ref ddd);
        }
        catch
        {
            // Any exception above, including the InvalidDataException from UnpackArray or a
            // missing template key, ends here; properties assigned before the failure keep their
            // new values and the rest keep what they held before.
            System.Windows.Forms.MessageBox.Show("The host has dropped the connection.  Close and open Moneylender to reconnect.");
        }
    }

    public byte[] Pack(IRecordAccess store)
    {
        BytePacker packer = new BytePacker();
        // The loan goes in as a block while arrays are appended unwrapped, because each array's
        // packer already carries its own count and record blocks.
        packer.AddBlock(this.PackRecord(this.Loan, store));
        packer.Append(this.PackArray(this.Payments, store));
        packer.Append(this.PackArray(this.InterestRateSettings, store));
        packer.Append(this.PackArray(this.PrincipalSettings, store));
        packer.Append(this.PackArray(this.Adjustments, store));
        packer.Append(this.PackArray(this.LateFeeSettings, store));
        packer.Append(this.PackArray(this.RegularPaymentSettings, store));
        packer.Append(this.PackArray(this.OtherFeeSettings, store));
        packer.Append(this.PackArray(this.SpecialSettings, store));
        packer.Append(this.PackArray(this.ExtensionSettings, store));
        packer.Append(this.PackArray(this.Expenses, store));
        packer.Append(this.PackArray(this.Notes, store));
        packer.Append(this.PackArray(this.Attachments, store));
        packer.Append(this.PackArray(this.Folders, store));
        packer.Append(this.PackArray(this.Borrowers, store));
        packer.Append(this.PackArray(this.Lenders, store));
        return packer.GetBytes();
    }

    /// <summary>
    /// Every array property must be non-null before Pack, since its length is read here first.
    /// </summary>
    private byte[] PackArray(Array records, IRecordAccess store)
    {
        BytePacker packer = new BytePacker();
        packer.Append(records.LongLength);
        // An empty array writes only the count, which UnpackArray reads back as zero records.
        if (records.Length > 0)
        {
            RecordTemplate templateDef = null;
            foreach (Object oo in records)
            {
                if (templateDef == null)
                {
                    // The template is chosen once from the first element's runtime type name and
                    // reused for every element.
                    templateDef = store.Templates[oo.GetType().Name];
                }
                packer.AddBlock(this.PackRecord(oo, templateDef));
            }
        }
        return packer.GetBytes();
    }

    private T[] UnpackArray<T>(byte[] data, Dictionary<String, RecordTemplate> templates, ref int offset)
    {
        // The count takes the next 8 bytes, read in the machine's byte order by BitConverter.
        long count = System.BitConverter.ToInt64(data, offset);
        offset = offset + 8;
        // Each record needs at least one byte, so the count cannot exceed what is left: with 100
        // bytes of data and the offset at 40 after the count, 61 or more records throws.
        if (count < 0 || count > data.Length - offset)
        {
            throw new System.IO.InvalidDataException("Record count exceeds the available data.");
        }
        T[] records = new T[count];
        // Looked up by the name of T, while packing uses each record's runtime type name, so the
        // two names must agree for a round trip.
        RecordTemplate temp = templates[typeof(T).Name];
        for (int iii = 0; iii < count; iii++)
        {
            // ReadBlock advances offset past each record so the next array starts right after the
            // last record.
            byte[] internalData = BytePacker.ReadBlock(data, ref offset);
            records[iii] = this.UnpackRecord<T>(internalData, temp);
        }
        return records;
    }

    private byte[] PackRecord(object record, IRecordAccess store)
    {
        // Used only for the loan; arrays look up their template once in PackArray and call the
        // overload below.
        RecordTemplate templateDef = store.Templates[record.GetType().Name];
        return this.PackRecord(record, templateDef);
    }

    private byte[] PackRecord(object record, RecordTemplate template)
    {
        // The template turns the record into a row of bytes; UnpackRecord reverses this with
        // Deserialize and ToObject.
        RecordBlob blob = new RecordBlob(template, record);
        return template.WriteRow(blob);
    }

    private T UnpackRecord<T>(byte[] data, Dictionary<String, RecordTemplate> templates)
    {
        // Throws KeyNotFoundException when no template exists for T's name.
        RecordTemplate template = templates[typeof(T).Name];
        return this.UnpackRecord<T>(data, template);
    }
    private T UnpackRecord<T>(byte[] data, RecordTemplate template)
    {
        // The cast assumes ToObject built an instance of T.
        return (T)template.Deserialize(data).ToObject(typeof(T));
    }

    /// <summary>
    /// Must be set before any Load helper runs, since each filters on Loan.LoanID.
    /// </summary>
    public Loan Loan { get; set; }

    public LoanPrincipalSetting[] PrincipalSettings { get; set; }

    public LoanAdjustment[] Adjustments { get; set; }

    public LoanInterestSetting[] InterestRateSettings { get; set; }

    public LoanPaymentSetting[] RegularPaymentSettings { get; set; }

    public LoanLateFeeSetting[] LateFeeSettings { get; set; }

    public LoanOtherFeeSettings[] OtherFeeSettings { get; set; }

    public Payment[] Payments { get; set; }

    public LoanBorrowerSetting[] Borrowers { get; set; }

    public LoanLenderSetting[] Lenders { get; set; }

    public LoanSpecialSetting[] SpecialSettings { get; set; }

    public LoanExpense[] Expenses { get; set; }

    public QuickNote[] Notes { get; set; }

    public Attachment[] Attachments { get; set; }

    public AttachmentFolder[] Folders { get; set; }

    public LoanTransaction[] Transactions { get; set; }

    public LoanExtensionAccountSetting[] ExtensionSettings { get; set; }
}
