using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.BackplaneProcess;
using MoneylenderInterface.Templates.NewTemplate;
using Forms = System.Windows.Forms;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Templates ▸ Manage Templates: the portfolio's templates, in menu order; new (the new-template
    /// wizard), edit (its text, shapes and images), copy, delete, show on or hide from the
    /// Templates menu, move up and down the menu, import (from the templates file included with
    /// Moneylender, a template file or another portfolio) and export to a template file.
    /// </summary>
    public class ManageTemplatesVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private List<Template> templates;
        private Template selectedTemplate;
        private List<Template> selectedTemplates = new List<Template>();
        private RelayCommand doSomething;

        public ManageTemplatesVM(IPortfolioAccess portfolio)
        {
            this.portfolio = portfolio;
            Reload();
        }

        public List<Template> Templates
        {
            get => templates;
            set => SetProperty(() => Templates, ref templates, value);
        }

        public Template SelectedTemplate
        {
            get => selectedTemplate;
            set
            {
                SetProperty(() => SelectedTemplate, ref selectedTemplate, value);
                OnPropertyChanged(() => IsTemplateSelected);
            }
        }

        public bool IsTemplateSelected => SelectedTemplate != null;

        /// <summary>
        /// The templates selected in the list (the dialog hands them on); delete, copy and export
        /// work on them.
        /// </summary>
        public List<Template> SelectedTemplates
        {
            get => selectedTemplates;
            set
            {
                selectedTemplates = value ?? new List<Template>();
                SelectedTemplate = selectedTemplates.FirstOrDefault();
            }
        }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "TemplateNew": New(); break;
                case "TemplateEdit": Edit(); break;
                case "TemplateCopy": Copy(); break;
                case "TemplateDelete": Delete(); break;
                case "TemplateMenu": ShowOrHide(); break;
                case "TemplateUp": Move(-1); break;
                case "TemplateDown": Move(1); break;
                case "TemplateImport": Import(); break;
                case "TemplateExport": Export(); break;
            }
        }));

        /// <summary>
        /// Templates on the menu first, in menu order, then the others by name.
        /// </summary>
        private void Reload()
        {
            Guid selected = SelectedTemplate?.TemplateID ?? Guid.Empty;
            Templates = portfolio.Read<Template>().OrderByDescending(t => t.ShowOnMenu).ThenBy(t => t.ShowOnMenu ? t.MenuOrder : 0).ThenBy(t => t.Title).ToList();
            SelectedTemplate = Templates.FirstOrDefault(t => t.TemplateID == selected);
        }

        /// <summary>
        /// The new-template wizard; on Finish the template is stored and selected.
        /// </summary>
        private void New()
        {
            var wizard = new BackplaneTemplate(portfolio);
            wizard.Initialise();
            if (new MultistepWindow { DataContext = wizard, Title = "New Template", Owner = Application.Current.MainWindow }.ShowDialog() == true)
            {
                selectedTemplate = wizard.Finish();
                Reload();
            }
        }

        private void Edit()
        {
            if (SelectedTemplate == null)
                return;
            new EditTemplate { DataContext = new EditTemplateVM(portfolio, SelectedTemplate), Owner = Application.Current.MainWindow }.ShowDialog();
            Reload();
        }

        /// <summary>
        /// Copies the selected templates, each named after its original with the first free
        /// number ("Statement2").
        /// </summary>
        private void Copy()
        {
            foreach (var template in SelectedTemplates.ToList())
            {
                var copy = portfolio.Read<Template>(OneFileStore.Copy(portfolio, portfolio, template.TemplateID));
                int i = 2;
                while (portfolio.Read<Template>().Any(t => t.Title == template.Title + i))
                    i++;
                copy.Title = template.Title + i;
                portfolio.Write(copy);
                selectedTemplate = copy;
            }
            Reload();
        }

        /// <summary>
        /// Deletes the selected templates with their items, their chains and the chains that
        /// print them after another template.
        /// </summary>
        private void Delete()
        {
            if (SelectedTemplates.Count == 0 || !Common.ShowConfirmation(SelectedTemplates.Count > 1 ? "Are you sure you want to delete these " + SelectedTemplates.Count + " templates?" : "Are you sure you want to permanently delete " + SelectedTemplates[0].Title + "?", "Confirm Delete"))
                return;
            foreach (var template in SelectedTemplates)
            {
                Guid id = template.TemplateID;
                foreach (var text in portfolio.Matches<TemplateText>(t => t.TemplateID == id))
                {
                    portfolio.clearBinary(text.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data));
                    portfolio.Delete(text);
                }
                foreach (var image in portfolio.Matches<TemplateImage>(t => t.TemplateID == id))
                {
                    portfolio.clearBinary(image.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image));
                    portfolio.Delete(image);
                }
                foreach (var shape in portfolio.Matches<TemplateShape>(t => t.TemplateID == id))
                    portfolio.Delete(shape);
                foreach (var chain in portfolio.Read<TemplateChain>().Where(c => c.TemplateID == id || (c.ChainType == TemplateChain.ChainTypes.Template && c.ChildID == id)))
                    portfolio.Delete(chain);
                portfolio.Delete(template);
            }
            SelectedTemplates = null;
            Reload();
        }

        /// <summary>
        /// A template shown again goes to the end of the menu; a hidden one leaves it.
        /// </summary>
        private void ShowOrHide()
        {
            if (SelectedTemplate == null)
                return;
            SelectedTemplate.ShowOnMenu = !SelectedTemplate.ShowOnMenu;
            SelectedTemplate.MenuOrder = SelectedTemplate.ShowOnMenu ? Templates.Where(t => t.ShowOnMenu).Select(t => t.MenuOrder).DefaultIfEmpty(0).Max() + 1 : 0;
            portfolio.Write(SelectedTemplate);
            Reload();
        }

        /// <summary>
        /// Moves the selected template one place on the menu, numbering the menu's templates from 1.
        /// </summary>
        private void Move(int step)
        {
            if (SelectedTemplate == null || !SelectedTemplate.ShowOnMenu)
                return;
            var menu = Templates.Where(t => t.ShowOnMenu).ToList();
            int index = menu.FindIndex(t => t.TemplateID == SelectedTemplate.TemplateID);
            if (index + step < 0 || index + step >= menu.Count)
                return;
            var moved = menu[index];
            menu.RemoveAt(index);
            menu.Insert(index + step, moved);
            for (int i = 0; i < menu.Count; i++)
            {
                menu[i].MenuOrder = i + 1;
                portfolio.Write(menu[i]);
            }
            Reload();
        }

        private void Import()
        {
            using (var vm = new ImportTemplatesVM(portfolio) { ShowStatements = true })
                new ImportTemplatesDialog { DataContext = vm, Owner = Application.Current.MainWindow }.ShowDialog();
            Reload();
        }

        private void Export()
        {
            if (SelectedTemplates.Count == 0)
                return;
            var dialog = new Forms.SaveFileDialog { Filter = "Template Files (*.mlp3template)|*.mlp3template", Title = "Choose Export Target File", CheckFileExists = false };
            if (dialog.ShowDialog() != Forms.DialogResult.OK)
                return;
            using (var file = new OneFileStore(dialog.FileName))
                Export(file);
        }

        /// <summary>
        /// Copies the selected templates, with their items and chains, into the target.
        /// </summary>
        public void Export(IDataConnector target)
        {
            foreach (var template in SelectedTemplates)
                OneFileStore.Copy(portfolio, target, template.TemplateID);
        }
    }
}
