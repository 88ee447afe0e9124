/*
 * Finds borrowers holding two or more open loans with the same servicing lender and, per lender,
 * marks every loan but the most recently originated as satisfied, tagging its latest payment as a
 * payoff. That routine runs as a BackgroundWorker handler and reports percentage progress through
 * its sender. ProgressWindowVM attaches such a handler, shows a modeless progress window bound to
 * itself, starts the worker, mirrors reported percentages into ProgressVal and closes the window
 * on completion. A one-line predicate matches a quick note against the note selected in DetailsVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;

using MoneylenderEntities3;
using MoneylenderInterface;
using AutoPayIntercom;
using Microsoft.Win32;
using System.ComponentModel;
using MoneylenderInterface.PayoffClosing;
using System.Xml.Serialization;
using MoneylenderEntities3.Records;
using Records = MoneylenderEntities3.Records;
using IRS_FIRE;
using MoneylenderInterface.Views;
using System.Data;
using System.Data.SqlClient;

namespace MoneylenderInterface
{
    public partial class MainVM
    {
        /// <summary>
        /// dev/test code for a user to mark the older open loans a borrower holds with the same lender as consolidated out
        /// </summary>
        private void Background_RefreshBalancesHandler(object sender, DoWorkEventArgs e)
        {
            // All borrowers are loaded up front so progress can be computed against a fixed total.
            Records.Borrower[] bList = data.Read<Records.Borrower>();

            // Progress is i * 100 / count with integer division, so with 4 borrowers it reports 0,
            // 25, 50 and 75. An empty list skips the loop, so the division never runs with a zero
            // count. ReportProgress needs WorkerReportsProgress enabled, as ProgressWindowVM sets
            // it.
            for (int i = 0; i < bList.Length; i++)
            {
                ((BackgroundWorker)sender).ReportProgress(i * 100 / bList.Count());

                Records.Borrower b = bList[i];

                Records.LoanBorrowerSetting[] llb = data.Matches<Records.LoanBorrowerSetting>(ll => ll.BorrowerID == b.BorrowerID);

                // Fewer than two loan links cannot produce two open loans, so the loans are not
                // read at all.
                if (llb.Length >= 2)
                {
                    List<Records.Loan> lList = new List<Records.Loan>();
                    foreach (var item in llb)
                    {
                        var l = data.Read<Records.Loan>(item.LoanID);
                        // Links whose loan cannot be read are skipped, as are loans not in the
                        // Open status.
                        if (l != null)
                        {
                            if (l.Closed == LoanClosedStatuses.Open)
                            {
                                lList.Add(l);
                            }
                        }
                    }

                    if (lList.Count >= 2)
                    {
                        Dictionary<Guid, List<Records.Loan>> pLoansDict = new Dictionary<Guid, List<Records.Loan>>();
                        foreach (var l in lList)
                        {
                            // Only the servicing lender is used for grouping, and loans without
                            // one are left out of every group and stay untouched.
                            var lenderSetting = data.FirstOrDefault<Records.LoanLenderSetting>(lls => lls.LoanID == l.LoanID && lls.IsServicingLender);
                            if (lenderSetting != null)
                            {
                                if (pLoansDict.ContainsKey(lenderSetting.LenderID))
                                    pLoansDict[lenderSetting.LenderID].Add(l);
                                else
                                {
                                    var ll = new List<Records.Loan>();
                                    ll.Add(l);
                                    pLoansDict.Add(lenderSetting.LenderID, ll);
                                }
                            }
                        }
                        foreach (var pl in pLoansDict.Keys)
                        {
                            var pLoans = pLoansDict[pl];
                            if (pLoans.Count >= 2)
                            {
                                // Ascending origination order puts the newest loan last. With
                                // loans A, B and C originated in that order, A and B are satisfied
                                // and C stays open.
                                pLoans = pLoans.OrderBy(p => p.OriginationDate).ToList();
                                var i2 = 0;
                                // Stopping at Count - 1 is what leaves the newest loan in each
                                // group open.
                                while (i2 < pLoans.Count - 1)
                                {
                                    pLoans[i2].Closed = LoanClosedStatuses.Satisfied;

                                    // Payments are sorted by date so that Last() is the most
                                    // recent one. A loan with no payments is still closed
                                    // and written, but gets no ClosedDate.
                                    var pp = data.Matches<Records.Payment>(p => p.LoanID == pLoans[i2].LoanID).OrderBy(p => p.PaymentDate).ToList();
                                    if (pp.Count > 0)
                                    {
                                        var p = pp.Last();
                                        pLoans[i2].ClosedDate = p.PaymentDate;

                                        // Only the latest payment is retyped, and it is written
                                        // separately from the loan.
                                        p.PaymentType = PaymentTypes.Payoff;
                                        data.Write(p);
                                    }
                                    // The post-increment writes the current loan before moving to
                                    // the next one.
                                    data.Write(pLoans[i2++]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by QuicknoteID alone and reads DetailsVM.SelectedNote, so a note must be
        /// selected when this is called.
        /// </summary>
        private bool findTemplatesToBeResetOnModifierNote(Records.QuickNote n) => n.QuicknoteID == DetailsVM.SelectedNote.QuicknoteID;

        public class ProgressWindowVM : PortfolioBase
        {
            public BackgroundWorker progressBackgroundWorker;
            public MoneylenderInterface.Views.Tools.ProgressWindow progressWindow;

            /// <summary>
            /// The constructor starts the work itself, so handlers, the progress flag and the
            /// initial range are all set before RunWorkerAsync, and the window is shown first so
            /// early progress has somewhere to appear.
            /// </summary>
            public ProgressWindowVM(MainWindow mWindow, DoWorkEventHandler dWorker)
            {
                // Init the progress window backgroundworker for the progress window
                progressBackgroundWorker = new BackgroundWorker();
                progressBackgroundWorker.RunWorkerCompleted += ProgressBackgroundWorker_RunWorkerCompleted;
                progressBackgroundWorker.ProgressChanged += ProgressBackgroundWorker_ProgressChanged;

                progressBackgroundWorker.DoWork += dWorker;

                progressBackgroundWorker.WorkerReportsProgress = true;

                ProgressMax = 100;
                ProgressVal = 0;

                // Show the modeless Progress window
                progressWindow = new MoneylenderInterface.Views.Tools.ProgressWindow();
                progressWindow.Owner = mWindow;
                // The window binds to ProgressMax and ProgressVal on this object.
                progressWindow.DataContext = this;
                progressWindow.Show();

                progressBackgroundWorker.RunWorkerAsync();
            }

            private int _progressMax;
            public int ProgressMax { get { return _progressMax; } set { DoPropertyValueChanged(() => ProgressMax, ref _progressMax, value); } }

            private int _progressVal;
            public int ProgressVal { get { return _progressVal; } set { DoPropertyValueChanged(() => ProgressVal, ref _progressVal, value); } }

            private void ProgressBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                // Reported percentages map one to one onto the 0 to 100 range set in the
                // constructor.
                ProgressVal = e.ProgressPercentage;
            }

            private void ProgressBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // This runs on success and on error alike. An exception from the work handler closes
                // the window and is then shown to the user.
                progressWindow.Close();
                // Only the error message is reported, and a successful run closes the window
                // silently.
                if (e.Error != null)
                    Common.ReportError("The operation did not finish: " + e.Error.Message);
            }
        }
    }
}
