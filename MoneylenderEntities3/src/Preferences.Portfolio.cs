using System.Collections.Generic;
using MoneylenderEntities3;

/// <summary>
/// The portfolio settings under the names the portfolio settings window gives them.
/// </summary>
public partial class Preferences
{
    public CurrencyAlignment CurrencyAlign { get => CurrencyAlignment; set => CurrencyAlignment = value; }

    public Dictionary<string, double> CustomerFeeSchedule { get => FeeSchedule; set => FeeSchedule = value; }

    /// <summary>
    /// The certificate of the portfolio's secure web access (the API port): its store location
    /// (System.Security.Cryptography.X509Certificates.StoreLocation), store and subject.
    /// </summary>
    public byte StoreLocation { get => SslStoreOwner; set => SslStoreOwner = value; }

    public string StoreName { get => SslCertificateStore; set => SslCertificateStore = value; }

    public string Subject { get => SslCertificateName; set => SslCertificateName = value; }

    public int Port { get => ApiPort; set => ApiPort = value; }

    public partial class CustomField
    {
        public string Name { get => FieldName; set => FieldName = value; }

        public int Lines { get => DisplayHeight; set => DisplayHeight = value; }
    }
}
