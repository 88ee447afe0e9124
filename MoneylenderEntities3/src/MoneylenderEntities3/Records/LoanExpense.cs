/*
 * Expense record tied to a loan, with date, amount, description and category. MakeLabel joins the
 * date, the amount and the description into TextLabel for display. TextLabel does not change on
 * its own when the other fields do.
 */
using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using MineDex;


namespace MoneylenderEntities3.Records
{
public class LoanExpense
    {
    private System.Guid                 expenseID;
    private System.Guid                 loanID;
    private System.DateTime             expenseDate;
    private System.Double               amount;
    private string                      description;
    private string                      category;
    private string                      textLabel;

    [FieldDetails(FieldTypes.Guid)]
    public Guid ExpenseID
        {
        get { return expenseID;  }
        set { expenseID = value; }
        }

    /// <summary>
    /// Indexed with duplicates allowed, so one loan can have many expenses.
    /// </summary>
    [FieldDetails(FieldTypes.ForeignKey, IndexType=IndexTypes.Duplicates)]
    public Guid LoanID
        {
        get { return loanID;  }
        set { loanID = value; }
        }

    public DateTime ExpenseDate
        {
        get { return expenseDate;  }
        set { expenseDate = value; }
        }

    /// <summary>
    /// Amount is the only property in this class marked Comparable.
    /// </summary>
    [Comparable]
    public Double Amount
        {
        get { return amount;  }
        set { amount = value; }
        }

    [FieldDetails(FieldTypes.String, Length=150)]
    public string Description
        {
        get { return description;  }
        set { description = value; }
        }

    [FieldDetails(FieldTypes.String, Length=50)]
    public string Category
        {
        get { return category;  }
        set { category = value; }
        }

    /// <summary>
    /// Writes the date as yyyy-MM-dd, the amount as text from formatter.CurrencyAsString and then
    /// Description, separated by " - ". Call it again after changing any of these fields, because
    /// the label is a copy. A null formatter throws NullReferenceException.
    /// </summary>
    public void MakeLabel(Preferences formatter)
        {TextLabel = ExpenseDate.ToString("yyyy-MM-dd") + " - " + formatter.CurrencyAsString(Amount) + " - " + Description;}

    /// <summary>
    /// Derived by MakeLabel; it is flagged Exclude and NotBrowsable.
    /// </summary>
    [FieldDetails(FieldTypes.String, Exclude=true)]
    [NotBrowsable]
    public string TextLabel
        {
        get { return textLabel;  }
        set { textLabel = value; }
        }
    }
}
