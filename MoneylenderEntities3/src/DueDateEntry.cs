/*
 * Holds one scheduled amount with its due date and a sequence number as plain read/write
 * properties; nothing is computed or checked here.
 */
using MineDex;
using System;
using System.Data.SqlTypes;

public class DueDateEntry
{
    private double amount;
    /// <summary>
    /// Defaults to DateTime.MinValue until set, so an unset entry sorts before any real date.
    /// </summary>
    private DateTime dueDate;
    private int number;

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

    public DateTime DueDate
    {
        get
        {
            return dueDate;
        }
        set
        {
            dueDate = value;
        }
    }

    public int Number
    {
        get
        {
            return number;
        }
        set
        {
            number = value;
        }
    }
}
