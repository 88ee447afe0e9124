using MoneylenderEntities3.Records;
using MineDex;
using System.Collections.Generic;

/// <summary>
/// Builds payment dates only; each later payment entry replaces earlier dates from its first
/// instance on.
/// </summary>
public class ProgressivePayment : PaymentScheduleManager
{
    public override List<ScheduledPayment> GetScheduledPayments()
    {
        List<ScheduledPayment> outS = new List<ScheduledPayment>();

        foreach (var p in paymentData)
        {
            for (var i = outS.Count - 1; i >= 0; i--) //if past sublans overwrite, remove. dates should be in order
            {
                // Assumes dates are ascending, so removing every date on or after the new entry's
                // start leaves only the earlier part.
                if (outS[i].Date >= p.FirstInstance) outS.RemoveAt(i);
            }

            var paymentDates = Evlatia.Scheduling.ScheduleManager.CalculateSchedule(p);

            foreach (var pay in paymentDates)
            {
                var sub = new ScheduledPayment
                {
                    Date = pay
                };
                sub.Amount = 0; // this can never be set since it's data could change throughout the lifetime of the loan.
                outS.Add(sub);

            }


        }
        return outS;
    }
}
