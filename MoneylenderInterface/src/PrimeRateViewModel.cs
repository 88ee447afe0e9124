/*
 * A view model for keeping prime indexes and their dated rates in a portfolio store. The
 * constructor given an IPortfolioAccess loads the indexes. Selecting an index sets IndexSelected
 * and reloads the rates. One command sends string parameters to the new, edit and delete actions.
 * Each edit action opens a modal dialog owned by MyView on a copy of a record and writes that copy
 * back only when the dialog returns true. Each rate change records a date for its index in
 * IndexEdits.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.VariableInterest;
using Evlatia;
using MineDex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

public partial class PrimeRateViewModel : ModelObject
{
    #region Fields

    private IPortfolioAccess portfolioAccess;
    private PrimeIndex[] _PrimeIndexes;
    private PrimeIndex _SelectedIndex;
    private bool _IndexSelected;
    private PrimeRate[] _PrimeRates;
    private PrimeRate _SelectedRate;
    private bool _RateSelected;
    private DoStuff _DoSomething;
    private Window window;

    #endregion

    /// <summary>
    /// This constructor leaves portfolioAccess unset and loads nothing, so the loading and saving
    /// actions depend on the IPortfolioAccess constructor.
    /// </summary>
    public PrimeRateViewModel()
    {

    }

    public PrimeRateViewModel(IPortfolioAccess access)
    {
        this.portfolioAccess = access;
        this.LoadPrimeIndexes();
    }

    /// <summary>
    /// This window is passed as the owner of every edit dialog, so it should be set before any
    /// command runs.
    /// </summary>
    public Window MyView
    {
        get
        {
            return this.window;
        }
        set
        {
            this.window = value;
        }
    }

    private void LoadPrimeIndexes()
    {
        // The assignment goes through the property, so SetValue handles the new array instead of
        // the field being written directly.
        this.PrimeIndexes = this.portfolioAccess.Read<PrimeIndex>();
    }

    public PrimeIndex[] PrimeIndexes
    {
        get
        {
            return this._PrimeIndexes;
        }
        set
        {
            this.SetValue(() => this.PrimeIndexes, ref this._PrimeIndexes, value);
        }
    }

    public PrimeIndex SelectedIndex
    {
        get
        {
            return this._SelectedIndex;
        }
        set
        {
            this.SetValue(() => this.SelectedIndex, ref this._SelectedIndex, value);
            // IndexSelected is set after SetValue, so it reflects the new selection. The rates are
            // reloaded on every assignment, including null.
            this.IndexSelected = this.SelectedIndex != null;
            this.LoadPrimeRates();
        }
    }

    public bool IndexSelected
    {
        get
        {
            return this._IndexSelected;
        }
        set
        {
            this.SetValue(() => this.IndexSelected, ref this._IndexSelected, value);
        }
    }

    public PrimeRate[] PrimeRates
    {
        get
        {
            return this._PrimeRates;
        }
        set
        {
            this.SetValue(() => this.PrimeRates, ref this._PrimeRates, value);
        }
    }

    public PrimeRate SelectedRate
    {
        get
        {
            return this._SelectedRate;
        }
        set
        {
            this.SetValue(() => this.SelectedRate, ref this._SelectedRate, value);
            this.RateSelected = this.SelectedRate != null;
        }
    }

    public bool RateSelected
    {
        get
        {
            return this._RateSelected;
        }
        set
        {
            this.SetValue(() => this.RateSelected, ref this._RateSelected, value);
        }
    }

    public DoStuff DoSomething
    {
        get
        {
            // The command is created on first access and cached, so every binding shares one
            // instance.
            return this._DoSomething ?? (this._DoSomething = new DoStuff(DoThis));
        }
    }

    private void DoThis(object p)
    {
        // A parameter that is not a string throws here. A null parameter or any string not listed
        // below matches no case and does nothing.
        string s = (string)p;

        switch (s)
        {
            case "IndexNew":
                DoIndexNew();
                break;
            case "IndexEdit":
                DoIndexEdit();
                break;
            case "IndexDelete":
                DoIndexDelete();
                break;
            case "RateNew":
                DoRateNew();
                break;
            case "RateEdit":
                DoRateEdit();
                break;
            case "RateDelete":
                DoRateDelete();
                break;
        }
    }

    private void DoIndexNew()
    {
        // A new record is edited and written only when the dialog is confirmed, so a cancelled
        // dialog stores nothing.
        PrimeIndex index = new PrimeIndex();
        bool? result = MoneylenderInterface.Common.ShowDialog(() => new EditIndex(), index, MyView);

        if (result == true)
        {
            this.portfolioAccess.Write(index);
            LoadPrimeIndexes();
            // Reloading replaces the array objects, so the saved record is found again by id. If
            // the id is not found, the selection becomes null.
            SelectedIndex = PrimeIndexes.FirstOrDefault(i => i.GetId() == index.GetId());
        }

    }

    private void DoIndexEdit()
    {
        // The dialog works on a copy, so cancelling leaves SelectedIndex unchanged. This action
        // requires a selected index.
        PrimeIndex index = new PrimeIndex();
        SelectedIndex.CopyTo(index);
        bool? result = MoneylenderInterface.Common.ShowDialog(() => new EditIndex(), index, MyView);

        if (result == true)
        {
            this.portfolioAccess.Write(index);
            LoadPrimeIndexes();
            SelectedIndex = PrimeIndexes.FirstOrDefault(i => i.GetId() == index.GetId());
        }
    }

    private void DoRateNew()
    {
        if (SelectedIndex == null) return;

        // A new rate is bound to the selected index's id and starts at today's date.
        PrimeRate rate = new PrimeRate();
        rate.SetIndexId(SelectedIndex.GetId());
        rate.SetDate(DateTime.Today);
        bool? result = MoneylenderInterface.Common.ShowDialog(() => new EditRate(), rate, MyView);

        if (result == true)
        {
            this.portfolioAccess.Write(rate);
            LoadPrimeRates();
            SelectedRate = PrimeRates.FirstOrDefault(i => i.GetId() == rate.GetId());

            // IndexEdits keeps one date per index id. The first change to index A with date D adds
            // A→D. A later change to A passes its date to Merge together with the stored value and
            // keeps the result.
            if(this.IndexEdits.ContainsKey(rate.GetIndexId()))
            {
                this.IndexEdits[rate.GetIndexId()] = this.IndexEdits[rate.GetIndexId()].Merge(rate.GetDate());
            }
            else
            {
                this.IndexEdits.Add(rate.GetIndexId(), rate.GetDate());
            }
        }
    }

    private void DoRateEdit()
    {
        if (SelectedRate == null) return;

        PrimeRate rate = new PrimeRate();
        // Editing a copy keeps the listed rate unchanged if the dialog is cancelled.
        SelectedRate.CopyTo(rate);
        bool? result = MoneylenderInterface.Common.ShowDialog(() => new EditRate(), rate, MyView);

        if (result == true)
        {
            this.portfolioAccess.Write(rate);
            LoadPrimeRates();
            SelectedRate = PrimeRates.FirstOrDefault(i => i.GetId() == rate.GetId());

            if (this.IndexEdits.ContainsKey(rate.GetIndexId()))
            {
                this.IndexEdits[rate.GetIndexId()] = this.IndexEdits[rate.GetIndexId()].Merge(rate.GetDate());
            }
            else
            {
                this.IndexEdits.Add(rate.GetIndexId(), rate.GetDate());
            }
        }
    }

    private void DoRateDelete()
    {
        if (SelectedRate == null) return;

        if (!MoneylenderInterface.Common.GetAnswer("Are you sure you want to delete this rate entry?", "Confirm Delete")) return;

        // The date is recorded before the delete and reload, while SelectedRate still refers to
        // the entry being removed.
        if (this.IndexEdits.ContainsKey(SelectedRate.GetIndexId()))
        {
            this.IndexEdits[SelectedRate.GetIndexId()] = this.IndexEdits[SelectedRate.GetIndexId()].Merge(SelectedRate.GetDate());
        }
        else
        {
            this.IndexEdits.Add(SelectedRate.GetIndexId(), SelectedRate.GetDate());
        }

        this.portfolioAccess.Delete(SelectedRate);
        LoadPrimeRates();
    }

    /// <summary>
    /// Holds, for each index id, the merged date of the rate changes made through this view model.
    /// This class adds to it and updates it but never clears it.
    /// </summary>
    public Dictionary<Guid, DateTime> IndexEdits { get; set; } = new Dictionary<Guid, DateTime>();
}
