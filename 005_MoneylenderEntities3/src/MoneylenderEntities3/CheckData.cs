using System;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The values printed on one check: the amount in figures and in words, its number and date,
    /// the payee and the note line.
    /// </summary>
    public class CheckData
    {
        public double Amount { get; set; }
        public string AmountText { get; set; }
        public int CheckNumber { get; set; }
        public DateTime Date { get; set; }
        public string Note { get; set; }
        public string PayTo { get; set; }
    }
}
