/*
 * Builds the loan's payment dates with zero amounts from its payment settings, taken in order.
 * Each setting first drops the dates already gathered on or after its FirstInstance, then appends
 * all of its own dates, so a later setting replaces earlier ones from its start onward.
 */
using Evlatia.Scheduling;
using MoneylenderEntities3.Records;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
    /// <summary>
    /// Generates zero-amount scheduled payments from the loan's payment settings.
    /// </summary>
    public class PaymentDateGeneratorModule : PaymentDateGenerator
    {
        public override List<ScheduledPayment> GetScheduledPayments()
        {
            List<ScheduledPayment> ret = new List<ScheduledPayment>();
            foreach (LoanPaymentSetting lps in LoanPaymentSettings)
            {
                for (int ndx = ret.Count - 1; ndx >= 0; ndx--)
                    if (ret[ndx].Date >= lps.FirstInstance) ret.RemoveAt(ndx);

                foreach (DateTime d in ScheduleManager.GetAllDateTimes(lps))
                {
                    ScheduledPayment sp = new ScheduledPayment() { Date = d };
                    sp.Amount = 0;
                    ret.Add(sp);
                }
            }

            return ret;
        }
    }
}
