using System;
using System.Collections.Generic;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    [Collection("Portfolio files")]
    public class Metro2Tests
    {
        static readonly DateTime March = new DateTime(2024, 3, 1), MarchEnd = new DateTime(2024, 3, 31);

        static Lender NewLender(IPortfolioAccess portfolio)
        {
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending", M2IDNumber = "LENDER0001", EquifaxID = "EQ12345", ExperianID = "EX123", TransUnionID = "TU12345", InnovisID = "IN12345", ServicePhone = "555-123-4567" };
            portfolio.Write(lender);
            return lender;
        }

        /// <summary>
        /// A loan with its borrower, schedule, one rate and the ledger, principal and amount-due
        /// transactions the calculator books: 10,000 lent on 15 January, then payments due and paid
        /// on the 15th of each month.
        /// </summary>
        static Loan AddReportedLoan(IPortfolioAccess portfolio, Lender lender, string accountNumber, ScheduleTypes schedule, double payment, DateTime[] paid, DateTime[] unpaid = null)
        {
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee", SSN = "123-45-6789", IsSSN = true, DOB = new DateTime(1980, 5, 6), DayPhone = "(555) 987-6543", MailingAddress = "1 Main St", MailingCity = "Springfield", M2StateCode = "IL", MailingPostalCode = "62701", M2AddressIndicator = "Y", M2ResidenceCode = "O" };
            portfolio.Write(borrower);
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = accountNumber, LoanType = LoanType.Amortized, Closed = LoanClosedStatuses.Open, OriginationDate = new DateTime(2024, 1, 15), NextPaymentDue = new DateTime(2024, 4, 15), CalculationDate = MarchEnd, M2PortfolioType = "I", M2AccountType = "00" };
            portfolio.Write(loan);
            portfolio.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true, M2ECOACode = "1" });
            portfolio.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 6, InterestType = LoanInterestTypes.AnnualRate, FirstInstance = loan.OriginationDate });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = payment, ScheduleType = schedule, FirstInstance = new DateTime(2024, 2, 15), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });

            long number = 0;
            var accounts = new Dictionary<AccountType, Guid>();
            var balances = new Dictionary<AccountType, double>();
            void Book(AccountType type, DateTime date, double amount, RecordID source)
            {
                if (!accounts.ContainsKey(type))
                {
                    accounts[type] = Guid.NewGuid();
                    balances[type] = 0;
                    portfolio.Write(new LoanAccount { AccountID = accounts[type], LoanID = loan.LoanID, AccountType = type });
                }
                balances[type] += amount;
                portfolio.Write(new LoanTransaction { TransactionID = Guid.NewGuid(), AccountID = accounts[type], Amount = amount, AccountBalance = balances[type], TransactionDate = date, SourceRecordType = source, TransactionSortableNumber = ++number });
            }
            Book(AccountType.Principal, loan.OriginationDate, 10000, RecordID.Loan);
            Book(AccountType.Ledger, loan.OriginationDate, 10000, RecordID.Loan);
            foreach (var date in paid)
            {
                Book(AccountType.AmountDue, date, payment, RecordID.LoanPaymentSetting);
                portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = payment });
                Book(AccountType.AmountDue, date, -payment, RecordID.Payment);
                Book(AccountType.Ledger, date, -payment, RecordID.Payment);
                Book(AccountType.Principal, date, -payment, RecordID.Payment);
            }
            foreach (var date in unpaid ?? new DateTime[0])
                Book(AccountType.AmountDue, date, payment, RecordID.LoanPaymentSetting);
            return loan;
        }

        [Fact]
        public void OneLoanIsWrittenFieldByFieldBetweenHeaderAndTrailer()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("metro2.mlp3");
                var lender = NewLender(portfolio);
                var loan = AddReportedLoan(portfolio, lender, "A 1", ScheduleTypes.Monthly, 250, new[] { new DateTime(2024, 2, 15), new DateTime(2024, 3, 15) });
                loan.M2BoughtFrom = "Old Bank";
                loan.M2SecondaryAgencyCode = "01";
                loan.M2MortgageID = "MID-7";
                portfolio.Write(loan);

                var export = new Metro2ReportBuilder();
                var records = export.GenerateM2Records(portfolio, lender, March, MarchEnd, true, out List<string> skipped);
                Assert.Empty(skipped);
                var lines = export.GenerateM2FileContents(records, lender).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                Assert.Equal(3, lines.Length);

                string header = lines[0];
                Assert.Equal(426, header.Length);
                Assert.StartsWith("0426HEADER", header);
                Assert.Equal("IN12345   EQ12345   EX123TU12345   ", header.Substring(12, 35));
                Assert.Equal("03312024", header.Substring(47, 8));

                // Base segment (426) + bought/sold (K2, 34) + mortgage (K3, 40).
                string record = lines[1];
                Assert.Equal(500, record.Length);
                Field(record, 1, 4, "0500");
                Field(record, 5, 5, "1");
                Field(record, 21, 40, "LENDER0001".PadRight(20));
                Field(record, 43, 72, "A1".PadRight(30));
                Field(record, 73, 75, "I00");
                Field(record, 76, 83, "01152024");
                Field(record, 93, 101, "000010000");
                Field(record, 102, 105, "012M");
                Field(record, 106, 114, "000000250");
                Field(record, 115, 123, "000000250");
                Field(record, 124, 126, "11 ");
                Field(record, 127, 150, "0" + new string('B', 23));
                Field(record, 155, 163, "000009500");
                Field(record, 164, 172, "000000000");
                Field(record, 182, 189, "03312024");
                Field(record, 206, 214, "03152024F");
                Field(record, 231, 257, "1" + "Lee".PadRight(25) + "A");
                Field(record, 298, 325, "123456789" + "05061980" + "5559876543" + "1");
                Field(record, 414, 426, "IL62701    YO");
                Field(record, 427, 436, "K21Old Ban");
                Field(record, 461, 466, "K301  ");

                // The trailer counts: one record, status 11 once, one K2 and one K3 segment, one SSN.
                string trailer = lines[2];
                Assert.StartsWith("0426TRAILER", trailer);
                Assert.Equal("000000001", trailer.Substring(11, 9));
                Assert.Equal("000000001", trailer.Substring(11 + 9 * 8, 9));
                Assert.Equal("000000001", trailer.Substring(11 + 9 * 31, 9));
                Assert.Equal("000000001", trailer.Substring(11 + 9 * 32, 9));
                Assert.Equal("000000001", trailer.Substring(11 + 9 * 35, 9));

                // Saved: the borrower's new-consumer change was reported and is cleared.
                var borrower = portfolio.Read<Borrower>(portfolio.Matches<LoanBorrowerSetting>(s => s.LoanID == loan.LoanID).Single().BorrowerID);
                Assert.Equal(Metro2ConsumerChanges.New, borrower.M2ConsumerCurrentValues);
                Assert.Equal(Metro2ConsumerChanges.None, borrower.M2ConsumerPendingValues);
                portfolio.Close();
            }
        }

        static void Field(string record, int first, int last, string expected)
        {
            Assert.Equal(expected, record.Substring(first - 1, last - first + 1));
        }

        [Fact]
        public void BiweeklyTermsAndAChargedOffHistoryKeepTheirWidths()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("metro2b.mlp3");
                var lender = NewLender(portfolio);
                AddReportedLoan(portfolio, lender, "BW-1", ScheduleTypes.Biweekly, 100, new[] { new DateTime(2024, 2, 15) });
                var chargedOff = AddReportedLoan(portfolio, lender, "CO-1", ScheduleTypes.Monthly, 250, new[] { new DateTime(2024, 2, 15) });
                chargedOff.Closed = LoanClosedStatuses.Unsatisfied;
                chargedOff.ChargeOffAmount = 9750;
                chargedOff.ClosedDate = new DateTime(2024, 3, 20);
                portfolio.Write(chargedOff);

                var records = new Metro2ReportBuilder().GenerateM2Records(portfolio, lender, March, MarchEnd, false, out List<string> skipped);
                var biweekly = records.Single(r => r.Base.ConsumerAccountNumber == "BW-1").Base;
                Assert.Equal("B", biweekly.TermsFrequency);
                Assert.Equal(216, Math.Round(biweekly.ScheduledMonthlyPaymentAmount));

                var closed = records.Single(r => r.Base.ConsumerAccountNumber == "CO-1").Base;
                Assert.Equal("13", closed.AccountStatus);
                Assert.Equal("L", closed.PaymentRating);
                Assert.Equal(24, closed.PaymentHistoryProfile.Length);
                Assert.StartsWith("LL", closed.PaymentHistoryProfile);

                // Nothing paid since the first due on 15 February: at 1 May it is 75 days late.
                AddReportedLoan(portfolio, lender, "UN-1", ScheduleTypes.Monthly, 250, new DateTime[0], new[] { new DateTime(2024, 2, 15), new DateTime(2024, 3, 15), new DateTime(2024, 4, 15) });
                records = new Metro2ReportBuilder().GenerateM2Records(portfolio, lender, new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), false, out skipped);
                Assert.StartsWith("2", records.Single(r => r.Base.ConsumerAccountNumber == "UN-1").Base.PaymentHistoryProfile);
                portfolio.Close();
            }
        }

        [Fact]
        public void ALoanWithoutReportingDataIsSkippedAndNamed()
        {
            using (var files = new PortfolioFiles())
            {
                var portfolio = files.Open("metro2c.mlp3");
                var lender = NewLender(portfolio);
                var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "N-1", Closed = LoanClosedStatuses.Open, OriginationDate = new DateTime(2024, 1, 15) };
                portfolio.Write(loan);
                portfolio.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });

                var export = new Metro2ReportBuilder();
                var records = export.GenerateM2Records(portfolio, lender, March, MarchEnd, true, out List<string> skipped);
                Assert.Empty(records);
                Assert.Equal(new[] { "N-1" }, skipped);
                Assert.StartsWith("There are no loans to include", export.GenerateM2FileContents(records, lender));
                portfolio.Close();
            }
        }
    }
}
