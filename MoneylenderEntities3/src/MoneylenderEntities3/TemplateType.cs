namespace MoneylenderEntities3
{
    /// <summary>
    /// Types of template templates
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(Evlatia.ValueConverters.EnumDescriptionTypeConverter))]
    public enum TemplateType: byte
    {
        /// <summary>
        /// The template is for printing a consumer Statement
        /// </summary>
        [System.ComponentModel.Description("Statement, Letter or Contract")]
        Statement = 1,
        /// <summary>
        /// The template is for printing a mailing coupon
        /// </summary>
        [System.ComponentModel.Description("Payment Voucher")]
        Coupon = 2,
        /// <summary>
        /// The template is for printing Checks
        /// </summary>
        [System.ComponentModel.Description("Printed Check")]
        Check = 3,
        /// <summary>
        /// The template is for printing mailing envelopes
        /// </summary>
        [System.ComponentModel.Description("Envelope")]
        Envelope = 4,
        /// <summary>
        /// The template is for printing labels
        /// </summary>
        [System.ComponentModel.Description("Labels")]
        Labels = 5,
        /// <summary>
        /// The template is a page header qritten at the start of a report listing
        /// </summary>
        [System.ComponentModel.Description("Report Header - Per-Loan")]
        ReportHeaderLoan = 6,
        /// <summary>
        /// The template is a page header qritten at the start of a report listing (Per Lender)
        /// </summary>
        [System.ComponentModel.Description("Report Header - Per-Lender")]
        ReportHeaderLender = 8,
        /// <summary>
        /// The template is a payoff quote
        /// </summary>
        [System.ComponentModel.Description("Payoff Quote")]
        PayoffQuote = 9,
        /// <summary>
        /// The template is a root template for escrow analyses
        /// </summary>
        [System.ComponentModel.Description("Escrow Analysis")]
        Escrow = 10,
        /// <summary>
        /// The template is for a USA IRS Form 1098 - Mortgage Interest document
        /// </summary>
        [System.ComponentModel.Description("USA-Form1098")]
        USAForm1098 = 41,
        /// <summary>
        /// The template is for a USA IRS Summary Form 1096
        /// </summary>
        [System.ComponentModel.Description("USA-Form1096")]
        USAForm1096 = 42
    }
}
