using System;
using System.Reflection;
using Microsoft.VisualBasic;
using Moneylender2;
using Moneylender2.Records;
using Xunit;

namespace Moneylender.Tests.Moneylender2
{
    public class LoanHelperTests
    {
        private static DateTime PaymentDate(Loan loan, int number)
        {
            MethodInfo paymentDate = typeof(Loan).GetMethod("PaymentDate", BindingFlags.Instance | BindingFlags.NonPublic);
            return (DateTime)paymentDate.Invoke(loan, new object[] { number });
        }

        [Fact]
        public void DueDatesFollowTheSchedule()
        {
            var loan = new Loan();
            loan["FirstPayment"] = new DateTime(2021, 1, 5);
            loan["PaymentFrequency"] = (byte)PaymentSchedules.Semimonthly;
            Assert.Equal(new DateTime(2021, 2, 20), PaymentDate(loan, 4));
            loan["FirstPayment"] = new DateTime(2021, 1, 31);
            loan["PaymentFrequency"] = (byte)PaymentSchedules.Monthly;
            Assert.Equal(new DateTime(2021, 2, 28), PaymentDate(loan, 2));
        }

        [Fact]
        public void PaymentIntervalStepsToTheSecondDueDate()
        {
            var loan = new Loan();
            loan["FirstPayment"] = new DateTime(2021, 3, 10);
            foreach (PaymentSchedules schedule in Enum.GetValues(typeof(PaymentSchedules)))
            {
                loan["PaymentFrequency"] = (byte)schedule;
                object[] interval = Globals.GetPaymentInterval(schedule);
                Assert.Equal(PaymentDate(loan, 2), DateAndTime.DateAdd((DateInterval)interval[1], (int)interval[0], new DateTime(2021, 3, 10)));
            }
        }

        [Theory]
        [InlineData(-1, LoanTypes.Fixed_Term, LoanStatuses.Current)]
        [InlineData(29, LoanTypes.Fixed_Term, LoanStatuses.Due)]
        [InlineData(30, LoanTypes.Fixed_Term, LoanStatuses.Late_30_Days)]
        [InlineData(209, LoanTypes.Fixed_Term, LoanStatuses.Late_180_Days)]
        [InlineData(210, LoanTypes.Fixed_Term, LoanStatuses.Severely_Late)]
        [InlineData(400, LoanTypes.Variable, LoanStatuses.Current)]
        public void DelinquencyIsRatedByDaysPastDue(int daysPastDue, LoanTypes loanType, LoanStatuses expected)
        {
            var due = new DateTime(2022, 6, 1);
            Assert.Equal(expected, Loan.GetStatus(due, due.AddDays(daysPastDue), loanType));
        }

        [Fact]
        public void NewPaymentIsDueOnTheNextPayment()
        {
            var loan = new Loan(3);
            loan["NextPayment"] = new DateTime(2022, 6, 1);
            loan["AmountDue"] = 312.5;
            LoanPayment payment = loan.NewPayment;
            Assert.Equal(new object[] { 3L, 312.5, new DateTime(2022, 6, 1) }, new[] { payment["LoanID"], payment["Amount"], payment["DateApplied"] });
        }
    }
}
