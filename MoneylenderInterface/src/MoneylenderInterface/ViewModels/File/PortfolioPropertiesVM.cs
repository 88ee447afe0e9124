using System;
using System.IO;
using Evlatia;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.File
{
    /// <summary>
    /// What the PortfolioPropertiesDialog shows of the open portfolio: where it is, its size, how many
    /// records of the main kinds it holds, and when it was last backed up.
    /// </summary>
    public class PortfolioPropertiesVM
    {
        public PortfolioPropertiesVM(IPortfolioAccess data)
        {
            Location = data is FilePortfolio file ? file.GetFileName() : data.ToString();
            FileSize = data is FilePortfolio && System.IO.File.Exists(Location) ? new FileInfo(Location).Length.EngineeringSpace() : "";
            PortfolioType = data.PortfolioType.ToString();
            Loans = data.Count<Loan>();
            Borrowers = data.Count<Borrower>();
            Lenders = data.Count<Lender>();
            Payments = data.Count<Payment>();
            NetworkUsers = data.Count<NetworkUser>();
            SavedByVersion = data.PortfolioSettings.ApplicationVersion.ToString();
            LastBackup = data.PortfolioSettings.LastBackup == DateTime.MinValue ? "Never" : data.PortfolioSettings.LastBackup.ToString("g");
        }

        public string Location { get; }
        public string FileSize { get; }
        public string PortfolioType { get; }
        public long Loans { get; }
        public long Borrowers { get; }
        public long Lenders { get; }
        public long Payments { get; }
        public long NetworkUsers { get; }
        public string SavedByVersion { get; }
        public string LastBackup { get; }
    }
}
