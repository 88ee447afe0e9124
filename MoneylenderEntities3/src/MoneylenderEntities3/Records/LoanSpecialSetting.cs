/*
 * Holds the special-handling setting of a loan, indexed uniquely by LoanID. It covers forbearance,
 * reinstatement, how interest and escrow are treated, and a ReturnToNormalDate. ToString
 * summarises the setting by choosing a single description in priority order.
 */
using System;
using System.Linq;
using MineDex;
namespace MoneylenderEntities3.Records
{
    public class LoanSpecialSetting
    {

        private System.Guid mySpecialID;
        [FieldAttribute(MineDex.FieldTypes.PrimaryKey)]
        public Guid SpecialID
        {
            get { return mySpecialID; }
            set { mySpecialID = value; }
        }

        private System.Guid myLoanID;
        /// <summary>
        /// The Unique index allows at most one special setting per loan.
        /// </summary>
        [FieldAttribute(MineDex.FieldTypes.Guid, IndexType = MineDex.IndexTypes.Unique)]
        public Guid LoanID
        {
            get { return myLoanID; }
            set { myLoanID = value; }
        }

        private SpecialMarker mySpecialType;
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public SpecialMarker SpecialType
        {
            get { return mySpecialType; }
            set { mySpecialType = value; }
        }

        private System.DateTime myReturnToNormalDate;
        public DateTime ReturnToNormalDate
        {
            get { return myReturnToNormalDate; }
            set { myReturnToNormalDate = value; }
        }

        private bool myForbearance;
        public Boolean Forbearance
        {
            get { return myForbearance; }
            set { myForbearance = value; }
        }

        /// <summary>
        /// Appears in the ToString text only when Forbearance is true.
        /// </summary>
        private System.DateTime myForbearanceBeginningDate;
        public DateTime ForbearanceBeginningDate
        {
            get { return myForbearanceBeginningDate; }
            set { myForbearanceBeginningDate = value; }
        }

        /// <summary>
        /// ToString ignores this flag when Forbearance is also set.
        /// </summary>
        private bool myReinstateLoan;
        public bool ReinstateLoan
        {
            get { return myReinstateLoan; }
            set { myReinstateLoan = value; }
        }

        private SpecialInterestHandling myInterestHandling;
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public SpecialInterestHandling InterestHandling
        {
            get { return myInterestHandling; }
            set { myInterestHandling = value; }
        }

        private SpecialEscrowHandling myEscrowHandling;
        [FieldAttribute(MineDex.FieldTypes.UInt8)]
        public SpecialEscrowHandling EscrowHandling
        {
            get { return myEscrowHandling; }
            set { myEscrowHandling = value; }
        }

        public override string ToString()
        {
            string buildToString;

            // The text always starts with ReturnToNormalDate in the current culture's short date
            // format.
            buildToString = ReturnToNormalDate.ToShortDateString();
            // The branches are exclusive and checked in priority order: Forbearance wins over
            // ReinstateLoan, which wins over interest handling. With both flags true, only the
            // forbearance text appears.
            if (Forbearance)
            { buildToString = buildToString + " Forbearance from " +ForbearanceBeginningDate.ToShortDateString(); }
            else if (ReinstateLoan)
            { buildToString = buildToString + " Reinstate loan to good standing"; }
            else
            {
                // Only Capitalize and Waive add text. Any other InterestHandling value leaves just
                // the date, and EscrowHandling never affects the text.
                if (InterestHandling == SpecialInterestHandling.Capitalize)
                { buildToString = buildToString + " Capitalize interest"; }
                else if (InterestHandling == SpecialInterestHandling.Waive)
                { buildToString = buildToString + " Waive interest"; }
            }
            return buildToString;
        }
    }




}
