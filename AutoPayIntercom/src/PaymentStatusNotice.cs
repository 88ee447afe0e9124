/*
 * Mutable record tying a notice Guid to a loan and an AutoPay item, with an amount and a date;
 * setters store values unchecked. IntercomSerializer does not register it, so its Serialize
 * returns null for this type.
 */
using System;

public class PaymentStatusNotice
{
    private Guid _NoticeID;

    private Guid _LoanID;

    private Guid _AutoPayItemID;

    /// <summary>
    /// A double, so cent values such as 0.10 are held as binary approximations.
    /// </summary>
    private double _Amount;

    private DateTime _Date;

    public Guid NoticeID
    {
        get
        {
            return _NoticeID;
        }
        set
        {
            _NoticeID = value;
        }
    }

    public Guid LoanID
    {
        get
        {
            return _LoanID;
        }
        set
        {
            _LoanID = value;
        }
    }

    public Guid AutoPayItemID
    {
        get
        {
            return _AutoPayItemID;
        }
        set
        {
            _AutoPayItemID = value;
        }
    }

    public double Amount
    {
        get
        {
            return _Amount;
        }
        set
        {
            _Amount = value;
        }
    }

    public DateTime Date
    {
        get
        {
            return _Date;
        }
        set
        {
            _Date = value;
        }
    }
}
