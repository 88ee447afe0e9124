/*
 * Lists the statement templates or report templates held in a chosen source and imports the ones
 * the user selects into the destination portfolio. The source is the built-in templates file, a
 * chosen template file or a password-protected portfolio database. Command strings sent through
 * DoSomething go to act, which changes the source, toggles selection or runs the import. Each
 * source change first disposes the old source via cleanup, then reload rebuilds Templates from the
 * new source according to ShowStatements. Importing reads the selected entries' Guids back from
 * Templates, so the list must come from the current source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;

using MineDex;

using Microsoft.Win32;

namespace MoneylenderInterface.Templates
{
	public class ImportTemplatesVM
		: ViewModelBase, IDisposable
	{
		/// <summary>
		/// Destination; the import methods cast it to IDataConnector, so the object passed in must
		/// implement that interface too.
		/// </summary>
		private IPortfolioAccess portfolio;
		/// <summary>
		/// Owned by this view model: cleanup disposes it and sets it to null before any
		/// replacement, and on Dispose.
		/// </summary>
		private IDataConnector source;
		private bool _showStatements = false;
		private List<itemtoimport> _templates;
		private string _source;
		private ActOnIt _DoSomething;

		public ImportTemplatesVM() { }

		public ImportTemplatesVM(IPortfolioAccess dest)
		{
			portfolio = dest;
			setSource();
		}

		public bool ShowStatements
		{
			get { return _showStatements; }
			set
			{
				ChangeProperty(() => this.ShowStatements, ref _showStatements, value);
				// Rebuilds the list for the other record type, so any selections made so far are
				// discarded.
				reload();
			}
		}

		public List<itemtoimport> Templates
		{
			get { return _templates; }
			set { ChangeProperty(() => this.Templates, ref _templates, value); }
		}

		public string FriendlySource
		{
			get { return _source; }
			set { ChangeProperty(() => this.FriendlySource, ref _source, value); }
		}

		public ActOnIt DoSomething
		{
			get
			{
				// Created on first access and the same instance is returned afterwards.
				if (_DoSomething == null)
					_DoSomething = new ActOnIt(act);
				return _DoSomething;
			}
		}

		/// <summary>
		/// The parameter must be a string; values not listed below are ignored.
		/// </summary>
		private void act(object _item)
		{
			String item = (String)_item;
			switch (item)
			{
				case "DefaultSource":
					setSource();
					break;
				case "ChangeSource":
					changeSource();
					break;
				case "ImportItems":
					importData();
					break;
				case "all":
					selectall(true);
					break;
				case "none":
					selectall(false);
					break;
				default:
					break;
			}
		}

		private void selectall(bool selected)
		{
			List<itemtoimport> t = Templates;
			// The item objects raise no change notifications, so the list is assigned null and
			// then reassigned so that bound views refresh the check states.
			Templates = null;
			t.ForEach(x => x.IsSelected = selected);
			Templates = t;
		}

		private void setSource()
		{
			cleanup();
			FriendlySource = "Templates Included with Moneylender";
			source = new PortfolioFile(Common.DefaultTemplatesFile);
			reload();
		}

		private void changeSource()
		{
			Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
			ofd.Filter = "Template Files (*.mlp3template)|*.mlp3template|Moneylender Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*";
			ofd.FilterIndex = 0;
			ofd.Title = "Template Source";
			String src = Common.Settings.DefaultFolder;
			bool? result = false;
			try
			{
				// Any failure creating the folder or showing the dialog falls back to the user's
				// Personal folder and shows the dialog again.
				if (System.IO.Directory.Exists(src) == false)
					System.IO.Directory.CreateDirectory(src);
				ofd.InitialDirectory = src;
				result = ofd.ShowDialog();
			}
			catch (Exception)
			{
				src = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				ofd.InitialDirectory = src;
				result = ofd.ShowDialog();
			}
			if (result == true)
			{
				// The old source is released before opening, so if opening fails source stays null
				// and reload replaces the file name with "No Source".
				cleanup();
				String ext = System.IO.Path.GetExtension(ofd.FileName);
				switch (ext)
				{
					case ".mlp3":
						PortfolioDatabase pdb = new PortfolioDatabase();
						bool success = pdb.Open(ofd.FileName);
						if (!success)
						{
							Common.NotifyUser("This file cannot be accessed.  It may be in use by another process, or you may not have access to the file.");
							pdb.Close();
							break;
						}
						success = pdb.OpenActualFileWithPassword(PortfolioDatabase.DefaultPassword);
						// Retries until a password works or the user cancels the dialog; the
						// default password is tried first, so an unprotected file never prompts.
						while (!success)
						{
							PasswordData pd = new PasswordData();
							result = new Views.File.PasswordDialog() { DataContext = pd, Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
							if (result == false)
							{
								break;
							}
							success = pdb.OpenActualFileWithPassword(pd.Password);
						}
						if (success)
						{
							source = pdb;
						}
						else
						{
							// On cancel the database is closed, so source remains null.
							pdb.Close();
						}
						break;
					case ".mlp3template":
						try
						{
							PortfolioFile pf = new PortfolioFile(ofd.FileName);
							source = pf;
						}
						catch (Exception)
						{
							Common.NotifyUser("Unable to open the chosen template file.");
						}
						break;
					default:
						Common.NotifyUser("Unknown file type.");
						break;
				}
				FriendlySource = ofd.FileName;
				reload();
			}
		}

		private void reload()
		{
			// With no source the list is emptied rather than left null, so selectall and
			// importData still have a list to work on.
			if (source == null)
			{
				Templates = new List<itemtoimport>();
				FriendlySource = "No Source";
				return;
			}
			if (ShowStatements == true)
				updateTemplates();
			else
				updateReportTemplates();
		}

		private void updateTemplates()
		{
			// Entries are listed sorted by name.
			IOrderedEnumerable<Template> r = source.Read<Template>().OrderBy(t => t.name);
			List<itemtoimport> temp = new List<itemtoimport>();
			foreach (Template t in r)
			{
				temp.Add(new itemtoimport()
				{
					Descripiton = t.Description,
					IsSelected = false,
					Name = t.name,
					sourceGuid = t.TemplateID
				});
			}
			Templates = temp;
		}
		private void updateReportTemplates()
		{
			IOrderedEnumerable<ReportTemplate> r = source.Read<ReportTemplate>().OrderBy(t => t.name);
			List<itemtoimport> temp = new List<itemtoimport>();
			foreach (ReportTemplate t in r)
			{
				temp.Add(new itemtoimport()
				{
					Descripiton = t.ReportType.ToString(),
					IsSelected = false,
					Name = t.name,
					sourceGuid = t.ReportTemplateID
				});
			}
			Templates = temp;
		}

		private void importData()
		{
			// The record type follows ShowStatements, which matches the list because every toggle
			// reloads it.
			foreach (itemtoimport temp in Templates.Where(tt => tt.IsSelected))
			{
				if (ShowStatements)
					importTemplate(temp.sourceGuid);
				else
					importReportTemplate(temp.sourceGuid);
			}
			Common.NotifyUser("Import complete.");
		}

		public void importTemplate(Guid id)
		{
			// The id is passed to PortfolioFile.FindTemplate with both connectors, and the Guid it
			// returns is read from the destination; a null read ends the import of that item.
			Guid target = PortfolioFile.FindTemplate(source, (IDataConnector)portfolio, id);
			Template match = ((IDataConnector)portfolio).Read<Template>(target);
			if (match == null)
				return;
			string name = match.name;
			int version = 1;
			// Renames on a clash with a different template: "Loan" becomes "Loan2", then "Loan3"
			// if "Loan2" is also taken. The suffix is appended with no separator, and the record
			// is written back only when it was renamed.
			while (((IDataConnector)portfolio).Matches<Template>(tt => tt.name == match.name && tt.TemplateID != target).Length > 0)
			{
				version++;
				match.name = name + version.ToString();
			}
			if (version > 1)
				((IDataConnector)portfolio).Write(match);
		}

		private void importReportTemplate(Guid id)
		{
			// Same steps as importTemplate, for report templates, using PortfolioFile.FindReport.
			Guid target = PortfolioFile.FindReport(source, (IDataConnector)portfolio, id);
			ReportTemplate match = ((IDataConnector)portfolio).Read<ReportTemplate>(target);
			if (match == null)
				return;
			string name = match.name;
			int version = 1;
			while (((IDataConnector)portfolio).Matches<ReportTemplate>(tt => tt.name == match.name && tt.ReportTemplateID != target).Length > 0)
			{
				version++;
				match.name = name + version.ToString();
			}
			if (version > 1)
				((IDataConnector)portfolio).Write(match);
		}

		public void cleanup()
		{
			if (source != null)
			{
				(source as IDisposable).Dispose();
				source = null;
			}
		}

		public void Dispose()
		{
			cleanup();
		}
	}

	/// <summary>
	/// Plain holder for one row of the list; IsSelected is set by bound controls or selectall and
	/// read by importData.
	/// </summary>
	public class itemtoimport
	{
		private bool _selected;
		private string _name;
		private string _desc;
		private Guid _id;

		public bool IsSelected { get { return _selected; } set { _selected = value; } }
		public string Name { get { return _name; } set { _name = value; } }
		public string Descripiton { get { return _desc; } set { _desc = value; } }
		public Guid sourceGuid { get { return _id; } set { _id = value; } }
	}
}
