/*
 * Holds the descriptive values of one payment source as plain get/set properties over fields that
 * start with preset values: a type label, the owner, two display numbers, an account type and a
 * method object. No setter validates or changes its input, so null or empty strings are stored as
 * given.
 */
using AutoPayIntercom;
using Moneylender;
using System.Dynamic;

public class SamplePaymentSource
{
    private string sourceType = "Bank Account";
    private string ownerName = "Alex Example";
    private string firstDisplayNumber = "0000000000000000";
    private string secondDisplayNumber = "";
    private PaymentAccountType accountType = PaymentAccountType.BankAccount;
    /// <summary>
    /// Typed as object and given no initial value, so PaymentMethod returns null until something
    /// assigns it, and readers must cast it themselves.
    /// </summary>
    private object paymentMethod;
    public string SourceType
    {
        get
        {
            return sourceType;
        }
        set
        {
            sourceType = value;
        }
    }
    public string OwnerName
    {
        get
        {
            return ownerName;
        }
        set
        {
            ownerName = value;
        }
    }
    public string FirstDisplayNumber
    {
        get
        {
            return firstDisplayNumber;
        }
        set
        {
            firstDisplayNumber = value;
        }
    }
    public string SecondDisplayNumber
    {
        get
        {
            return secondDisplayNumber;
        }
        set
        {
            secondDisplayNumber = value;
        }
    }
    public object PaymentMethod
    {
        get
        {
            return paymentMethod;
        }
        set
        {
            paymentMethod = value;
        }
    }
    /// <summary>
    /// Stored separately from SourceType, so setting one leaves the other unchanged, and the label
    /// and enum can disagree.
    /// </summary>
    public PaymentAccountType AccountType
    {
        get
        {
            return accountType;
        }
        set
        {
            accountType = value;
        }
    }
}
