/*
 * Manages the portfolio's report templates behind a report manager view. It loads them from an
 * IPortfolioAccess and exposes the list, a single and a multiple selection, and flags that enable
 * moving a report up or down. Named command strings are routed to actions. Each action that
 * changes data writes to or deletes from the portfolio and then calls Create, which rereads and
 * re-sorts the list and reselects the earlier selection by Uid. Visible reports keep their order
 * through IndexNo, and reports hidden by ReportMenu get IndexNo 0 and sort after the visible ones.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface;
using MoneylenderInterface.Reports.Views;
using MoneylenderInterface.Templates;
using MoneylenderInterface.Views.File;
using MineDex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;

namespace MoneylenderInterface.Reports.ViewModels
{
    public class ReportManagerVM : BaseNotify
    {
        /// <summary>
        /// Set only by the portfolio constructor; the parameterless constructor leaves it null and
        /// loads nothing, so Create and the commands depend on the other constructor.
        /// </summary>
        private IPortfolioAccess m_portfolio;

        private List<ReportTemplate> _Reports;
        private ReportTemplate _SelectedReport;
        /// <summary>
        /// Multiple selection read by delete and export; unlike the other properties its setter
        /// raises no change notification.
        /// </summary>
        private List<ReportTemplate> _SelectedReports;
        private bool _IsReportSelected;
        private bool _CanMoveUp;
        private bool _CanMoveDown;
        private RelayCommand _DoSomething;

        public ReportManagerVM()
        {
        }

        public ReportManagerVM(IPortfolioAccess portfolio)
        {
            m_portfolio = portfolio;

            Create();
        }

        private void Create()
        {
            // The old selection is kept before Reports is replaced and matched by Uid, not by
            // reference. Sort example: visible A (IndexNo 2), visible B (IndexNo 1) and hidden C
            // load as B, A, C.
            var selectedRpt = SelectedReport;
            var dislays = m_portfolio.Read<ReportTemplate>().OrderByDescending(m => m.IsVisible).ThenBy(m => m.IndexNo).ThenBy(m => m.ReportName).ToList();
            Reports = dislays;
            if (selectedRpt != null)
            {
                // A selected report that no longer exists yields null here, which clears the
                // selection and both move flags; with no earlier selection the setter is not
                // called at all.
                SelectedReport = dislays.FirstOrDefault(m => m.Uid == selectedRpt.Uid);
            }
        }

        public List<ReportTemplate> Reports
        {
            get => _Reports;
            set => SetProperty(() => Reports, ref _Reports, value);
        }

        public ReportTemplate SelectedReport
        {
            get => _SelectedReport;
            set
            {
                SetProperty(() => SelectedReport, ref _SelectedReport, value);
                // IsReportSelected is set first because both move flags below read it.
                IsReportSelected = SelectedReport != null;
                // Example with visible IndexNos 1, 2 and 3: selecting 1 gives up false and down
                // true, selecting 3 gives up true and down false, and a hidden report gives both
                // false.
                CanMoveUp = IsReportSelected && SelectedReport.IsVisible && SelectedReport.IndexNo > Reports.Where(m => m.IsVisible).Min(m => m.IndexNo);
                CanMoveDown = IsReportSelected && SelectedReport.IsVisible && SelectedReport.IndexNo < Reports.Where(m => m.IsVisible).Max(m => m.IndexNo);
            }
        }

        public List<ReportTemplate> SelectedReports
        {
            get => _SelectedReports;
            set => _SelectedReports = value;
        }

        public bool IsReportSelected
        {
            get => _IsReportSelected;
            set => SetProperty(() => IsReportSelected, ref _IsReportSelected, value);
        }

        public bool CanMoveUp
        {
            get => _CanMoveUp;
            set => SetProperty(() => CanMoveUp, ref _CanMoveUp, value);
        }

        public bool CanMoveDown
        {
            get => _CanMoveDown;
            set => SetProperty(() => CanMoveDown, ref _CanMoveDown, value);
        }

        public RelayCommand DoSomething
        {
            get
            {
                // Built once and cached; the parameter is cast to string and matched to an action
                // name, and unknown names do nothing.
                return _DoSomething = _DoSomething ?? new RelayCommand((s) =>
                {
                    switch ((string)s)
                    {
                        case "ReportNew": ReportNew(); break;
                        case "ReportEdit": ReportEdit(); break;
                        case "ReportDelete": ReportDelete(); break;
                        case "ReportRevert": ReportRevert(); break;
                        case "ReportMenu": ReportMenu(); break;
                        case "ReportUp": Up(); break;
                        case "ReportDown": Down(); break;
                        case "ReportImport": Import(); break;
                        case "ReportExport": Export(); break;
                        case "ReportCopy": Copy(); break;
                        default: break;
                    }
                });
            }
        }

        private void ReportNew()
        {
            var krt = new EditReportVM(m_portfolio, Guid.Empty);
            var dlg = new EditReport() { DataContext = krt, Owner = Application.Current.MainWindow };
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true saves; false or null
            // discards the edit. Save runs after the dialog closes, and Create then reloads the
            // list.
            if (result == true)
            {
                krt.Save();
                Create();
            }
        }

        private void ReportEdit()
        {
            if (SelectedReport == null) return;
            var krt = new EditReportVM(m_portfolio, SelectedReport.Uid);
            var dlg = new EditReport() { DataContext = krt, Owner = Application.Current.MainWindow };
            var result = dlg.ShowDialog();
            if (result == true)
            {
                krt.Save();
                Create();
            }
        }

        private void ReportDelete()
        {
            // With no multiple selection nothing is deleted. One confirmation covers the whole
            // batch, worded with a count for several reports or with SelectedReport's name for
            // one.
            if (SelectedReports == null || SelectedReports.Count < 1) return;

            if (SelectedReports != null && SelectedReports.Count > 1)
            {
                if (!Common.ShowConfirmation(
                    "Are you sure you want to delete these " + SelectedReports.Count.ToString() + " reports?",
                    "Confirm Delete"))
                    return;
            }
            else
            {
                if (!Common.ShowConfirmation(
                    "Are you sure you want to permanently delete " + SelectedReport.ReportName + "?",
                    "Confirm Delete"))
                    return;
            }

            foreach (var item in SelectedReports)
            {
                ReportDelete(item);
            }

            Create();
        }

        /// <summary>
        /// Filters and columns whose ReportTemplateID matches are deleted before the template, so
        /// none remain pointing at the removed Uid.
        /// </summary>
        private void ReportDelete(ReportTemplate item)
        {
            foreach (var flt in m_portfolio.Matches<ReportFilter>(ff => ff.ReportTemplateID == item.Uid))
            {
                m_portfolio.Delete(flt);
            }
            foreach (var col in m_portfolio.Matches<ReportColumn>(cc => cc.ReportTemplateID == item.Uid))
            {
                m_portfolio.Delete(col);
            }
            m_portfolio.Delete(item);
        }

        private void ReportRevert()
        {
            var res = Common.ShowConfirmation(
                "Clear all reports in this portfolio and then add the reports that come with Moneylender?",
                "Confirm Reset All Reports");
            if (res == false) return;

            // The reset deletes filters, columns and templates, so no filter is left to attach to a
            // shipped template that comes back under its old Uid.
            foreach (var item in m_portfolio.Read<ReportFilter>())
            {
                m_portfolio.Delete(item);
            }
            foreach (var item in m_portfolio.Read<ReportColumn>())
            {
                m_portfolio.Delete(item);
            }
            foreach (var item in m_portfolio.Read<ReportTemplate>())
            {
                m_portfolio.Delete(item);
            }

            // Shipped templates are read from Common.DefaultTemplatesFile and copied into the
            // portfolio one Uid at a time; the using block disposes the source store afterwards.
            using (var source = new OneFileStore(Common.DefaultTemplatesFile))
            {
                foreach (var item in source.Read<ReportTemplate>())
                {
                    OneFileStore.Copy(source, m_portfolio, item.Uid);
                }
            }
            Create();
        }

        private void Copy()
        {
            // Copy returns the Uid of the new record, which is read back so it can be renamed.
            var rptGuid = OneFileStore.Copy(m_portfolio, m_portfolio, SelectedReport.Uid);
            var rpt = m_portfolio.Read<ReportTemplate>(rptGuid);

            // The suffix starts at 2 and climbs until the name plus suffix is unused in Reports,
            // which does not yet hold the copy. Example: copying "Loans" while "Loans2" exists
            // gives "Loans3".
            int i = 2;
            // A null name becomes empty, so the copy is named "2", "3" and so on.
            rpt.ReportName = rpt.ReportName ?? "";

            while (Reports.Any(m => m.ReportName == rpt.ReportName + i.ToString()))
            {
                ++i;
            }
            rpt.ReportName = rpt.ReportName + i.ToString();

            m_portfolio.Write(rpt);
            Create();
            // Selecting the copy after the reload also recomputes the move flags for it.
            SelectedReport = Reports.FirstOrDefault(m => m.Uid == rptGuid);
        }

        private void ReportMenu()
        {
            if (SelectedReport == null) return;
            SelectedReport.IsVisible = !SelectedReport.IsVisible;
            if (SelectedReport.IsVisible)
            {
                // A newly shown report goes last: the largest IndexNo over all reports plus one,
                // so visible 1 to 4 gives 5.
                SelectedReport.IndexNo = Reports.Max(m => m.IndexNo) + 1;
            }
            else
            {
                SelectedReport.IndexNo = 0;
            }
            m_portfolio.Write(SelectedReport);
            Create();
        }

        private void Up()
        {
            if (SelectedReport == null) return;
            // The visible reports are taken in display order, and the selected one swaps with its
            // predecessor. All of them are renumbered from 1 and written back. Example: A, B, C
            // with C selected becomes A, C, B with IndexNo 1, 2, 3, which also closes any gaps. An
            // index of 0 (already first) or -1 (hidden) changes nothing.
            List<ReportTemplate> ordered = Reports.Where(m => m.IsVisible).ToList();
            var ndx = ordered.FindIndex(m => m.Uid == SelectedReport.Uid);
            if (ndx > 0)
            {
                var item = ordered[ndx];
                ordered.RemoveAt(ndx);
                ordered.Insert(ndx - 1, item);
                for (int i = 0; i < ordered.Count; i++)
                {
                    ordered[i].IndexNo = i + 1;
                    m_portfolio.Write(ordered[i]);
                }
                Create();
            }
        }

        private void Down()
        {
            if (SelectedReport == null) return;
            List<ReportTemplate> ordered = Reports.Where(m => m.IsVisible).ToList();
            var ndx = ordered.FindIndex(m => m.Uid == SelectedReport.Uid);
            // Mirror of Up: -1 (hidden) and the last position are excluded, so the selected report
            // swaps with its successor before renumbering.
            if (ndx >= 0 && ndx < ordered.Count - 1)
            {
                var item = ordered[ndx];
                ordered.RemoveAt(ndx);
                ordered.Insert(ndx + 1, item);
                for (int i = 0; i < ordered.Count; i++)
                {
                    ordered[i].IndexNo = i + 1;
                    m_portfolio.Write(ordered[i]);
                }
                Create();
            }
        }

        private void Import()
        {
            // The import dialog's view model is disposed once the dialog closes, and the list is
            // reloaded whatever the dialog returned.
            var vm = new ImportTemplatesVM(m_portfolio) { ShowStatements = false };
            var dlg = new ImportTemplatesDialog() { DataContext = vm, Owner = Application.Current.MainWindow };
            dlg.ShowDialog();
            vm.Dispose();
            Create();
        }

        private void Export()
        {
            var dlg = new Forms.SaveFileDialog();
            dlg.Filter = "Template Files (*.mlp3template)|*.mlp3template|All Files (*.*)|*.*";
            dlg.FilterIndex = 0;
            dlg.Title = "Choose Export Target File";
            dlg.CheckFileExists = false;
            
            if (dlg.ShowDialog() == Forms.DialogResult.OK)
            {
                // An existing file ending in ".mlp3" (a case-sensitive match) is treated as a
                // portfolio; any other name is written as a standalone template file.
                if (System.IO.File.Exists(dlg.FileName) && dlg.FileName.EndsWith(".mlp3"))
                {
                    // Portfolio - open and ask for the password until it is accepted
                    MoneylenderStore target = new MoneylenderStore();
                    target.Open(dlg.FileName);

                    // The default password is tried first, so a portfolio that uses it opens
                    // without a prompt. Cancelling the prompt closes the target and returns
                    // without exporting.
                    string pw = MoneylenderStore.DefaultPassword;
                    while (target.OpenActualFileWithPassword(pw) == false)
                    {
                        var pwd = new PasswordDialog() { DataContext = new PasswordData() };
                        if (pwd.ShowDialog() == false)
                        {
                            target.Close();
                            return;
                        }
                        pw = ((PasswordData)pwd.DataContext).Password;
                    }

                    // Copy report templates

                    Export(target);

                    target.Close();
                }
                else
                {
                    try
                    {
                        // Standalone template file
                        var fstore = new OneFileStore(dlg.FileName);

                        // Copy report templates
                        Export(fstore);

                        fstore.RenderNow();
                    }
                    catch
                    {
                        Common.ShowMessage("The template file appears to be corrupt.  Please choose a different file.");
                    }
                }
            }
        }

        /// <summary>
        /// Both export paths share this method: each selected template is copied by Uid from the
        /// portfolio into the given target.
        /// </summary>
        public void Export(IDataConnector target)
        {
            foreach (var item in SelectedReports)
            {
                OneFileStore.Copy(m_portfolio, target, item.Uid);
            }
        }
    }
}
