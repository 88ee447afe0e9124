/*
 * One row in a list of invalid Form 1098 values that a user corrects. The constructor records the
 * object and the reflected property that hold the bad value, and the ErrorRule that judges it.
 * Each change to NewValue reruns checkValid, which sets IsFixed and, when the value passes, writes
 * it into the record through the PropertyInfo and saves the record with the shared static
 * PortfolioAccess. A change of IsFixed raises the static FixedChanged event, which all instances
 * share, with the row as sender. PortfolioAccess must be assigned before any value can pass.
 */
using MoneylenderEntities3;
using Evlatia;
using System;
using System.Reflection;

public class IrsValidate : BindableViewModelBase
{
    public static IPortfolioAccess PortfolioAccess;

    public static event EventHandler FixedChanged;

    public IrsValidate()
    {
    }

    /// <summary>
    /// IsFixed and NewValue are assigned last, so Record, Property and Rule are already in place if
    /// setting NewValue runs checkValid. Any derived checkValid override runs from here, before the
    /// derived constructor body.
    /// </summary>
    public IrsValidate(string accountNumber, string description, object record, PropertyInfo property, MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule rule)
    {
        AccountNumber = accountNumber;
        Description = description;
        Record = record;
        Property = property;
        Rule = rule;
        IsFixed = false;
        NewValue = "";
    }

    private string description;
    /// <summary>
    /// Description of target record
    /// </summary>
    public string Description { get => description; set => description = value; }

    private object record;

    public object Record { get => record; set => record = value; }

    private PropertyInfo property;
    /// <summary>
    /// The property within the target record containing the invalid information.
    /// </summary>
    public PropertyInfo Property { get => property; set => property = value; }
    private MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule rule;

    public MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule Rule { get => rule; set => rule = value; }

    private string accountNumber;

    public string AccountNumber { get => accountNumber; set => accountNumber = value; }

    private string currentValue;

    /// <summary>
    /// The current (invalid) value
    /// </summary>
    public string CurrentValue { get => currentValue; set => currentValue = value; }

    public string Label { get => label; set => label = value; }

    /// <summary>
    /// The modified value; saved to the record once it is valid
    /// </summary>
    public string NewValue
    {
        get => newValue;
        set
        {
            // checkValid runs only when SetAndNotify reports a change, so assigning the same text
            // again does not save the record again.
            if (SetAndNotify(() => NewValue, ref newValue, value))
            {
                checkValid();
            }
        }
    }

    private string label;

    private string newValue;

    private bool overridden;

    public bool Overridden { get => overridden; set => SetAndNotify(() => Overridden, ref overridden, value); }

    /// <summary>
    /// Choose, and any rule not listed, returns without touching IsFixed. For the listed rules a
    /// passing value is stored exactly as typed, not in its normalized form.
    /// </summary>
    virtual protected void checkValid()
    {
        switch (Rule)
        {
            default:
                return;

            case MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.FixSSN:
                var ss = TextFunctions.NormalizeDigits(NewValue);
                if (ss.Length == 9)
                {
                    Property.SetValue(Record, NewValue);
                    PortfolioAccess.Write(Record);
                    IsFixed = true;
                }
                else if (Overridden && ss.Length == 0)
                {
                    IsFixed = true;
                }
                else
                {
                    IsFixed = false;
                }
                return;

            case MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.MissingOrInvalid:
                IsFixed = !string.IsNullOrEmpty(NewValue);
                if (IsFixed)
                {
                    Property.SetValue(Record, NewValue);
                    PortfolioAccess.Write(Record);
                }
                return;

            case MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.ChooseState:
                {
                    // The state counts as valid when Metro2Lists.StateCode returns a non-empty
                    // code for the entered text.
                    IsFixed = !string.IsNullOrEmpty(MoneylenderEntities3.Interop.Metro2.Metro2Lists.StateCode(NewValue));
                    if (IsFixed)
                    {
                        Property.SetValue(Record, NewValue);
                        PortfolioAccess.Write(Record);
                    }
                    return;
                }

            case MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.ZipCode:
                var zz = TextFunctions.NormalizeDigits(NewValue);
                // Five or nine characters after NormalizeDigits pass, matching a ZIP or ZIP+4
                // entry. Seven characters, for example, leave IsFixed false and the record
                // untouched.
                IsFixed = (zz.Length == 5 || zz.Length == 9);
                if (IsFixed)
                {
                    Property.SetValue(Record, NewValue);
                    PortfolioAccess.Write(Record);
                }
                return;

            case MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.Choose:
                return;
        }
    }

    private bool isFixed;
    
    public bool IsFixed
    {
        get => isFixed;
        set
        {
            // FixedChanged fires only when SetAndNotify reports a change, so setting false on a
            // row that is already unfixed raises nothing.
            if (SetAndNotify(() => IsFixed, ref isFixed, value))
            {
                if (FixedChanged != null)
                {
                    FixedChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
