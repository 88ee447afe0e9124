/*
 * View model for a portfolio settings dialog, wrapping a PortfolioSettings object and exposing its
 * currency format flags as separate booleans. The constructor copies the fee schedule into a
 * sortable list of InnerFee and flattens the custom fields into an ObservableCollection of Custom.
 * Both working copies are edited through the single DoSomething command, whose string parameter
 * picks the action. Edits reach Settings only when ReadBackData (or ReadBackCustom for custom
 * fields alone) runs, so a caller must call it before using Settings. Choosing a certificate
 * rebinds the port's SSL certificate with netsh and updates the settings only if the new binding
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using MoneylenderEntities3;


namespace MoneylenderInterface.Portfolio
{
	class PortfolioSettingsVM : ViewModelBase
	{
		const string DuplicateFeeMessage = "There is already a fee with that name.  Enter a different name for this fee.";
		const string DuplicateCustomMessage = "There is already a custom field with that name for that type of record.  Enter a different name.";

		bool showNetworkOptions;
		public bool ShowNetworkOptions
		{
			get { return showNetworkOptions; }
			set { SetProperty(() => ShowNetworkOptions, ref showNetworkOptions, value); }
		}

		PortfolioSettings settings = new PortfolioSettings();
		public PortfolioSettings Settings
		{
			get { return settings; }
			set { SetProperty(() => Settings, ref settings, value); }
		}

		/// <summary>
		/// Sets or clears only the Right bit of CurrencyAlign and leaves other bits such as Comma
		/// intact; it writes Settings directly, so this property raises no change notification of
		/// its own.
		/// </summary>
		public bool CurrencyAlignRight
		{
			get
			{
				return Settings.CurrencyAlign.HasFlag(CurrencyAlignment.Right);
			}
			set
			{
				if (value)  Settings.CurrencyAlign = Settings.CurrencyAlign | CurrencyAlignment.Right;
				else Settings.CurrencyAlign = Settings.CurrencyAlign & ~CurrencyAlignment.Right;
			}
		}

		/// <summary>
		/// Same bit pattern as CurrencyAlignRight, applied to the Comma flag.
		/// </summary>
		public bool UseComma
		{
			get
			{
				return Settings.CurrencyAlign.HasFlag(CurrencyAlignment.Comma);
			}
			set
			{
				if (value) Settings.CurrencyAlign = Settings.CurrencyAlign | CurrencyAlignment.Comma;
				else Settings.CurrencyAlign = Settings.CurrencyAlign & ~CurrencyAlignment.Comma;
			}
		}

		List<DailyInterestModifier> interestModifierChoices;
		public List<DailyInterestModifier> InterestModifierChoices
		{
			get { return interestModifierChoices; }
			set { SetProperty(() => InterestModifierChoices, ref interestModifierChoices, value); }
		}

		List<InnerFee> feeSchedule = new List<InnerFee>();
		public List<InnerFee> FeeSchedule
		{
			get { return feeSchedule; }
			set { SetProperty(() => FeeSchedule, ref feeSchedule, value); }
		}
		/// <summary>
		/// Sorts a copy with InnerFee's own comparison and assigns it back, so FeeSchedule gets a
		/// new reference after every in-place Add or Remove.
		/// </summary>
		void ReSort()
		{
			System.Collections.Generic.List<InnerFee> temp = new List<InnerFee>(FeeSchedule);
			temp.Sort();
			FeeSchedule = temp;
		}

		string feeName;
		public string FeeName
		{
			get { return feeName; }
			set { SetProperty(() => FeeName, ref feeName, value); }
		}

		double feeAmount;
		public double FeeAmount
		{
			get { return feeAmount; }
			set { SetProperty(() => FeeAmount, ref feeAmount, value); }
		}

		InnerFee selectedFee;
		public InnerFee SelectedFee
		{
			get { return selectedFee; }
			set
			{
				SetProperty(() => SelectedFee, ref selectedFee, value);
				// Selecting a fee also opens it for editing; selecting null clears both flags but
				// leaves FeeName and FeeAmount holding their last values.
				IsEditingFee = IsFeeSelected = SelectedFee != null;
				if (IsFeeSelected)
				{
					FeeName = SelectedFee.FeeName;
					FeeAmount = (double)SelectedFee.FeeAmount;
				}
			}
		}

		bool isFeeSelected = false;
		public bool IsFeeSelected
		{
			get { return isFeeSelected; }
			set { SetProperty(() => IsFeeSelected, ref isFeeSelected, value); }
		}

		bool isEditingFee = false;
		public bool IsEditingFee
		{
			get { return isEditingFee; }
			set { SetProperty(() => IsEditingFee, ref isEditingFee, value); }
		}

		/// <summary>
		/// Clearing the selection first makes the next SaveFee take the add branch rather than
		/// overwrite a fee.
		/// </summary>
		void NewFee()
		{
			SelectedFee = null;
			FeeName = "";
			FeeAmount = 0;
			IsEditingFee = true;
		}

		void DeleteFee()
		{
			// SelectedFee is not cleared after removal, so it still refers to the deleted fee
			// until the selection changes.
			if (SelectedFee == null) return;
			FeeSchedule.Remove(SelectedFee);
			ReSort();
		}

		void SaveFee()
		{
			// With no selection a new fee is added; otherwise the selected fee is updated. Names
			// compare with ordinal, case-sensitive ==, so "Late" and "late" count as different. On
			// a duplicate the error is shown and the typed values stay for correction.
			if (SelectedFee == null)
			{
				// check for duplicate
				if (FeeSchedule.Any(f => f.FeeName == FeeName))
				{
					Common.ReportError(DuplicateFeeMessage);
					return;
				}

				FeeSchedule.Add(new InnerFee(FeeName, FeeAmount));
				ReSort();
				FeeName = "";
				FeeAmount = 0;
				IsEditingFee = false;
			}
			else
			{
				// check for duplicate
				if (FeeSchedule.Any(f => f != SelectedFee && f.FeeName == FeeName))
				{
					Common.ReportError(DuplicateFeeMessage);
					return;
				}

				SelectedFee.FeeName = FeeName;
				SelectedFee.FeeAmount = FeeAmount;
				// Setting null also turns IsEditingFee off through the SelectedFee setter before
				// the fields are reset.
				SelectedFee = null;
				ReSort();
				FeeName = "";
				FeeAmount = 0;
				IsEditingFee = false;
			}
		}

		/// <summary>
		/// Rebuilds CustomerFeeSchedule from scratch, so deleted fees disappear from Settings.
		/// Dictionary.Add throws on a repeated key; fee names stay distinct because they are loaded
		/// from dictionary keys and SaveFee rejects duplicates.
		/// </summary>
		public void ReadBackData()
		{
			Settings.CustomerFeeSchedule = new Dictionary<string, double>();
			foreach (InnerFee innerFee in FeeSchedule)
			{
				Settings.CustomerFeeSchedule.Add(innerFee.FeeName, (double)innerFee.FeeAmount);
			}

			ReadBackCustom();
		}
			
		/// <summary>
		/// Flattens the record type to field list map into one Custom per field, tagged with its
		/// record type; ReadBackCustom performs the reverse grouping.
		/// </summary>
		void Build()
		{
			// build custom values
			CustomValues.Clear();
			foreach (RecordID recordType in Settings.CustomFields.Keys)
			{
				foreach (PortfolioSettings.CustomField customField in Settings.CustomFields[recordType])
				{
					CustomValues.Add(
						new Custom()
						{
							Name = customField.Name,
							RecordType = recordType,
							DisplayHeight = customField.Lines
						});
				}
			}
		}

		ObservableCollection<Custom> customs = new ObservableCollection<Custom>();
		public ObservableCollection<Custom> CustomValues
		{
			get { return customs; }
			set { customs = value; }
		}

		Custom selectedCustom;
		public Custom SelectedCustom
		{
			get { return selectedCustom; }
			set
			{
				SetProperty(() => SelectedCustom, ref selectedCustom, value);
				// Mirrors SelectedFee: a non-null selection loads its values into the edit fields
				// and turns editing on.
				IsEditingCustom = IsCustomSelected = SelectedCustom != null;
				if (IsCustomSelected)
				{
					DisplayHeight = SelectedCustom.DisplayHeight;
					CustomFieldName = SelectedCustom.Name;
					SelectedRecordType = SelectedCustom.RecordType;
				}
			}
		}

		/// <summary>
		/// Groups CustomValues by RecordType, creating each list the first time a type appears and
		/// keeping collection order within a type. For example, (Loan,"A"), (T,"B"), (Loan,"C")
		/// becomes Loan:[A,C], T:[B]. Record types that have no fields are absent from the new
		/// dictionary.
		/// </summary>
		public void ReadBackCustom()
		{
			Dictionary<RecordID, List<PortfolioSettings.CustomField>> temp = new Dictionary<RecordID, List<PortfolioSettings.CustomField>>();
			foreach (Custom custom in CustomValues)
			{
				if (!temp.ContainsKey(custom.RecordType)) temp.Add(custom.RecordType, new List<PortfolioSettings.CustomField>());
				System.Collections.Generic.List<PortfolioSettings.CustomField> tempList = temp[custom.RecordType];
				PortfolioSettings.CustomField customField = new PortfolioSettings.CustomField();
				customField.Name = custom.Name;
				customField.Lines = custom.DisplayHeight;
				tempList.Add(customField);
			}
			Settings.CustomFields = temp;
		}

		RecordID selectedRecordType;
		public RecordID SelectedRecordType
		{
			get { return selectedRecordType; }
			set { SetProperty(() => SelectedRecordType, ref selectedRecordType, value); }
		}

		string customFieldName;
		public string CustomFieldName
		{
			get { return customFieldName; }
			set { SetProperty(() => CustomFieldName, ref customFieldName, value); }
		}

		int displayHeight;
		public int DisplayHeight
		{
			get { return displayHeight; }
			set { SetProperty(() => DisplayHeight, ref displayHeight, value); }
		}

		bool isCustomSelected = false;
		public bool IsCustomSelected
		{
			get { return isCustomSelected; }
			set { SetProperty(() => IsCustomSelected, ref isCustomSelected, value); }
		}

		bool isEditingCustom = false;
		public bool IsEditingCustom
		{
			get { return isEditingCustom; }
			set { SetProperty(() => IsEditingCustom, ref isEditingCustom, value); }
		}

		/// <summary>
		/// A new custom field defaults to the Loan record type and a one-line textbox.
		/// </summary>
		void NewCustom()
		{
			SelectedCustom = null;
			CustomFieldName = "";
			SelectedRecordType = RecordID.Loan;
			DisplayHeight = 1;
			IsEditingCustom = true;
		}

		void DeleteCustom()
		{
			if (SelectedCustom == null) return;
			CustomValues.Remove(SelectedCustom);
		}

		void SaveCustom()
		{
			// The height range 1 to 200 is checked before either branch; an out-of-range value
			// leaves the item unsaved and editing open.
			if (DisplayHeight < 1 || DisplayHeight > 200)
			{
				Common.ReportError(@"Please enter number of lines of text vertically that the textbox for this custom value should be.  Usually enter 1, but if you plan to enter more text, you can have the textbox be taller by entering a number greater than 1. The max is 200.");
				return;
			}

			if (SelectedCustom == null)
			{
				// check for duplicate
				if (CustomValues.Any(c => c.Name == CustomFieldName && c.RecordType == SelectedRecordType))
				{
					Common.ReportError(DuplicateCustomMessage);
					return;
				}

				CustomValues.Add(new Custom()
				{
					RecordType = SelectedRecordType,
					DisplayHeight = DisplayHeight,
					Name = CustomFieldName
				});
				SelectedRecordType = 0;
				DisplayHeight = 1;
				CustomFieldName = "";
				IsEditingCustom = false;
			}
			else
			{
				// check for duplicate
				if (CustomValues.Any(c => c != SelectedCustom && c.Name == CustomFieldName && c.RecordType == SelectedRecordType))
				{
					Common.ReportError(DuplicateCustomMessage);
					return;
				}

				SelectedCustom.Name = CustomFieldName;
				SelectedCustom.RecordType = SelectedRecordType;
				SelectedCustom.DisplayHeight = DisplayHeight;
				// Custom raises no change notifications, so the edited item is removed and
				// re-added to make the ObservableCollection announce it; as a result the edited
				// item moves to the end of the list.
				var temp = SelectedCustom;
				CustomValues.Remove(SelectedCustom);
				CustomValues.Add(temp);
				SelectedRecordType = RecordID.Loan;
				DisplayHeight = 1;
				CustomFieldName = "";
				IsEditingCustom = false;
			}
		}

		RelayCommand doSomething;
		public RelayCommand DoSomething
		{
			get 
			{
				// Created on first access and reused afterwards.
				if (doSomething == null) doSomething = new RelayCommand(DoSomethingFunc);
				return doSomething;
			}
		}

		void DoSomethingFunc(object o)
		{
			// A non-string parameter throws InvalidCastException on the cast; null or an
			// unrecognised string matches no case and does nothing.
			switch ((string)o)
			{
				case "FeeNew":
					NewFee();
					break;
				case "FeeDelete":
					DeleteFee();
					break;
				case "FeeSave":
					SaveFee();
					break;
				case "CustomNew":
					NewCustom();
					break;
				case "CustomDelete":
					DeleteCustom();
					break;
				case "CustomSave":
					SaveCustom();
					break;
				case "ChooseCert":
					ChooseCert();
					break;
			}
		} // DoSomethingFunc

		string certDescription;
		public string CertDescription
		{
			get { return certDescription; }
			set { SetProperty(() => CertDescription, ref certDescription, value); }
		}

		void ChooseCert()
		{
			// The dialog opens on the currently configured store location, store name and subject.
			var certDialog = new CertificateBrowser() { Owner = Application.Current.MainWindow };
			certDialog.Call(Settings.StoreLocation, Settings.StoreName, Settings.Subject);
			if (certDialog.ShowDialog() == true)
			{
				StoreLocation storeLocation;
				X509Certificate cert = certDialog.DoWork(out storeLocation);

				// remove old cert from network
				Process p = new Process();
				// Deletes any existing binding for all addresses on Settings.Port first; its
				// result is overwritten unchecked, so failing to delete a binding that does not
				// exist does not stop the add.
				p.StartInfo.FileName = "netsh.exe";
				p.StartInfo.Arguments = "http delete sslcert ipport=0.0.0.0:" + Settings.Port.ToString();

				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.Start();

				p.WaitForExit();
				bool result = p.ExitCode == 0;
				string output = p.StandardOutput.ReadToEnd();

				// add new cert to network
				p = new Process();
				p.StartInfo.FileName = "netsh.exe";
				p.StartInfo.Arguments = "http add sslcert ipport=0.0.0.0:" + Settings.Port.ToString() + @" certhash=" + cert.GetCertHashString() + @" appid={" + AppID.App.ToString() + @"}";

				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
				p.Start();

				p.WaitForExit();
				result = p.ExitCode == 0;
				output = p.StandardOutput.ReadToEnd();
				// A refused binding (e.g. without administrator rights) is shown and changes no setting.
				if (!result)
				{
					Common.ShowMessage("The certificate could not be bound to port " + Settings.Port.ToString() + ". " + output);
					return;
				}

				// Only the store location and subject are updated; StoreName keeps its previous
				// value, so the description combines the new location and subject with the old
				// store name.
				Settings.StoreLocation = (byte)storeLocation;
				Settings.Subject = cert.Subject;
				CertDescription = ((StoreLocation)Settings.StoreLocation).ToString() + "/" + Settings.StoreName + "/" + Settings.Subject;
			}
		} // ChooseCert

		public PortfolioSettingsVM()
		{
		} // ctor

		/// <summary>
		/// When aps is true the network options are hidden.
		/// </summary>
		public PortfolioSettingsVM(PortfolioSettings ps, bool aps)
		{
			Settings = ps;
			ShowNetworkOptions = !aps;
			// load in interest choices
			DailyInterestModifier[] o = Enum.GetValues(typeof(DailyInterestModifier)) as DailyInterestModifier[];
			// The choices are every DailyInterestModifier value except Default.
			InterestModifierChoices = o.ToList();
			InterestModifierChoices.Remove(DailyInterestModifier.Default);
			// load in fee schedule
			foreach (string feeName in ps.CustomerFeeSchedule.Keys.OrderBy(k => k))
			{
				FeeSchedule.Add(new InnerFee(feeName, ps.CustomerFeeSchedule[feeName]));
			}
			ReSort();

			// Build stuff
			Build();
			// Produces text such as "LocalMachine/<store name>/<subject>", matching the format
			// ChooseCert writes.
			CertDescription = ((StoreLocation)Settings.StoreLocation).ToString() + "/" + Settings.StoreName + "/" + Settings.Subject;
		} // ctor

		/// <summary>
		/// Holds one editable custom field and its record type, without change notifications.
		/// </summary>
		public class Custom
		{
			public RecordID RecordType { get; set; }
			public string Name { get; set; }
			public int DisplayHeight { get; set; }
		}
	}
}
