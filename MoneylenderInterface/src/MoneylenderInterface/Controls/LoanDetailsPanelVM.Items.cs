/*
 * Defines the row objects that the loan details panel view model uses for borrowers and lenders.
 * Each row returns its Display string from ToString, so a list bound to these rows shows that
 * text. LenderItem also holds the lender's IDs, the Lender entity, its per-loan LoanLenderSetting
 * and a primary flag.
 */
using MoneylenderEntities3.Records;
using System;
using System.Windows;

namespace MoneylenderInterface.Controls
{
    public partial class LoanDetailsPanelVM : BaseObject
    {
        public partial class BorrowerItem : BaseObject
        {
            public string Display
            {
                get { return this._DisplayText; }
                set { this._DisplayText = value; }
            }

            /// <summary>
            /// Returns Display, so a control that renders items through ToString shows the stored
            /// text. If Display was never set, this returns null.
            /// </summary>
            public override string ToString()
            {
                return this.Display;
            }
        }

        public class LenderItem : BaseObject
        {
            #region Variables
            private Guid _LenderID;
            private Guid _LenderSettingID;
            private LoanLenderSetting _LenderSetting;
            private Lender _Lender;
            private bool _IsPrimary;
            private string _Display;
            #endregion

            #region Properties

            public Guid LenderID
            {
                get { return this._LenderID; }
                set { this._LenderID = value; }
            }

            public Guid LenderSettingID
            {
                get { return this._LenderSettingID; }
                set { this._LenderSettingID = value; }
            }

            public LoanLenderSetting LenderSetting
            {
                get { return this._LenderSetting; }
                set { this._LenderSetting = value; }
            }

            public Lender Lender
            {
                get { return this._Lender; }
                set { this._Lender = value; }
            }

            public bool IsPrimary
            {
                get { return this._IsPrimary; }
                // Only IsPrimary goes through the base class's SetConditionalProperty. The other
                // setters just store the value.
                set { this.SetConditionalProperty(() => this.IsPrimary, ref this._IsPrimary, value); }
            }

            public string Display
            {
                get { return this._Display; }
                set { this._Display = value; }
            }

            public string StartingDate
            {
                get
                {
                    // DateTime.MinValue marks an unset start, which is shown as "From Beginning".
                    // Any other date is formatted with the current culture's short date pattern.
                    // LenderSetting must be assigned before this is read.
                    return this.LenderSetting.InterestBegins == DateTime.MinValue ? "From Beginning" : this.LenderSetting.InterestBegins.ToShortDateString();
                }
            }
            #endregion

            public override string ToString()
            {
                return this.Display;
            }
        }
    }
}
