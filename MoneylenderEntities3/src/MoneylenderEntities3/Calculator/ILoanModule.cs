using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    /// A generic interface allowing custom loan calculation modules to be loaded into a portfolio. The calculator module must also implement <see cref="NyxModularity.NyxIModule"/>
    /// so that it can be loaded from a DLL.
    /// A new instance will be instantiated for each portfolio, so it is okay for these modules to have state specific to each portfolio. They are responsible for managing
    /// that state through the <see cref="PreInitialize(LoanEvents, IPortfolioAccess, Loan)"/> and <see cref="Unload(LoanEvents, IPortfolioAccess)"/> methods. The 
    /// module is responsible for knowing the proper thread sync pattern when interacting with the core system, so the underlying core methods that may run in 
    /// background threads use standard sync patterns, while events that only occur in the foreground and are protected by a simple lock.
    /// </summary>
    public interface ILoanModule
    {
        /// <summary>
        /// Allows a database interaction to prepare for a future core performtransaction call. This interaction between the module and core are 
        /// synchronous and call back on the same thread, so locks are not required. This will be called immediately after <see cref="PerformTansaction(LoanEvents, DateTime)"/>
        /// </summary>
        /// <param name="LEvents">The event dispatcher for this database interaction. </param>
        /// <param name="Portfolio">The portfolio interface for reaching the database.</param>
        void PreInitialize(LoanEvents LEvents, IPortfolioAccess Portfolio, Loan ParentLoan);

        /// <summary>
        /// This is the main function for the loan module. It should generate all pending transactions for the specified date. There's no additional locking
        /// required, because this is in the core performtransaction stack and calls back synchonrously on the same thread.
        /// </summary>
        /// <param name="LEvents">The event dispatcher for this database interaction. </param>
        void PerformTansaction(LoanEvents LEvents, DateTime EffectiveDate);

        /// <summary>
        /// Unloads this module from this interaction. Should call the event dispatcher to unregister all event handlers.
        /// </summary>
        /// <param name="LEvents">The event dispatcher for this database interaction. </param>
        /// <param name="Portfolio">The portfolio interface for reaching the database.</param>
        void Unload(LoanEvents LEvents, IPortfolioAccess Portfolio);
        /// <summary>
        /// Generates a future loan state based on what is expected to occur by the provided date. This is an asynchronous routine, so it should check the types
        /// of events and only apply the future payment events. The state of <see cref="NextDate"/> should be updated appropriately.
        /// </summary>
        /// <param name="LEvents">The event dispatcher for this database interaction. </param>
        /// <param name="PayoffDate">The date upon which the future state will be quoted to.</param>
        void QuotePayoff(LoanEvents LEvents, DateTime AsOfDate, DateTime PayoffDate, LoanQuoteState LoanState);
        /// <summary>
        /// Allows the loan system to jump ahead to a certain date. Invoked after the loan has been initially setup.
        /// This routine should start calculating transactions at this start date. Internal loan calculations will have occoured since the initial 
        /// starting date.
        /// </summary>
        /// <param name="LEvents">The event dispatcher for this database interaction. </param>
        /// <param name="StartingDate">The date at which to start issuing events for this loan module.</param>
        void setStartingDate(LoanEvents LEvents, DateTime StartingDate, DateTime OriginalDate);
        /// <summary>
        /// The next best-effort date that this module will generate a transaction on.
        /// </summary>
        DateTime NextDate { get; }
    }
}
