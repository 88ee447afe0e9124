/*
 * Moves the selected loans to a new maturity date by extending or adding payment schedules,
 * optionally moves or adds daily interest, and optionally sets a new interest rate from a chosen
 * date. The DoSomething command with parameter "set" asks for confirmation, then starts a
 * ProgressWorker that runs the worker overload of Set. For each loan, that overload reads the view
 * model's current inputs, writes changed or new payment and interest settings through Portfolio,
 * recalculates the loan and adds one tab-separated row to a report. Portfolio and SelectedLoans
 * must be assigned before the command runs. The report replaces Results only after every loan has
 * been processed.
 */
using Moneylender2;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Nyx.Data;
using Evlatia.Scheduling;
using MineDex;
using MoneylenderInterface;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// The properties are read again for each loan inside the loop, so a change made while the
    /// worker runs affects only the loans that remain.
    /// </summary>
    public class BulkMaturityToolVM : NotifyBase
    {
        /// <summary>
        /// Public field with no change notification; it must be assigned before the command runs,
        /// because the worker uses it for every read and write.
        /// </summary>
        public IPortfolioAccess Portfolio;

        private DateTime _newDate = DateTime.Today;
        private DateTime _stepDate = DateTime.Today;
        private double _newRate;
        private bool _changeRate = true;
        private List<Guid> _selectedLoans;
        /// <summary>
        /// Placeholder text shown until the first run replaces it with the report.
        /// </summary>
        private string _results = "Click \"Change Maturity\" to run the tool.  Results will be displayed here.";
        private bool _alwaysPaymentOnMaturity = true;
        private ProgressWorker _worker;
        private RelayCommand _set;
        private bool _moveDaily = true;

        public BulkMaturityToolVM()
        {

        }

        public DateTime NewMaturityDate
        {
            get
            {
                return _newDate;
            }
            set
            {
                SetNotifyPropertyAction(() => NewMaturityDate, ref _newDate, value);
            }
        }
        public DateTime InterestChangeDate
        {
            get
            {
                return _stepDate;
            }
            set
            {
                SetNotifyPropertyAction(() => InterestChangeDate, ref _stepDate, value);
            }
        }
        public double NewInterestRate
        {
            get
            {
                return _newRate;
            }
            set
            {
                SetNotifyPropertyAction(() => NewInterestRate, ref _newRate, value);
            }
        }
        public bool ChangeRate
        {
            get
            {
                return _changeRate;
            }
            set
            {
                SetNotifyPropertyAction(() => ChangeRate, ref _changeRate, value);
            }
        }
        public List<Guid> SelectedLoans
        {
            get
            {
                return _selectedLoans;
            }
            set
            {
                SetNotifyPropertyAction(() => SelectedLoans, ref _selectedLoans, value);
            }
        }
        public string Results
        {
            get
            {
                return _results;
            }
            set
            {
                SetNotifyPropertyAction(() => Results, ref _results, value);
            }
        }
        public bool AlwaysPaymentOnMaturityDate
        {
            get
            {
                return _alwaysPaymentOnMaturity;
            }
            set
            {
                SetNotifyPropertyAction(() => AlwaysPaymentOnMaturityDate, ref _alwaysPaymentOnMaturity, value);
            }
        }
        public ProgressWorker Worker
        {
            get
            {
                return _worker;
            }
            set
            {
                SetNotifyPropertyAction(() => Worker, ref _worker, value);
            }
        }
        public bool MoveDailyInterest
        {
            get
            {
                return _moveDaily;
            }
            set
            {
                SetNotifyPropertyAction(() => MoveDailyInterest, ref _moveDaily, value);
            }
        }

        public RelayCommand DoSomething
        {
            get
            {
                // The command is created on first access, and that same instance is returned
                // afterwards.
                if (_set == null)
                    _set = new RelayCommand(MainSetAct);

                return _set;
            }
        }

        private void MainSetAct(object param)
        {
            // The parameter is cast to string; only "set" starts the tool, other strings do
            // nothing, and a non-string parameter throws an InvalidCastException.
            switch ((string)param)
            {
                case "set":
                    Set();
                    break;
            }
        }

        private void Set()
        {
            // Declining the prompt returns before any worker is created; with 1 selected loan the
            // text says "loan", and with 2 or more it says "loans".
            if (!Common.GetConfirmation("Change the maturity on " + SelectedLoans.Count + " loan" + (SelectedLoans.Count == 1 ? "" : "s") + "?", "Confirm Delete"))
                return;

            // Hands the (sender, DoWorkEventArgs) overload of Set to the ProgressWorker as its
            // work handler, then starts it.
            Worker = new ProgressWorker(new DoWorkEventHandler(Set));
            Worker.Start();
        }


        private void Set(object sender, DoWorkEventArgs e)
        {
            // ReportProgress is called on this reference below, so the sender has to be a
            // BackgroundWorker or the loop fails on its first call.
            var worker = sender as BackgroundWorker;

            StringBuilder results = new StringBuilder();
            // Six columns, matching the order of the fields joined for each loan at the end of the
            // loop.
            results.AppendLine("Account\tPayment Status\tPayment1\tPayment2\tDaily Interest\tInterest");

            for (int i = 0; i < SelectedLoans.Count; i++)
            {
                // Progress is reported before each loan is processed, using integer division; with
                // 4 loans it reports 0, 25, 50 and 75.
                worker.ReportProgress(((i * 100) / SelectedLoans.Count));
                var loanId = SelectedLoans[i];
                LoanManager loanMgr = new LoanManager(Portfolio, loanId);

                string accountNumber = loanMgr.GetBaseSetting().AccountNumber;
                string feedbackPayment = "";
                string subsequentPayment = "";
                string additionalPayment = "";
                string feedbackInterest = "";
                string subsequentInterest = "";
                LoanPaymentSetting payment1 = null;
                LoanPaymentSetting payment2 = null;
                // The last entry is treated as the final payment and the entry before it as the
                // preceding schedule; a loan with one payment setting leaves payment2 null.
                if (loanMgr.GetPayments().Count > 0)
                    payment1 = loanMgr.GetPayments()[loanMgr.GetPayments().Count - 1];
                if (loanMgr.GetPayments().Count > 1)
                    payment2 = loanMgr.GetPayments()[loanMgr.GetPayments().Count - 2];

                // Deal with payment adjustment.
                if (payment1 == null)
                {
                    // Make new individual payment
                    var p = new LoanPaymentSetting { PaymentAmount = 1, FirstInstance = NewMaturityDate, LoanID = loanId, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 1, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Once };
                    // The added payment is a one-time fixed amount of 1 due on the new maturity
                    // date; the same record is built in each branch that adds a maturity payment.
                    Portfolio.Write(p);

                    feedbackPayment = "No Payment Settings";
                    subsequentPayment = "Added single payment on maturity date.";
                }
                else if (payment1.ScheduleType == ScheduleTypes.Once)
                {
                    // The final payment is one-time, and either nothing precedes it or the
                    // previous entry is also one-time, so a payment is added only when the final
                    // one falls before the new date.
                    if (payment2 == null || payment2.ScheduleType == ScheduleTypes.Once)
                    {
                        feedbackPayment = payment2 == null ? "One Payment Only" : "Individually Scheduled Payments";

                        // For example, a final payment due on or after the new maturity date
                        // leaves the schedule unchanged and adds nothing.
                        if (payment1.FirstInstance >= NewMaturityDate)
                            subsequentPayment = "Final payment already exceeds selected maturity date.";
                        else
                        {
                            // Make new individual payment
                            var p = new LoanPaymentSetting { PaymentAmount = 1, FirstInstance = NewMaturityDate, LoanID = loanId, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 1, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Once };
                            Portfolio.Write(p);

                            subsequentPayment = "Added single payment on new maturity date.";
                        }
                    }
                    else
                    {
                        // A one-time final payment after a recurring schedule is moved to the new
                        // maturity date unconditionally, so a new date earlier than its current
                        // one moves it earlier.
                        feedbackPayment = "Recurring Payment with Single End";

                        // Move first one to maturity date
                        payment1.FirstInstance = NewMaturityDate;
                        Portfolio.Write(payment1);
                        subsequentPayment = "Moved final payment to new maturity date.";

                        // if recurring needs extension, then extend it.
                        if (payment2.LastInstance < NewMaturityDate)
                        {
                            payment2.NoEnd = ScheduleEndTypes.EndingDate;
                            payment2.LastInstance = NewMaturityDate;
                            additionalPayment = "Extended recurring payment schedule.";
                            Portfolio.Write(payment2);
                        }
                        else
                            additionalPayment = "Recurring payment already extends to new maturity.";

                    }
                }
                else
                {
                    // The final setting is itself recurring, so its end is pushed out to the new
                    // maturity date when it ends sooner.
                    feedbackPayment = "Recurring Payment";
                    if (payment1.LastInstance < NewMaturityDate)
                    {
                        payment1.LastInstance = NewMaturityDate;
                        payment1.NoEnd = ScheduleEndTypes.EndingDate;
                        Portfolio.Write(payment1);
                        subsequentPayment = "Payment Extended";
                    }
                    else
                        subsequentPayment = "Payment Already Sufficient";

                    if (AlwaysPaymentOnMaturityDate)
                    {
                        // This checks the in-memory payment1, including any new LastInstance set
                        // above. The match is exact DateTime equality, and when no occurrence
                        // lands on the maturity date a one-time payment is added.
                        if (!ScheduleManager.GetOccurrences(payment1).Any(DR => DR == NewMaturityDate))
                        {
                            var p = new LoanPaymentSetting { PaymentAmount = 1, FirstInstance = NewMaturityDate, LoanID = loanId, NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 1, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Once };
                            Portfolio.Write(p);
                            additionalPayment = "Single Payment Added on Maturity";
                        }
                        else
                            additionalPayment = "Schedule Ends on Maturity";
                    }
                }

                // deal with interest.
                if (MoveDailyInterest)
                {
                    // interest1 is the last interest setting and interest2 the one before it,
                    // chosen the same way as the payment pair.
                    if (loanMgr.GetInterests().Any())
                    {
                        LoanInterestSetting interest1 = null;
                        LoanInterestSetting interest2 = null;
                        if (loanMgr.GetInterests().Count > 0)
                            interest1 = loanMgr.GetInterests()[loanMgr.GetInterests().Count - 1];
                        if (loanMgr.GetInterests().Count > 1)
                            interest2 = loanMgr.GetInterests()[loanMgr.GetInterests().Count - 2];

                        if (interest1 == null)
                        {
                            feedbackInterest = "Loan has no interest.";
                        }
                        else if (interest1.ScheduleType == ScheduleTypes.Daily && !interest1.FollowPaymentSchedule)
                        {
                            // is there a second one we can use?
                            if (interest2 != null && interest2.ScheduleType != ScheduleTypes.Daily && !interest2.FollowPaymentSchedule && interest2.ScheduleType != ScheduleTypes.Once)
                            {
                                // yes, we can shift the start date of the daily interest to the end of the last interest occurrence before the new maturity.
                                var occurrences = ScheduleManager.GetOccurrences(interest2, NewMaturityDate);
                                // The preceding recurring schedule is bounded by the new maturity
                                // date, and the last returned occurrence becomes the start of the
                                // daily interest; when there are none, nothing is written.
                                if (occurrences.Any())
                                {
                                    interest1.FirstInstance = occurrences.Last();
                                    Portfolio.Write(interest1);
                                    feedbackInterest = "Daily interest moved to " + interest1.FirstInstance.ToShortDateString();
                                }
                                else
                                    feedbackInterest = "Previous interest invalid or occurs after new maturity.";
                            }
                            else
                                feedbackInterest = "Previous interest daily, missing, uses payment schedule or occurs once.";
                        }
                        else if (!interest1.FollowPaymentSchedule && interest1.ScheduleType != ScheduleTypes.Once)
                        {
                            // else we'll need to end it.
                            var occurrences = ScheduleManager.GetOccurrences(interest1, NewMaturityDate);

                            // if we can end it.
                            if (occurrences.Any())
                            {
                                // create new daily interest starting at the last occurrence.
                                var n = new LoanInterestSetting();
                                // The new daily setting starts as a copy of the current schedule,
                                // so it keeps that schedule's rate and other fields; only this new
                                // record is written, and interest1 is left as it was.
                                Evlatia.Common.CopyProperties(interest1, n);
                                // A new record: the copied ID is cleared, or the write would
                                // overwrite the schedule it was copied from.
                                n.LoanInterestID = Guid.Empty;
                                n.ScheduleType = ScheduleTypes.Daily;

                                // For example, if a monthly schedule's last occurrence up to the
                                // maturity date is the 1st of that month, daily interest starts on
                                // that 1st.
                                n.FirstInstance = occurrences.Last();

                                Portfolio.Write(n);
                                feedbackInterest = "Daily interest created at " + n.FirstInstance.ToShortDateString();

                            }
                            else
                                feedbackInterest = "Current interest schedule has no dates prior to the new maturity.";
                        }
                        else
                        {
                            // Reached when the last interest setting follows the payment schedule,
                            // or is a one-time setting.
                            feedbackInterest = "Interest follows payment schedule or interest already daily.";
                        }
                    }
                    else
                        feedbackInterest = "Loan has no interest.";
                }
                else
                    feedbackInterest = "Not used.";

                // deal with rate change.
                if (ChangeRate)
                {
                    bool updated = false;
                    // Every setting whose FirstInstance equals the change date exactly gets the
                    // new rate; updated records whether any matched.
                    foreach (var interest in loanMgr.GetInterests().Where(D => D.FirstInstance == InterestChangeDate))
                    {
                        interest.Rate = NewInterestRate;
                        Portfolio.Write(interest);
                        updated = true;

                    }

                    // With settings starting on 1 January and 1 July and a change date of 1 April,
                    // the January setting is copied and starts on 1 April with the new rate; with
                    // a change date before every setting, the first one is copied.
                    if (!updated)
                    {
                        // We've met one of three conditions.
                        // 1. We're before the first interest - making the interest change indistinguishable from the first - in this case, change the first interest.
                        // 2. We're after the last interest - make a new interest leaving the last interest alone that keeps the original interest rate until that time.
                        // 3. We're somewhere in the middle - in this case leave the interest in its current state until this maturity date is over.
                        // Simplify:
                        //  1. Duplicate last interest that's before the interest rate change, or if we're before the first - the first interest.
                        //  2. Move new spawn to start at the first, otherwise the selected date.

                        LoanInterestSetting lastInterest = loanMgr.GetInterests().LastOrDefault(L => L.FirstInstance < InterestChangeDate);
                        // FirstOrDefault returns null only when the loan has no interest settings
                        // at all, which leads to the default monthly setting below.
                        if (lastInterest == null)
                            lastInterest = loanMgr.GetInterests().FirstOrDefault();

                        var newInterest = new LoanInterestSetting();

                        if (lastInterest != null)
                        {
                            Evlatia.Common.CopyProperties(lastInterest, newInterest);
                            // Clears the copied id so the write adds a separate setting, as in the
                            // daily-interest copy above.
                            newInterest.LoanInterestID = Guid.Empty;
                        }
                        else
                        {
                            // Without a setting to copy, the new one is built from defaults: it is
                            // tied to the loan's id, is monthly, has no end and has no additional
                            // fixed amount.
                            newInterest.LoanID = loanMgr.GetBaseSetting().LoanID;
                            newInterest.ScheduleType = ScheduleTypes.Monthly;
                            newInterest.NoEnd = ScheduleEndTypes.NoEnd;
                            newInterest.AdditionalFixedAmount = 0;
                        }

                        newInterest.FirstInstance = InterestChangeDate;
                        newInterest.Rate = NewInterestRate;

                        Portfolio.Write(newInterest);
                    }

                    // now apply the new rate to all later interests
                    foreach (var interest in loanMgr.GetInterests().Where(D => D.FirstInstance > InterestChangeDate))
                    {
                        interest.Rate = NewInterestRate;
                        Portfolio.Write(interest);
                    }

                    subsequentInterest = "Rates were updated.";

                }
                else
                    subsequentInterest = "Rate not changed.";

                // additionalPayment stays empty unless a branch set it, which leaves an empty
                // column in that row.
                results.AppendLine(accountNumber + "\t" + feedbackPayment + "\t" + subsequentPayment + "\t" + additionalPayment + "\t" + feedbackInterest + "\t" + subsequentInterest);

                // The loan is recalculated once, after all its payment and interest writes.
                Portfolio.calculateLoan(loanId);
            }

            // The report is assigned once, after the loop, replacing the placeholder or the
            // previous run's output.
            Results = results.ToString();
            // Progress is set back to 0 when the run ends.
            worker.ReportProgress(0);
        }
    }

    /// <summary>
    /// Interaction logic for BulkMaturityTool.xaml
    /// </summary>
    public partial class BulkMaturityTool : Window
    {
        public BulkMaturityTool()
        {
            InitializeComponent();
            Common.ConfigureBinding(ResultsText, System.Windows.Controls.TextBox.TextProperty, false);
        }
    }
}
