using System;
using System.Linq;
using MoneylenderEntities3.Records;

/// <summary>
/// The rates of the selected index, and the index's removal.
/// </summary>
public partial class PrimeRateViewModel
{
    /// <summary>
    /// The selected index's rates, oldest first; none while no index is selected.
    /// </summary>
    private void LoadPrimeRates()
    {
        if (SelectedIndex == null)
        {
            PrimeRates = new PrimeRate[0];
            return;
        }
        Guid indexID = SelectedIndex.PrimeIndexID;
        PrimeRates = portfolioAccess.Matches<PrimeRate>(rate => rate.PrimeIndexID == indexID).OrderBy(rate => rate.EffectiveDate).ToArray();
    }

    /// <summary>
    /// An index that a loan's interest follows stays; any other goes, with its rates, once the user
    /// agrees.
    /// </summary>
    private void DoIndexDelete()
    {
        if (SelectedIndex == null) return;

        Guid indexID = SelectedIndex.PrimeIndexID;
        if (portfolioAccess.Matches<LoanInterestSetting>(setting => setting.PrimeIndexID == indexID).Any())
        {
            MoneylenderInterface.Common.ShowMessage("Loans use the index " + SelectedIndex.IndexName + ", so it cannot be deleted.");
            return;
        }
        if (!MoneylenderInterface.Common.GetAnswer("Are you sure you want to delete the index " + SelectedIndex.IndexName + " and all of its rates?", "Confirm Delete")) return;

        foreach (PrimeRate rate in PrimeRates)
            portfolioAccess.Delete(rate);
        portfolioAccess.Delete(SelectedIndex);
        LoadPrimeIndexes();
        SelectedIndex = null;
    }
}
