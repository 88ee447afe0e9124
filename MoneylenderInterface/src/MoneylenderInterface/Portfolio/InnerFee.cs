using System;

namespace MoneylenderInterface.Portfolio
{
    /// <summary>
    /// One fee of the portfolio's customer fee schedule as the settings window edits it; the schedule
    /// lists them by name.
    /// </summary>
    public class InnerFee : IComparable<InnerFee>
    {
        public InnerFee(string feeName, double feeAmount)
        {
            FeeName = feeName;
            FeeAmount = feeAmount;
        }

        public string FeeName { get; set; }

        public double FeeAmount { get; set; }

        public int CompareTo(InnerFee other) => string.Compare(FeeName, other.FeeName, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// A certificate as the CertificateBrowser lists it.
    /// </summary>
    public class CertificateListViewItem
    {
        public string Subject { get; set; }

        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; set; }

        public override string ToString() => Subject;
    }
}
