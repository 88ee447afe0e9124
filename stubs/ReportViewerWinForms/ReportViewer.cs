// Stand-in for Microsoft's RDLC report viewer for Windows Forms (Microsoft.Reporting.WinForms), which
// no package registry serves. 004's ReportViewerDialog hosts it; this viewer renders no RDLC layout: it
// keeps the report's name, data sources and parameters as the dialog sets them and shows them as a
// plain listing (each data source with its number of rows, each parameter with its values).
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : Control
    {
        public LocalReport LocalReport { get; } = new LocalReport();

        /// <summary>
        /// Shows the report as it now stands.
        /// </summary>
        public void RefreshReport()
        {
            Text = LocalReport.Describe();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle);
        }
    }

    public class LocalReport
    {
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        public string ReportEmbeddedResource { get; set; }

        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        /// <summary>
        /// Sets the parameters given, in place of those of the same name.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            foreach (var parameter in values)
            {
                parameters.RemoveAll(p => p.Name == parameter.Name);
                parameters.Add(parameter);
            }
        }

        public IList<ReportParameter> GetParameters() => parameters.AsReadOnly();

        internal string Describe()
        {
            var text = new StringBuilder(ReportEmbeddedResource ?? "").AppendLine();
            foreach (var source in DataSources)
                text.AppendLine(source.Name + ": " + ((source.Value as IEnumerable)?.Cast<object>().Count() ?? (source.Value == null ? 0 : 1)) + " rows");
            foreach (var parameter in parameters)
                text.AppendLine(parameter.Name + " = " + string.Join(", ", parameter.Values));
            return text.ToString();
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, params string[] values)
        {
            Name = name;
            Values = new List<string>(values);
        }

        public string Name { get; set; }

        public List<string> Values { get; }
    }
}
