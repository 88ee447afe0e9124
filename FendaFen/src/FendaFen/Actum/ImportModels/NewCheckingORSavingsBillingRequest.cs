using System;
using System.Linq;

namespace FendaFen.Actum.ImportModels
{
    /// <summary>
    /// Field values for one billing post. The stated lengths are not checked here, so longer values
    /// are sent as given.
    /// </summary>
    public class NewCheckingORSavingsBillingRequest
    {
        /// <summary>
        /// Your Actum merchant account number.
        /// Length: 15 characters
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// Your subaccount to use.
        /// Length: 15 characters
        /// </summary>
        public string SubID { get; set; }

        #region Customer Info

        /// <summary>
        /// The subscriber's name.
        /// Length: 40 characters
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// The subscriber's company name.
        /// Length: 40 characters
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// The subscriber's email address.
        /// Length: 50 characters
        /// </summary>
        public string CustomerEmail { get; set; }

        /// <summary>
        /// The street address for the subscriber's billing address.
        /// Length: 30 characters
        /// </summary>
        public string CustomerAddress1 { get; set; }

        /// <summary>
        /// The subscriber's Address line 2.
        /// Length: 30 characters
        /// </summary>
        public string CustomerAddress2 { get; set; }

        /// <summary>
        /// The subscriber's city.
        /// Length: 20 characters
        /// </summary>
        public string CustomerCity { get; set; }

        /// <summary>
        /// The state for the subscriber's billing address, must be two letters.
        /// Length: 2 characters
        /// </summary>
        public string CustomerState { get; set; }

        /// <summary>
        /// The zip code for the subscriber's billing address.
        /// Length: 12 characters
        /// </summary>
        public string CustomerZip { get; set; }

        /// <summary>
        /// The subscriber's phone with no dashes.
        /// Length: 15 characters
        /// </summary>
        public string CustomerPhone { get; set; }

        /// <summary>
        /// The social security number of the subscriber. 
        /// For re-valuation purposes SSN is required.
        /// Actum supports SSN with or without dashes.
        /// Length: 11 characters
        /// </summary>
        public string CustomerSSN { get; set; }

        /// <summary>
        /// The date of birth of the subscriber. 
        /// For re-valuation purposes it is recommended you submit this field.
        /// Length: 10 characters
        /// </summary>
        public string BirthDate { get; set; }

        #endregion

        #region Check Info

        /// <summary>
        /// When true customerAccountType is a Checking account.
        /// </summary>
        public bool IsChecking { get; set; }

        /// <summary>
        /// The subscriber's checking or savings account number.
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// The subscriber's 9 digit bank ABA Routing Number.
        /// </summary>
        public string RoutingNumber { get; set; }

        #endregion
        #region ST Reccurring Fields

        /// <summary>
        /// The amount of the initial billing, sent with two decimals.
        /// </summary>
        public decimal InitialAmount { get; set; }

        /// <summary>
        /// The amount of each recurring billing, sent with two decimals.
        /// </summary>
        public decimal RecurringAmount { get; set; }

        /// <summary>
        /// The frequency of the recurring tickets.
        /// </summary>
        public BillingCycle BillingCycle { get; set; }

        /// <summary>
        /// The days the merchant would like to wait after the authorization of the initial ticket for the start of the recurring ticket. 
        /// </summary>
        public int DaysUntilRecur { get; set; }

        /// <summary>
        /// The number of tickets the merchant would like to create.
        /// </summary>
        public int MaxNumberBillings { get; set; } = -1;

        #endregion

        #region Miscellaneous Fields

        /// <summary>
        /// The I.P. Address of the subscriber from which the billing is to be submitted.
        /// Length: 15 characters
        /// </summary>
        public string ClientIPAddress { get; set; }

        /// <summary>
        /// A merchant defined unique identifier such as an order number or a purchase number.
        /// Length: 25 characters
        /// </summary>
        public string MerchantOrderNumber { get; set; }

        /// <summary>
        /// Actum gives merchants the ability to yield different behavior based on the action code sent with the request.
        /// Even though the following list are those most widely used, custom action codes can be created for merchants with special needs. 
        /// They are often used to determine special tracking features and special pricing.
        /// "A" - Preauthorize the transaction with no plan to perform a completion later.
        /// "C" - Authorize a normal ticket transaction.
        /// "E" - Check, but not debit.
        /// "F" - Preauthorize the transaction and plan to complete it later.
        /// </summary>
        public string ActionCode { get; set; } = "";

        /// <summary>
        /// When true the billing is sent as a credit instead of a normal billing.
        /// </summary>
        public bool IsCredit { get; set; }
        /// <summary>
        /// Used by some merchants to indicate special processing conditions.
        /// </summary>
        public TransactionModifier TransactionModifier { get; set; }

        /// <summary>
        /// Specifies an alternative initial ticket charge date for merchant's wanting to break away from the business rules in place on their account.
        /// </summary>
        public DateTime FutureDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Attaches a retry fee to an NSF ticket.
        /// </summary>
        public decimal RetryFeeAmount { get; set; }

        /// <summary>
        /// You may attach an idempotency ID with a request to Actum. 
        /// Do this to prevent a ticket from being created in multiple environments for the same customer. 
        /// This functionality works best when an idempotency ID is created by the merchant, based on a Customer Unique ID or some other identifier.
        /// </summary>
        public string IdempotenceID { get; set; }

        #endregion

    }
}
