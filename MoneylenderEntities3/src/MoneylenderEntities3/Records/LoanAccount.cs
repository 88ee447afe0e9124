/*
 * Account record linked to a loan, holding a floating-point Balance, an AccountType enum and the
 * last transaction number. LastTxnID is flagged Exclude in its FieldDetails.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using MineDex;


namespace MoneylenderEntities3.Records
{
public class LoanAccount
    {

    /// <summary>
    /// Constant identifying this record type among the record classes.
    /// </summary>
    public const short TemplateID = 36;
    private System.Guid                                 accountID;
    private System.Guid                                 loanID;
    private System.Double                               balance;
    private MoneylenderEntities3.Records.AccountType    accountType;
    private System.Int64                                lastTxnID;

    [FieldDetails(FieldTypes.Guid)]
    public Guid AccountID
        {
        get { return accountID;  }
        set { accountID = value; }
        }

    /// <summary>
    /// Uses a Plain index on the loan key, the same as Error.
    /// </summary>
    [FieldDetails(FieldTypes.ForeignKey, IndexType=IndexTypes.Plain)]
    public Guid LoanID
        {
        get { return loanID;  }
        set { loanID = value; }
        }

    /// <summary>
    /// Balance is a double and carries no FieldDetails attribute.
    /// </summary>
    public Double Balance
        {
        get { return balance;  }
        set { balance = value; }
        }

    [FieldDetails(FieldTypes.Enum)]
    public MoneylenderEntities3.Records.AccountType AccountType
        {
        get { return accountType;  }
        set { accountType = value; }
        }

    /// <summary>
    /// Declared Long with Exclude = true, the same flag LoanExpense puts on its TextLabel.
    /// </summary>
    [FieldDetails(FieldTypes.Long, Exclude = true)]
    public Int64 LastTxnID
        {
        get { return lastTxnID;  }
        set { lastTxnID = value; }
        }

    }
}
