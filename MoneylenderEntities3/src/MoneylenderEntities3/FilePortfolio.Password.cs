using MineDex;

namespace MoneylenderEntities3
{
    /// <summary>
    /// The password that unlocks the portfolio file.
    /// </summary>
    public partial class FilePortfolio
    {
        /// <summary>
        /// From now on the open file is unlocked by the new password alone (its first user slot; the
        /// others are cleared). The records stay as they are, under the same file key.
        /// </summary>
        public void ChangePassword(string newPassword)
        {
            var nyx = (NyxDataFile)file;
            nyx.AddPasswordStorageData(0, nyx.UserID, newPassword);
            for (int slot = 1; slot < NyxDataFile.MAX_USERS; slot++)
                nyx.HidePasswordStorageData(slot);
            nyx.SavePasswordStorageData();
        }
    }
}
