/*
 * Describes one payment: a numeric amount with a separate text form, a date, a note, a payee and a
 * check number, all as plain read/write properties.
 */
using MineDex;
using System;
using System.Data.Common;
using System.Data.SqlTypes;

public class NewPayment
{
    private double amount;
    /// <summary>
    /// Kept apart from Amount and never derived from it, so callers must set both to agree.
    /// </summary>
    private string amountText;
    /// <summary>
    /// Defaults to DateTime.MinValue until assigned.
    /// </summary>
    private DateTime date;
    private string note;
    private string payTo;
    /// <summary>
    /// Starts at 0 until set; nothing here checks that it is positive or unique.
    /// </summary>
    private int checkNumber;

    public double Amount
    {
        get
        {
            return amount;
        }
        set
        {
            amount = value;
        }
    }

    public string AmountText
    {
        get
        {
            return amountText;
        }
        set
        {
            amountText = value;
        }
    }

    public DateTime Date
    {
        get
        {
            return date;
        }
        set
        {
            date = value;
        }
    }

    public string Note
    {
        get
        {
            return note;
        }
        set
        {
            note = value;
        }
    }

    public string PayTo
    {
        get
        {
            return payTo;
        }
        set
        {
            payTo = value;
        }
    }

    public int CheckNumber
    {
        get
        {
            return checkNumber;
        }
        set
        {
            checkNumber = value;
        }
    }
}
