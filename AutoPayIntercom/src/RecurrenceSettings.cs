/*
 * Mutable schedule settings: an amount, first and next instance dates, a schedule type, a
 * pay-amount-due switch and an optional cap. IntercomSerializer registers this type. Setters keep
 * no relation between fields, so NextInstance may precede FirstInstance.
 */
using System;

public class RecurrenceSettings
{
    private double _Amount;

    private DateTime _FirstInstance;

    /// <summary>
    /// An unset DateTime reads as DateTime.MinValue, not null.
    /// </summary>
    private DateTime _NextInstance;

    private Evlatia.Scheduling.ScheduleTypes _ScheduleType;

    /// <summary>
    /// Held independently of Amount; setting it leaves Amount unchanged.
    /// </summary>
    private bool _PayAmountDue;

    /// <summary>
    /// Stored whatever IsCapped holds; the setter does not compare it with Amount.
    /// </summary>
    private double _CapAmount;

    private bool _IsCapped;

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

    public DateTime FirstInstance
    {
        get
        {
            return _FirstInstance;
        }
        set
        {
            _FirstInstance = value;
        }
    }

    public DateTime NextInstance
    {
        get
        {
            return _NextInstance;
        }
        set
        {
            _NextInstance = value;
        }
    }

    public Evlatia.Scheduling.ScheduleTypes ScheduleType
    {
        get
        {
            return _ScheduleType;
        }
        set
        {
            _ScheduleType = value;
        }
    }

    public bool PayAmountDue
    {
        get
        {
            return _PayAmountDue;
        }
        set
        {
            _PayAmountDue = value;
        }
    }

    public double CapAmount
    {
        get
        {
            return _CapAmount;
        }
        set
        {
            _CapAmount = value;
        }
    }

    public bool IsCapped
    {
        get
        {
            return _IsCapped;
        }
        set
        {
            _IsCapped = value;
        }
    }
}
