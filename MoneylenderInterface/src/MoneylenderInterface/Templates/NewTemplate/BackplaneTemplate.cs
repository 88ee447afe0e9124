/*
 * Drives a four-step wizard that collects the settings for a new Template record: name and paper,
 * template size and spacing, e-mail text, and chained templates or reports. It then writes the
 * record through an IPortfolioAccess. Every step view gets this object as its DataContext. Moving
 * between steps goes through the CurrentStep setter, which swaps CurrentContent and recomputes the
 * navigation flags. Most editable properties call CheckWizard after they are set, so CanNext,
 * CanFinish and CanBack follow the current step and data. Construct with a portfolio and call
 * Initialise before showing the wizard; Finish then writes the template and its ordered chain
 * records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Moneylender3;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.BackplaneProcess;

namespace MoneylenderInterface.Templates.NewTemplate
{
	/// <inheritdoc cref="IBackplane"/>
	public class BackplaneTemplate : BackplaneBase, IBackplane
	{
		/// <summary>
		/// Steps are navigated by incrementing and decrementing the enum, so the declaration order
		/// of the members is the order in which the wizard shows them.
		/// </summary>
		private enum TemplateWizardSteps
		{
			TemplateName,
			TemplateSize,
			TemplateEmail,
			TemplateChain,
		}

		/// <summary>
		/// Template types for which the e-mail step passes without any subject or body, and for
		/// which Finish is already offered on the size step; see CheckWizard.
		/// </summary>
		private static readonly TemplateType[] ValidEmailTypes = {
			TemplateType.Coupon, TemplateType.Check, TemplateType.Envelope, TemplateType.Labels, TemplateType.ReportHeaderLoan,
			TemplateType.ReportHeaderLender, TemplateType.PayoffQuote, TemplateType.Escrow, TemplateType.USAForm1098, TemplateType.USAForm1096,
		};

		/// <inheritdoc/>
		public event EventHandler DrawPreview;

		/// <summary>
		/// Starting choices before the user edits anything: a Statement template, portrait
		/// orientation and dimensions in inches. isCustomInches becomes false when A4 is picked or
		/// when the user clears it.
		/// </summary>
		private TemplateType templateType = TemplateType.Statement;
		private bool         portraitLayout  = true;
		private bool         isCustomInches  = true;

		/// <summary>
		/// Backing field of CurrentStep; it starts on the first step, but no view is shown until
		/// Initialise assigns the step.
		/// </summary>
		private TemplateWizardSteps _CurrentStep = TemplateWizardSteps.TemplateName;

		/// <summary>
		/// Source of all valid chains to bind to the UI.
		/// </summary>
		private          ObservableCollection<TemplateChainViewModel> chains          = new ObservableCollection<TemplateChainViewModel>();
		/// <summary>
		/// A single size view created in Initialise and reused on every visit to the size step,
		/// because it is subscribed to DrawPreview; the other steps build a fresh view each time
		/// they are shown.
		/// </summary>
		private          TemplateSize                                 templateSize;

		/// <summary>
		/// Stays null when the parameterless constructor is used; CreateChainViewModel,
		/// DeleteChainById and Finish all read or write through it.
		/// </summary>
		private IPortfolioAccess dataConnector;

		/// <summary>
		/// Default constructor
		/// </summary>
		public BackplaneTemplate() { }

		/// <inheritdoc />
		public void Initialise()
		{
			// Must run before the size step is reached, since ShowSize shows this instance and
			// templateSize is null until here.
			templateSize              =  new TemplateSize {DataContext = this};
			DrawPreview               += templateSize.Update;
			// The setter body runs even when the value is unchanged, so this assignment still
			// shows the basics view and computes the first set of navigation flags.
			CurrentStep               =  TemplateWizardSteps.TemplateName;
		}

		#region Wizard Stuff

		/// <summary>
		/// Changed only through the Back and Next command. The setter swaps the shown view to match
		/// the new step, then recomputes CanNext, CanFinish and CanBack for it.
		/// </summary>
		private TemplateWizardSteps CurrentStep
		{
			get => _CurrentStep;
			set
			{
				SetProperty( () => CurrentStep, ref _CurrentStep, value );
				switch(CurrentStep)
				{
					case TemplateWizardSteps.TemplateName:
						this.ShowBasics();
						break;
					case TemplateWizardSteps.TemplateSize:
						this.ShowSize();
						break;
					case TemplateWizardSteps.TemplateEmail:
						this.ShowEmail();
						break;
					case TemplateWizardSteps.TemplateChain:
						this.ShowChain();
						break;
				}

				// Runs after the view swap so the flags are computed for the step just entered;
				// entering TemplateChain, for example, turns CanNext off.
				this.CheckWizard();
			}
		}
		private bool _CanBack;
		private bool _CanNext;
		private bool _CanFinish;

		public bool CanBack
		{
			get => _CanBack;
			set => this.SetProperty( () => this.CanBack, ref this._CanBack, value );
		}
		public bool CanNext
		{
			get => _CanNext;
			set => this.SetProperty( () => this.CanNext, ref this._CanNext, value );
		}
		public bool CanFinish
		{
			get => _CanFinish;
			set => this.SetProperty( () => this.CanFinish, ref this._CanFinish, value );
		}

		/// <summary>
		/// The view for the current step; each one has this object as its DataContext, so all step
		/// views bind to the same properties.
		/// </summary>
		private object _CurrentContent;

		public object CurrentContent
		{
			get => _CurrentContent;
			set => this.SetProperty( () => this.CurrentContent, ref _CurrentContent, value );
		}

		/// <summary>
		/// Created lazily on first read and then reused, so every binding gets the same command
		/// instance.
		/// </summary>
		private DelegateCommand _DoSomething;
		public  DelegateCommand  DoSomething
		{
			get
			{
				if(_DoSomething == null)
					_DoSomething = new DelegateCommand( this._Switching );

				return _DoSomething;
			}
		}

		/// <summary>
		/// The command parameter must be a string. "Back" and "Next" step the enum by one
		/// (TemplateSize++ gives TemplateEmail), and any other string is ignored; a non-string
		/// parameter fails the cast.
		/// </summary>
		private void _Switching(object obj)
		{
			switch((string)obj)
			{
				case "Back":
					this.CurrentStep--;

					break;
				case "Next":
					CurrentStep++;
					break;
				default:
					return;
			}
		}

		private void ShowBasics()
		{
			// Built fresh on each visit; the entered values survive because they live in this
			// object, not in the view.
			TemplateBasics tb = new TemplateBasics { DataContext = this };
			CurrentContent = tb;
		}
		#endregion

		#region Basics2
		private string            _TemplateName;
		private string            _Description;
		private TemplatePaperType _PaperType;
		/// <summary>
		/// True only while PaperType is Custom, as set by the PaperType setter.
		/// </summary>
		private bool              _IsCustomEnabled;
		private double            _CustomWidth;
		private double            _CustomHeight;

		public string TemplateName
		{
			get => _TemplateName;
			set
			{
				SetProperty( () => TemplateName, ref _TemplateName, value );
				this.CheckWizard();
			}
		}

		public string Description
		{
			get => _Description;
			set
			{
				SetProperty( () => this.Description, ref _Description, value );
				this.CheckWizard();
			}
		}

		public TemplateType TemplateType
		{
			get => templateType;
			set
			{
				SetProperty( () => this.TemplateType, ref templateType, value );
				this.CheckWizard();
			}
		}

		public TemplatePaperType PaperType
		{
			get => _PaperType;
			set
			{
				SetProperty( () => this.PaperType, ref _PaperType, value );
				// Assigning IsCustomEnabled already runs CheckWizard once, before the preset
				// dimensions below are applied.
				this.IsCustomEnabled = this.PaperType == TemplatePaperType.Custom;

				// Each preset sets both unit and size: A4 is 210 by 297 in millimetres with
				// IsCustomInches cleared, and the envelope, Legal and Letter sizes are in inches.
				// Custom copies the user's width and height and leaves the unit as it was. A paper
				// type with no case keeps the previous dimensions.
				switch(this.PaperType)
				{
					case TemplatePaperType.A4:
						this.IsCustomInches = false;
						this.PaperWidth     = 210.0;
						this.PaperHeight    = 297.0;
						break;
					case TemplatePaperType.Custom:
						this.PaperWidth  = this.CustomWidth;
						this.PaperHeight = this.CustomHeight;
						break;
					case TemplatePaperType.Envelope10:
						this.IsCustomInches = true;
						this.PaperWidth     = 9.5;
						this.PaperHeight    = 4.125;
						break;
					case TemplatePaperType.Envelope9:
						this.IsCustomInches = true;
						this.PaperWidth     = 8.875;
						this.PaperHeight    = 3.875;
						break;
					case TemplatePaperType.Legal:
						this.IsCustomInches = true;
						this.PaperWidth     = 8.5;
						this.PaperHeight    = 14;
						break;
					case TemplatePaperType.Letter:
						this.IsCustomInches = true;
						this.PaperWidth     = 8.5;
						this.PaperHeight    = 11;
						break;
				}

				this.CheckWizard();
			}
		}

		public bool IsCustomEnabled
		{
			get => _IsCustomEnabled;
			set
			{
				SetProperty( () => this.IsCustomEnabled, ref _IsCustomEnabled, value );
				this.CheckWizard();
			}
		}
		public double CustomWidth
		{
			get => _CustomWidth;
			set
			{
				SetProperty( () => this.CustomWidth, ref _CustomWidth, value );
				this.CheckWizard();
			}
		}

		public double CustomHeight
		{
			get => _CustomHeight;
			set
			{
				SetProperty( () => this.CustomHeight, ref _CustomHeight, value );
				this.CheckWizard();
			}
		}

		public bool IsCustomInches
		{
			get => isCustomInches;
			set
			{
				SetProperty( () => this.IsCustomInches, ref isCustomInches, value );
				this.CheckWizard();
			}
		}

		public bool PortraitLayout
		{
			get => portraitLayout;
			set
			{
				SetProperty( () => this.PortraitLayout, ref portraitLayout, value );
				this.CheckWizard();
			}
		}
		#endregion

		#region TemplateSizing
		private double _PaperWidth;
		private double _PaperHeight;
		private double _TemplateWidth;
		private double _TemplateHeight;
		private double _OffsetLeft;
		private double _OffsetTop;
		private double _HorizontalSpacing;
		private double _VerticalSpacing;
		private bool   _OnePerPage;

		private void ShowSize()
		{
			CurrentContent = templateSize;
		}

		public double PaperWidth
		{
			get => _PaperWidth;
			set
			{
				// DrawPreview is raised and CheckWizard run only when SetProperty returns true;
				// templateSize.Update, subscribed in Initialise, receives the event. The other
				// sizing setters below follow the same pattern.
				if(this.SetProperty( () => PaperWidth, ref _PaperWidth, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double PaperHeight
		{
			get => _PaperHeight;
			set
			{
				if(this.SetProperty( () => PaperHeight, ref _PaperHeight, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double TemplateWidth
		{
			get => _TemplateWidth;
			set
			{
				if(this.SetProperty( () => TemplateWidth, ref _TemplateWidth, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double TemplateHeight
		{
			get => _TemplateHeight;
			set
			{
				if(this.SetProperty( () => TemplateHeight, ref _TemplateHeight, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double OffsetLeft
		{
			get => _OffsetLeft;
			set
			{
				if(this.SetProperty( () => OffsetLeft, ref _OffsetLeft, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double OffsetTop
		{
			get => _OffsetTop;
			set
			{
				if(this.SetProperty( () => OffsetTop, ref _OffsetTop, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double HorizontalSpacing
		{
			get => _HorizontalSpacing;
			set
			{
				if(this.SetProperty( () => HorizontalSpacing, ref _HorizontalSpacing, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public double VerticalSpacing
		{
			get => _VerticalSpacing;
			set
			{
				if(this.SetProperty( () => VerticalSpacing, ref _VerticalSpacing, value ))
				{
					// Update UI and trigger preview
					DrawPreview?.Invoke( this, EventArgs.Empty );
					this.CheckWizard();
				}
			}
		}

		public bool OnePerPage
		{
			get => _OnePerPage;
			set
			{
				// Unlike the sizing values above, this flag raises no DrawPreview.
				SetProperty( () => OnePerPage, ref _OnePerPage, value );
				this.CheckWizard();
			}
		}
		#endregion

		#region Email
		private string _EmailSubject;
		private string _EmailBody;
		private bool   _EmailValid;
		private bool   _IsHtmlEmail;
		private bool   _AttachPdf;
		private bool   _PdfPassword;

		private void ShowEmail()
		{
			TemplateEmail te = new TemplateEmail { DataContext = this };
			CurrentContent = te;
		}

		public string EmailSubject
		{
			get => _EmailSubject;
			set
			{
				SetProperty( () => EmailSubject, ref _EmailSubject, value );
				CheckWizard();
			}
		}

		public string EmailBody
		{
			get => _EmailBody;
			set
			{
				SetProperty( () => EmailBody, ref _EmailBody, value );
				CheckWizard();
			}
		}

		/// <summary>
		/// EmailValid on its own satisfies the e-mail step, even with an empty subject or body; see
		/// CheckWizard.
		/// </summary>
		public bool EmailValid
		{
			get => _EmailValid;
			set
			{
				SetProperty( () => EmailValid, ref _EmailValid, value );
				CheckWizard();
			}
		}

		public bool IsEmailHtml
		{
			get => _IsHtmlEmail;
			// This property and the next two do not call CheckWizard, because no step's check
			// reads them.
			set => SetProperty( () => IsEmailHtml, ref _IsHtmlEmail, value );
		}

		public bool AttachPdf
		{
			get => _AttachPdf;
			set => SetProperty( () => AttachPdf, ref _AttachPdf, value );
		}

		public bool PdfPassword
		{
			get => _PdfPassword;
			set => SetProperty( () => PdfPassword, ref _PdfPassword, value );
		}

		#endregion

		#region Chaining
		private TemplateChainViewModel selectedChain;
		private bool                   isChainSelected;
		private bool                   canChainUp;
		private bool                   canChainDown;
		/// <summary>
		/// The report and template lists are filled once by the portfolio constructor, sorted by
		/// report name and title.
		/// </summary>
		private List<ReportTemplate>   reportList;
		private List<Template>         templateList;
		private ReportTemplate         selectedReport;
		private Template               selectedTemplate;
		private bool                   reportSelected;
		private bool                   templateSelected;

		private void ShowChain()
		{
			TemplateChaining tc = new TemplateChaining { DataContext = this };
			CurrentContent = tc;
		}

		/// <summary>
		/// Current chain-item selected by the user
		/// </summary>
		public TemplateChainViewModel SelectedChain
		{
			get => selectedChain;
			set
			{
				SetProperty( () => SelectedChain, ref selectedChain, value );
				// The flags are recomputed from the item's index. With three chains, selecting
				// index 2 gives CanChainUp true and CanChainDown false, because 2 < 3 - 1 fails.
				// Clearing the selection sets all three flags false.
				if(this.SelectedChain == null)
				{
					IsChainSelected = CanChainUp = CanChainDown = false;
				}
				else
				{
					this.IsChainSelected = true;
					var idx = this.Chains.IndexOf(this.SelectedChain);
					CanChainUp   = idx > 0;
					CanChainDown = idx < this.Chains.Count - 1;
				}
			}
		}

		/// <summary>
		/// Whether or not the user has currently selected an item in the Chaining collection
		/// </summary>
		public bool IsChainSelected
		{
			get => isChainSelected;
			set => SetProperty( () => IsChainSelected, ref isChainSelected, value );
		}

		/// <summary>
		/// Indicates whether the selected item in the Chaining collection can be moved up
		/// <para>Is <c>true</c> when the selected item not the first item in the collection</para>
		/// </summary>
		public bool CanChainUp
		{
			get => canChainUp;
			set => SetProperty( () => CanChainUp, ref canChainUp, value );
		}

		/// <summary>
		/// Indicates whether the selected item in the Chaining collection can be moved down
		/// <para>Is <c>true</c> when the selected item not the last item in the collection</para>
		/// </summary>
		public bool CanChainDown
		{
			get => canChainDown;
			set => SetProperty( () => CanChainDown, ref canChainDown, value );
		}

		/// <summary>
		/// List of all available chained templates
		/// </summary>
		public ObservableCollection<TemplateChainViewModel> Chains
		{
			get => chains;
			set => chains = value;
		}

		/// <summary>
		/// Converts a <see cref="TemplateChain"/> into a <see cref="TemplateChainViewModel"/>
		/// <para>Fills in the <see cref="TemplateChainViewModel.Display"/> field with the name of the chained Template or Report</para>
		/// </summary>
		private TemplateChainViewModel CreateChainViewModel(TemplateChain tc)
		{
			// Looks up the chained record by ChainedId to build the Display text. Returns null
			// when that record cannot be read, and sets no Display text here for any other chain
			// type.
			TemplateChainViewModel tcvm = new TemplateChainViewModel();
			tcvm.Initialise( tc );

			// Based on the 'ChainType', retrieve the required Entity for its name
			switch(tc.ActualChainType)
			{
				case TemplateChain.ChainTypes.InsertTemplate:
					var chainTemplate = dataConnector.Read<Template>( tc.ChainedId );
					if(chainTemplate == null) return null;
					
					// Set the display of the search-result appropriately for templates
					tcvm.Display = $"Template: {chainTemplate.Title}";
					break;
				case TemplateChain.ChainTypes.InsertReport:
					var chainReport = dataConnector.Read<ReportTemplate>( tc.ChainedId );
					if(chainReport == null) return null;

					// Set the display of the search-result appropriately for reports
					tcvm.Display = $"Report: {chainReport.ReportName}";
					break;
			}

			return tcvm;
		}

		/// <summary>
		/// Deletes all <see cref="TemplateChain"/>s where the <see cref="TemplateChain.OwnerGuid"/> is equal to the supplied value.<br/>
		/// This does not only apply to chain-templates, but also to chain-reports.<br/>
		/// </summary>
		public void DeleteChainById(Guid id)
		{
			// First removes every stored chain owned by id. Then writes each item of Chains as
			// owned by id, with Order numbered from 1 in list order. Three chains are written with
			// Order 1, 2 and 3, so the stored order matches the order the user arranged.
			var chainsToDelete = dataConnector.Matches<TemplateChain>( cc => cc.OwnerGuid == id );
			foreach(var c in chainsToDelete) dataConnector.Delete( c );

			int order = 1;
			foreach(var vm in this.Chains)
			{
				// Each item's ForRecord is treated as the TemplateChain it was built from.
				var tc = vm.ForRecord as TemplateChain;
				tc.OwnerGuid = id;
				tc.Order = order++;

				dataConnector.Write( tc );
			}
		}

		/// <summary>
		/// List of all available <see cref="ReportTemplate"/>s
		/// </summary>
		public List<ReportTemplate> ReportList
		{
			get => this.reportList;
			set => SetProperty( () => ReportList, ref this.reportList, value );
		}

		/// <summary>
		/// List of all available <see cref="Template"/>s
		/// </summary>
		public List<Template> TemplateList
		{
			get => this.templateList;
			set => SetProperty( () => TemplateList, ref this.templateList, value );
		}
		
		/// <summary>
		/// The currently selected <see cref="ReportTemplate"/>
		/// </summary>
		public ReportTemplate SelectedReport
		{
			get => selectedReport;
			set
			{
				SetProperty( () => SelectedReport, ref selectedReport, value );
				this.IsReportSelected = this.SelectedReport != null;
			}
		}

		/// <summary>
		/// The currently selected <see cref="Template"/>
		/// </summary>
		public Template SelectedTemplate
		{
			get => selectedTemplate;
			set
			{
				SetProperty( () => SelectedTemplate, ref selectedTemplate, value );
				this.IsTemplateSelected = this.SelectedTemplate != null;
			}
		}

		/// <summary>
		/// Indicates Whether or not the user has selected any <see cref="ReportTemplate"/>
		/// </summary>
		public bool IsReportSelected
		{
			get => this.reportSelected;
			set => SetProperty( () => IsReportSelected, ref this.reportSelected, value );
		}

		/// <summary>
		/// Indicates Whether or not the user has selected any <see cref="Template"/>
		/// </summary>
		public bool IsTemplateSelected
		{
			get => this.templateSelected;
			set => SetProperty( () => IsTemplateSelected, ref this.templateSelected, value );
		}

		private DelegateCommand chainingCommand;
		public  DelegateCommand ChainCommand
		{
			get
			{
				if(chainingCommand == null)
					chainingCommand = new DelegateCommand( Chaining );

				return chainingCommand;
			}
		}
		
		/// <summary>
		/// String parameters dispatch to the five chain actions; a string that matches none does
		/// nothing.
		/// </summary>
		private void Chaining(object obj)
		{
			switch((string)obj)
			{
				case "chainTemplate":
					this.ChainTemplate();
					break;
				case "chainReport":
					this.ChainReport();
					break;
				case "chainDelete":
					this.ChainDelete();
					break;
				case "chainUp":
					this.ChainUp();
					break;
				case "chainDown":
					this.ChainDown();
					break;
			}
		}

		private void ChainTemplate()
		{
			if(this.SelectedTemplate == null) return;

			// Builds an unsaved chain record that points at the selected template. It gets an
			// owner and order, and is written, only when Finish calls DeleteChainById.
			var chainTemplate = new TemplateChain
			{
				ActualChainType = TemplateChain.ChainTypes.InsertTemplate,
				ChainedId = this.SelectedTemplate.TemplateID
			};

			this.chains.Add( CreateChainViewModel( chainTemplate ) );
		}
		private void ChainReport()
		{
			if(this.SelectedReport == null) return;

			// Same as ChainTemplate, but points at the selected report through its
			// ReportTemplateID.
			var chainReport = new TemplateChain
			{
				ActualChainType = TemplateChain.ChainTypes.InsertReport,
				ChainedId = this.SelectedReport.ReportTemplateID
			};

			this.chains.Add( CreateChainViewModel( chainReport ) );
		}
		private void ChainDelete()
		{
			if(this.SelectedChain == null) return;

			this.Chains.Remove( this.SelectedChain );
			// Clearing the selection after removal also resets IsChainSelected, CanChainUp and
			// CanChainDown through the setter.
			this.SelectedChain = null;
		}
		private void ChainUp()
		{
			if(this.SelectedChain == null) return;

			var sel    = this.SelectedChain;
			var oldIdx = this.Chains.IndexOf( this.SelectedChain );
			// The first item cannot move up, and a selection not found in Chains gives -1 and is
			// ignored as well.
			if(oldIdx <= 0) return;

			// Moves the item by removing it and inserting it again: with [A, B, C] and B selected,
			// removing B gives [A, C], and inserting at 0 gives [B, A, C].
			this.Chains.Remove( sel );
			this.Chains.Insert( oldIdx - 1, sel );

			// Reassigning the selection runs its setter again, which recomputes CanChainUp and
			// CanChainDown for the new index; in the example above CanChainUp becomes false.
			this.SelectedChain = sel;
		}
		private void ChainDown()
		{
			if(this.SelectedChain == null) return;

			var sel    = this.SelectedChain;
			var oldIdx = this.Chains.IndexOf( this.SelectedChain );
			// Ignores a selection not in the list and the last item, which has nowhere to go;
			// moving B down in [A, B, C] gives [A, C, B].
			if(oldIdx < 0 || oldIdx >= this.Chains.Count - 1) return;

			this.Chains.Remove( sel );
			this.Chains.Insert( oldIdx + 1, sel );

			this.SelectedChain = sel;
		}

		#endregion

		#region finishing method

		/// <summary>
		/// Checks the <see cref="TemplateWizardSteps"/> and sets the <see cref="CanNext"/>, <see cref="CanFinish"/> and <see cref="CanBack"/> properties accordingly.
		/// </summary>
		private void CheckWizard()
		{
			// tmp1, tmp2 and tmp3 end up as CanNext, CanFinish and CanBack. All three start true,
			// and each step turns off what it does not allow.
			bool tmp1 = true;
			bool tmp2 = true;
			bool tmp3 = true;

			// Sync Paper-width and -height if required
			if(this.PaperType == TemplatePaperType.Custom)
			{
				this.PaperWidth  = this.CustomWidth;
				this.PaperHeight = this.CustomHeight;
			}

			switch(CurrentStep)
			{
				case TemplateWizardSteps.TemplateName:
					// dissable next page button if there was no data collected
					tmp2 = false; // First page, no done allowed
					tmp3 = false; // First page, no back allowed

					tmp1 &= !string.IsNullOrEmpty( TemplateName );
					// The > 0 tests reject each enum's zero value, so a PaperType still at its
					// default blocks Next.
					tmp1 &= TemplateType > 0;
					tmp1 &= PaperType    > 0;

					if(this.PaperType == TemplatePaperType.Custom)
						tmp1 &= this.CustomWidth > 0 && this.CustomHeight > 0;
					break;
				case TemplateWizardSteps.TemplateSize:
					tmp1 &= TemplateWidth  > 0;
					tmp1 &= TemplateHeight > 0;

					// Finish is offered on the size step only when width and height are positive
					// and the type is in ValidEmailTypes. A Check can finish here, while a
					// Statement must go on to the e-mail step.
					tmp2 = tmp1 && ValidEmailTypes.Contains( TemplateType );
					break;
				case TemplateWizardSteps.TemplateEmail:
					// && binds tighter than ||, so the step passes when the type is in
					// ValidEmailTypes, when both subject and body are non-empty, or when
					// EmailValid is set. The same result drives both Next and Finish.
					bool validState = ValidEmailTypes.Contains( TemplateType )
					               || (!string.IsNullOrEmpty( EmailBody )
					                && !string.IsNullOrEmpty( EmailSubject )
					                || EmailValid);

					tmp2 = validState;
					tmp1 = validState;
					break;
				case TemplateWizardSteps.TemplateChain:
					// The chain step is last: Next is off, while Finish and Back keep their
					// starting value of true.
					tmp1 = false; // No next step
					break;
			}

			CanNext   = tmp1;
			CanFinish = tmp2;
			CanBack   = tmp3;
		}

		/// <summary>
		/// The wizard for a new template of the portfolio, offering its report templates and
		/// templates to chain.
		/// </summary>
		public BackplaneTemplate(IPortfolioAccess portfolio)
		{
			// Loads the lists offered on the chaining step; Initialise must still be called before
			// the wizard is shown.
			dataConnector = portfolio;
			ReportList    = portfolio.Read<ReportTemplate>().OrderBy( r => r.ReportName ).ToList();
			TemplateList  = portfolio.Read<Template>().OrderBy( t => t.Title ).ToList();
		}

		/// <summary>
		/// Finish: writes the new template (last on the Templates menu) with its paper, size,
		/// e-mail and chained templates and reports, and returns it.
		/// </summary>
		public Template Finish()
		{
			// MenuOrder places the new template after every existing one: orders 1, 4 and 2 give
			// 5, and a portfolio with no templates gives 0 + 1 = 1. PaperMetric is the inverse of
			// IsCustomInches.
			var template = new Template
			{
				TemplateID        = Guid.NewGuid(),
				Title             = TemplateName,
				Description       = Description,
				TemplateType      = TemplateType,
				PaperType         = PaperType,
				PaperWidth        = PaperWidth,
				PaperHeight       = PaperHeight,
				PaperMetric       = !IsCustomInches,
				PortraitLayout    = PortraitLayout,
				Width             = TemplateWidth,
				Height            = TemplateHeight,
				LeftOffset        = OffsetLeft,
				TopOffset         = OffsetTop,
				HorizontalSpacing = HorizontalSpacing,
				VerticalSpacing   = VerticalSpacing,
				EmailSubject      = EmailSubject,
				EmailBody         = EmailBody,
				IsEmailHtml       = IsEmailHtml,
				AttachPdf         = AttachPdf,
				PdfPassword       = PdfPassword,
				ShowOnMenu        = true,
				MenuOrder         = dataConnector.Read<Template>().Select( t => t.MenuOrder ).DefaultIfEmpty( 0 ).Max() + 1
			};
			dataConnector.Write( template );
			// Runs after the template is written, using its freshly generated id, so in practice
			// no stored chains match. Its effect here is to write the current Chains list, in
			// order, as owned by the new template.
			DeleteChainById( template.TemplateID );
			return template;
		}

		#endregion
	}
}
