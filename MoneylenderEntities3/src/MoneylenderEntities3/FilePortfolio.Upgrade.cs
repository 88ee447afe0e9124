using MineDex;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Bringing a portfolio file of the older format to the current one.
    /// </summary>
    public partial class FilePortfolio
    {
        private string upgradePassword;

        /// <summary>
        /// Copies every table of the open older-format file into a file of the current format under
        /// the new password, which takes the old file's place (MineDex's ReIndex); null, with the old
        /// file left as it was, when a record cannot be read.
        /// </summary>
        public DatabaseConfig OpenMemoryStream(string newPassword)
        {
            upgradePassword = newPassword;
            return DBFile.ReIndex(file, newPassword, file.UserID);
        }

        /// <summary>
        /// Opens the rewritten file in place of the old one (which ReIndex has closed).
        /// </summary>
        public void TriggerFdaUpgrade(DatabaseConfig upgraded)
        {
            var before = settingsBefore;
            file = null;
            Open(upgraded.FilePath);
            OpenActualFileWithPassword(upgradePassword);
            settingsBefore = before;
        }
    }
}
