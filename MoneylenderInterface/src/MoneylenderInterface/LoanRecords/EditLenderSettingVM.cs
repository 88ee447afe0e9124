/*
 * Holds the lender choice and settings for one lender entry: ownership percent, an interest date
 * range, purchase price and discount ratio. Every setter goes through NotifyChanged so bound
 * controls refresh. The DoSomething command routes its string parameter to Select, which picks a
 * lender from a modal list, or to Edit, which runs the lender wizard on a copy. myView should be
 * set before either runs, because both use it as the owner of the window they open.
 */
using Moneylender2;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.ViewModels.Wizards;
using MoneylenderInterface.Views.OtherRecords;
using Evlatia;
using System;
using System.Linq;
using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
	public class EditLenderSettingVM : NotifyUIBase
	{
		/// <summary>
		/// Passed on to ManageLendersVM and WizardManager; it stays null when the parameterless
		/// constructor is used.
		/// </summary>
		private IPortfolioAccess _service;

		private EditLenderSetting _myView;

		public EditLenderSetting myView
		{
			get
			{
				return this._myView;
			}
			set
			{
				this._myView = value;
			}
		}

		private Lender _SelectedLender;

		private bool _IsValid;

		public EditLenderSettingVM()
		{
		}

		private double _OwnershipPercent;

		/// <summary>
		/// Starts as all-time, with the MinValue to MaxValue range below, so an untouched model
		/// covers every date.
		/// </summary>
		private bool _AllTime = true;

		private DateTime _FromDate = DateTime.MinValue;

		private DateTime _ToDate = DateTime.MaxValue;

		public EditLenderSettingVM(IPortfolioAccess service)
		{
			this._service = service;
		}

		public Lender SelectedLender
		{
			get
			{
				return this._SelectedLender;
			}
			set
			{
				base.NotifyChanged<Lender>(() => this.SelectedLender, ref this._SelectedLender, value, (string[])null);
				// IsValid is derived here rather than set by the view: null gives false and any
				// lender gives true.
				this.IsValid = (this.SelectedLender != null);
			}
		}

		public bool IsValid
		{
			get
			{
				return this._IsValid;
			}
			set
			{
				base.NotifyChanged<bool>(() => this.IsValid, ref this._IsValid, value, (string[])null);
			}
		}

		public double OwnershipPercent
		{
			get
			{
				return this._OwnershipPercent;
			}
			set
			{
				base.NotifyChanged<double>(() => this.OwnershipPercent, ref this._OwnershipPercent, value, (string[])null);
			}
		}

		public bool AllTime
		{
			get
			{
				return this._AllTime;
			}
			set
			{
				base.NotifyChanged<bool>(() => this.AllTime, ref this._AllTime, value, (string[])null);
				// Only turning the flag on resets the range; turning it off keeps whatever dates
				// are already set so the user can edit them.
				if (this.AllTime)
				{
					this.InterestStart = DateTime.MinValue;
					this.InterestEnd = DateTime.MaxValue;
				}
			}
		}

		public DateTime InterestStart
		{
			get
			{
				return this._FromDate;
			}
			set
			{
				base.NotifyChanged<DateTime>(() => this.InterestStart, ref this._FromDate, value, (string[])null);
			}
		}

		public DateTime InterestEnd
		{
			get
			{
				return this._ToDate;
			}
			set
			{
				base.NotifyChanged<DateTime>(() => this.InterestEnd, ref this._ToDate, value, (string[])null);
			}
		}

		public double PurchasePrice
		{
			get
			{
				return this._PurchasePrice;
			}
			set
			{
				base.NotifyChanged<double>(() => this.PurchasePrice, ref this._PurchasePrice, value, (string[])null);
			}
		}

		public double DiscountRatio
		{
			get
			{
				return this._DiscountRatio;
			}
			set
			{
				base.NotifyChanged<double>(() => this.DiscountRatio, ref this._DiscountRatio, value, (string[])null);
			}
		}

		private double _PurchasePrice;

		private double _DiscountRatio;

		private RelayCommand _DoSomething;

		public RelayCommand DoSomething
		{
			get
			{
				// Created on first read and reused afterwards, so bindings always see the same
				// command instance.
				if (this._DoSomething == null)
				{
					this._DoSomething = new RelayCommand(new Action<object>(this.ExecuteCommand));
				}
				return this._DoSomething;
			}
		}

		private void ExecuteCommand(object o)
		{
			// A parameter that is not a string makes this cast throw; strings other than "Select"
			// and "Edit", and null, do nothing.
			string text = (string)o;
			if (text != null)
			{
				if (text == "Select")
				{
					this.Select();
					return;
				}
				if (text == "Edit")
				{
					this.Edit();
				}
			}
		}

		private void Select()
		{
			ManageLendersVM vm = new ManageLendersVM(this._service)
			{
				IsSelecting = true
			};
			ManageLendersWindow manageLendersWindow = new ManageLendersWindow();
			manageLendersWindow.DataContext = vm;
			manageLendersWindow.Owner = this.myView;
			bool? flag = manageLendersWindow.ShowDialog();
			// Only an explicit true result replaces the selection; false or a closed window (null)
			// keeps the current lender.
			if (flag.GetValueOrDefault() == true && flag != null)
			{
				this.SelectedLender = vm.SelectedLender;
			}
		}

		private void Edit()
		{
			if (this.SelectedLender == null)
			{
				return;
			}
			// The wizard gets a new Lender instance filled from the current one. SelectedLender is
			// switched to it only when CreateAndSaveLender returns true, so a false result leaves
			// the selection on the original object.
			Lender clone = new Lender();
			Evlatia.Common.CopyProperties(this.SelectedLender, clone, Array.Empty<string>());
			if (WizardManager.CreateAndSaveLender(this._service, clone, this.myView))
			{
				this.SelectedLender = clone;
			}
		}
	}
}
