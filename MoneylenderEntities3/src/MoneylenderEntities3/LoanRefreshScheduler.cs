/*
 * Keeps a portfolio's loans refreshed once a day on a background thread. Start launches
 * RefreshLoop, and Stop ends it. Each pass runs only when the portfolio's last calculation date is
 * before today. It then sends every open loan through a parallel pass. Each loan is either
 * recalculated or has its amount due refreshed, under a time limit, and failures go to a
 * per-portfolio log file. Subscribers get percent-complete reports through ProgressChanged, and
 * the loop sleeps until just after midnight before checking again.
 */
namespace MoneylenderEntities3
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;

    public class LoanRefreshScheduler
    {
        private bool stopRequested;
        private IPortfolioAccess portfolio;
        private ProgressChangedHandler progressChanged;
        private Semaphore logSemaphore;
        /// <summary>
        /// The add and remove accessors retry a compare-exchange until no other thread changed the
        /// delegate between the read and the write, so concurrent subscribers cannot drop each
        /// other's handlers.
        /// </summary>
        public event ProgressChangedHandler ProgressChanged
        {
            add
            {
                ProgressChangedHandler current = progressChanged;
                ProgressChangedHandler previous;
                do
                {
                    previous = current;
                    ProgressChangedHandler combined = (ProgressChangedHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref progressChanged, combined, previous);
                }
                while ((object)current != (object)previous);
            }
            remove
            {
                ProgressChangedHandler current = progressChanged;
                ProgressChangedHandler previous;
                do
                {
                    previous = current;
                    ProgressChangedHandler combined = (ProgressChangedHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref progressChanged, combined, previous);
                }
                while ((object)current != (object)previous);
            }
        }
        /// <summary>
        /// Limit on how long the pass waits for one loan's calculation or refresh before logging it
        /// as hung and moving on.
        /// </summary>
        private int loanTimeoutMilliseconds = 60000;
        public LoanRefreshScheduler(IPortfolioAccess portfolioAccess)
        {
            portfolio = portfolioAccess;
        }

        public void Start()
        {
            // Stopping first ensures a restart never leaves two refresh threads running against
            // the same portfolio.
            Stop();
            stopRequested = false;
            // A background thread, so its sleep until the next day does not keep the program open.
            refreshThread = new Thread(RefreshLoop) { IsBackground = true };
            refreshThread.Start();
        }

        public void Stop()
        {
            stopRequested = true;
            if (refreshThread != null && refreshThread.IsAlive)
            {
                refreshThread.Abort();
            }
            refreshThread = null;
            // Reporting 0 with running false tells subscribers the scheduler is idle.
            progressChanged?.Invoke(0, false);
        }
        private void RefreshLoop()
        {
            while (true)
            {
                DateTime now = DateTime.Today;
                // If the portfolio was already calculated today, the pass is skipped and the loop
                // goes straight to its save and sleep steps.
                if (portfolio.PortfolioSettings.LastCalculation < now)
                {
                    DateTime horizonDate = Evlatia.Common.LaterOf(now, now.AddDays(portfolio.PortfolioSettings.DaysUntilCalculationHorizon));
                    if (portfolio.ConnectionState != PortfolioConnectionStates.Open)
                    {
                        return;
                    }
                    var loans = portfolio.Read<Records.Loan>().OrderBy(loan => loan.AccountNumber);
                    // When there are no loans, the parallel body never runs, so the later division
                    // by count cannot meet a zero.
                    int count = loans.Count();
                    int processed = 0;
                    FileBasedPortfolio portfolioFile = portfolio as FileBasedPortfolio;
                    string logPath = portfolioFile.FileName.Replace(".mlp3", "_refresh_errors.log");
                    logPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Moneylender Portfolios\\" + logPath;
                    // Created with no free slots and then released once, the semaphore holds a
                    // single permit, so only one thread appends to the log at a time.
                    logSemaphore = new Semaphore(0, 50); logSemaphore.Release();

                    Parallel.ForEach(loans, loan =>
                   {
                       // The counter rises before the skip checks, so stopped, disconnected and
                       // closed loans still move the percentage forward. For example, 3 of 8
                       // processed gives 3*100/8 = 37 in integer division.
                       Interlocked.Increment(ref processed);
                       if (stopRequested)
                       {
                           return;
                       }
                       if (portfolio.ConnectionState != PortfolioConnectionStates.Open)
                       {
                           return;
                       }
                       if (loan.Closed != LoanClosedStatuses.Open)
                       {
                           return;
                       }
                       progressChanged?.Invoke((int)Math.Min(100.0, processed * 100 / count), true);
                       // Loans calculated short of the horizon get a full calculation, and the
                       // rest only get their amount due refreshed.
                       if (loan.CalculatedThrough < horizonDate)
                       {
                           DateTime calculationDate = Evlatia.Common.EarlierOf(portfolio.PortfolioSettings.LastCalculation, loan.CalculatedThrough);
                           // Wait returns false if the task is still running after the timeout.
                           // The task is not cancelled, but the pass no longer waits for it.
                           if (!Task.Run(() =>
                           {
                               try
                               {
                                   portfolio.calculateLoan(loan.LoanID, calculationDate);
                               }
                               catch (Exception ex)
                               {
                                   AppendToLog(logPath, DateTime.Now.ToString() + "Calculation error on loan " + loan.AccountNumber + " - " + loan.LoanID + " for date " + calculationDate.ToShortDateString() + ": " + ex.Message);
                               }
                           }).Wait(loanTimeoutMilliseconds))
                           {
                               AppendToLog(logPath, DateTime.Now.ToString() + "Calculation hung on loan " + loan.AccountNumber + " - " + loan.LoanID + " for date " + calculationDate.ToShortDateString());
                           }
                       }
                       else
                       {
                           if (!Task.Run(() =>
                           {
                               try
                               {
                                   portfolio.refreshAmountDue(loan.LoanID);
                               }
                               catch (Exception ex)
                               {
                                   AppendToLog(logPath, DateTime.Now.ToString() + "Refresh error on loan " + loan.AccountNumber + " - " + loan.LoanID + ": " + ex.Message);
                               }
                           }).Wait(loanTimeoutMilliseconds))
                           {
                               AppendToLog(logPath, DateTime.Now.ToString() + "Refresh hung on loan " + loan.AccountNumber + " - " + loan.LoanID);
                           }
                       }



                   });
                }

                // Runs after every check, including days with no pass, to mark the scheduler idle.
                progressChanged?.Invoke(0, false);
                // A stopped pass leaves the day to be calculated again.
                if (portfolio.ConnectionState != PortfolioConnectionStates.Open || stopRequested)
                {
                    return;
                }
                // Update portfolio last calculation date
                portfolio.PortfolioSettings.LastCalculation = now;
                // Assigning the settings back goes through the property setter, so whatever that
                // setter does with the changed date takes place.
                portfolio.PortfolioSettings = portfolio.PortfolioSettings;
                DateTime nextRun = DateTime.Today;
                nextRun = nextRun.AddDays(1);
                TimeSpan nextRunspan = nextRun.Subtract(DateTime.Now);
                nextRunspan += TimeSpan.FromMinutes(5);
                // The sleep lasts until five minutes after the coming midnight. At 22:00 it is 2
                // hours plus 5 minutes, so DateTime.Today has moved on when the loop checks again.
                Thread.Sleep(nextRunspan);
            }
        }

        /// <summary>
        /// Log writes are serialized by the semaphore, and a failed write is dropped so it cannot
        /// end the loan's task.
        /// </summary>
        private void AppendToLog(string path, string line)
        {
            logSemaphore.WaitOne();
            try
            {

                File.AppendAllText(path, line + "\r\n");
            }
            catch
            {
            }
            logSemaphore.Release();
        }

        private Thread refreshThread;
        /// <summary>
        /// Percent runs from 0 to 100 and is capped by Math.Min, and running is false only on the
        /// idle reports.
        /// </summary>
        public delegate void ProgressChangedHandler(int percent, bool running);
    }
}
