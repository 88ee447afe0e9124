/*
 * Declares the contracts for a loan calculator. An engine exposes its modules, optional upfront
 * due dates, report support and an escrow charge for a date. Each module method except NextDate
 * takes the TransactionRecorder as an argument, so modules share whatever ledger the caller passes
 * in.
 */
using System;
using System.Collections.Generic;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Calculator
{
    public interface ILoanEngine
    {
        List<ILoanModule> Modules { get; }
        Boolean HasDueDates { get; } // return false if the This def of the loan does not support calculating due dates upfront
        List<DateTime> DueDates { get; }
        ReportSupport rpMod { get; }
        Double GetEscrowCharge(DateTime ForDate);
    }

    public interface ILoanModule
    {
        void Initialize(TransactionRecorder Ledger, IPortfolioAccess LTEngine, Loan DefinitionRecord);
        void PreInitialize(TransactionRecorder Ledger, IPortfolioAccess LTEngine, Loan DefinitionRecord);
        void setStartingDate(TransactionRecorder Ledger, DateTime DueDate, DateTime Starting);

        DateTime NextDate { get; }

        void PerformTansaction(TransactionRecorder Ledger, DateTime SourceEvent);

        void Unload(TransactionRecorder Ledger, IPortfolioAccess LTEngine);


        void QuotePayoff(TransactionRecorder Ledger, DateTime PayoffDate, DateTime StatementAsOf, ILoanPayment Payment);
    }

    /// <summary>
    /// Has no access modifier, so it is internal to this assembly, unlike the public interfaces
    /// above.
    /// </summary>
    interface IEscrowDueModule
    {
        Double CurrentEscrowCharge(DateTime ForDate);
    }
}
