/*
 * Shows a local report: after construction, SetReportViewer loads an embedded report definition,
 * its data sources and optional parameters, then renders.
 */
#region

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Reporting.WinForms;

#endregion

namespace MoneylenderInterface.Views.Reports
{
    /// <summary>
    ///     Interaction logic for ReportViewerDialog.xaml
    /// </summary>
    public partial class ReportViewerDialog : Window
    {
        public ReportViewerDialog()
        {
            InitializeComponent();
        }

        public void SetReportViewer(string embeddedResourcePath, List<ReportDataSource> reportDataSources,
            List<ReportParameter> reportParameters = null)
        {
            reportViewer.LocalReport.ReportEmbeddedResource = embeddedResourcePath;

            // Clearing first means a repeat call replaces, rather than adds to, the previous data
            // sources.
            reportViewer.LocalReport.DataSources.Clear();
            foreach (var reportDataSource in reportDataSources)
            {
                reportViewer.LocalReport.DataSources.Add(reportDataSource);
            }

            if (reportParameters != null)
            {
                reportViewer.LocalReport.SetParameters(reportParameters);
            }

            // Runs last so the report renders with the definition, data and parameters set above.
            reportViewer.RefreshReport();
        }
    }
}
