using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDataReader;
using MoneylenderEntities3;
using MoneylenderInterface.BackplaneProcess;

namespace MoneylenderInterface.Interop.Excel
{
    /// <summary>
    /// One field of the records an import writes, and the workbook column it is read from ("" for
    /// none).
    /// </summary>
    public class ExcelColumnMapping : ViewModelBase
    {
        private string column;

        public ExcelColumnMapping(string field, string column)
        {
            Field = field;
            this.column = column;
        }

        public string Field { get; }

        public string Column { get => column; set => SetProperty(() => Column, ref column, value); }
    }

    /// <summary>
    /// A wizard (hosted by MultistepWindow) that reads the first sheet of an Excel workbook, whose
    /// first row names the columns, maps the columns to the fields of the records it writes, shows
    /// a preview, imports the rows into the portfolio and sums up what it did.
    /// </summary>
    public abstract class ExcelImportVM : ViewModelBase, IBackplane, IDisposable
    {
        protected IPortfolioAccess data;
        private List<object[]> rows = new List<object[]>();
        private List<string> columns = new List<string>();
        private List<ExcelColumnMapping> mappings = new List<ExcelColumnMapping>();
        private string fileName;
        private DataView preview;
        private string summary;
        private int page;
        private bool canBack, canNext, canFinish;
        private object currentContent;
        private string finishTip = "Finish closes the wizard once the rows are imported.";
        private DoSomethingCommand doSomething;

        protected ExcelImportVM(IPortfolioAccess data)
        {
            this.data = data;
            mappings = Fields.Select(field => new ExcelColumnMapping(field, "")).ToList();
        }

        /// <summary>
        /// The fields of the records written, in the order they are mapped and previewed.
        /// </summary>
        public abstract string[] Fields { get; }

        /// <summary>
        /// The wizard's pages in order; the first chooses the file, the last shows the summary, and
        /// the one before it the preview.
        /// </summary>
        protected abstract Func<object>[] Pages { get; }

        /// <summary>
        /// Writes the rows and tells what was done.
        /// </summary>
        protected abstract string ImportRows();

        public string FileName { get => fileName; set => SetProperty(() => FileName, ref fileName, value); }

        /// <summary>
        /// The workbook's column names, after "" for no column.
        /// </summary>
        public List<string> Columns { get => columns; set => SetProperty(() => Columns, ref columns, value); }

        public List<ExcelColumnMapping> Mappings { get => mappings; set => SetProperty(() => Mappings, ref mappings, value); }

        public DataView Preview { get => preview; set => SetProperty(() => Preview, ref preview, value); }

        public string Summary { get => summary; set => SetProperty(() => Summary, ref summary, value); }

        public bool CanBack { get => canBack; set => SetProperty(() => CanBack, ref canBack, value); }

        public bool CanNext { get => canNext; set => SetProperty(() => CanNext, ref canNext, value); }

        public bool CanFinish { get => canFinish; set => SetProperty(() => CanFinish, ref canFinish, value); }

        public object CurrentContent { get => currentContent; set => SetProperty(() => CurrentContent, ref currentContent, value); }

        public string FinishTip { get => finishTip; set => SetProperty(() => FinishTip, ref finishTip, value); }

        /// <summary>
        /// "Back", "Next" and "Browse" (choose the workbook).
        /// </summary>
        public DoSomethingCommand DoSomething => doSomething ?? (doSomething = new DoSomethingCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "Back":
                    GoTo(page - 1);
                    break;
                case "Next":
                    Next();
                    break;
                case "Browse":
                    BrowseForWorkbook();
                    break;
            }
        }));

        private void BrowseForWorkbook()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Excel Workbook (*.xlsx;*.xls)|*.xlsx;*.xls" };
            if (dialog.ShowDialog() == true)
                FileName = dialog.FileName;
        }

        protected void Start() => GoTo(0);

        protected int Page => page;

        private void Next()
        {
            if (page == 0 && !ReadFile())
                return;
            if (page + 1 == Pages.Length - 2)
                BuildPreview();
            if (page + 1 == Pages.Length - 1)
                Summary = ImportRows();
            GoTo(page + 1);
        }

        protected virtual void GoTo(int next)
        {
            if (next < 0 || next >= Pages.Length)
                return;
            page = next;
            bool last = next == Pages.Length - 1;
            CanBack = next > 0 && !last;
            CanNext = !last;
            CanFinish = last;
            CurrentContent = Pages[next]();
        }

        /// <summary>
        /// Reads the first sheet; its first row names the columns. Fields whose name a column
        /// carries (spaces and case aside) are mapped to it. False, with the reason shown, when the
        /// file can't be read or holds no rows.
        /// </summary>
        public bool ReadFile()
        {
            try
            {
                rows = new List<object[]>();
                using (var stream = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = ExcelReaderFactory.CreateReader(stream))
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                }
            }
            catch (Exception e)
            {
                Common.ShowMessage("Unable to read the workbook: " + e.Message);
                return false;
            }
            if (rows.Count < 2)
            {
                Common.ShowMessage("The workbook's first sheet needs a row of column names and at least one row to import.");
                return false;
            }
            var names = rows[0].Select(cell => Convert.ToString(cell, CultureInfo.InvariantCulture)?.Trim() ?? "").ToList();
            rows.RemoveAt(0);
            Columns = new[] { "" }.Concat(names.Where(name => name.Length > 0)).ToList();
            Func<string, string> key = text => text.Replace(" ", "").ToLowerInvariant();
            foreach (var mapping in Mappings)
                mapping.Column = names.FirstOrDefault(name => name.Length > 0 && key(name) == key(mapping.Field)) ?? "";
            headers = names;
            return true;
        }

        private List<string> headers = new List<string>();

        /// <summary>
        /// The rows read, without the column names.
        /// </summary>
        protected IEnumerable<object[]> Rows => rows;

        /// <summary>
        /// The cell of a row that the field is mapped to, or null.
        /// </summary>
        protected object Cell(object[] row, string field)
        {
            string column = Mappings.FirstOrDefault(mapping => mapping.Field == field)?.Column;
            int index = string.IsNullOrEmpty(column) ? -1 : headers.IndexOf(column);
            return index >= 0 && index < row.Length && !(row[index] is DBNull) ? row[index] : null;
        }

        protected string Text(object[] row, string field) => Convert.ToString(Cell(row, field), CultureInfo.InvariantCulture)?.Trim() ?? "";

        protected double Number(object[] row, string field)
        {
            object cell = Cell(row, field);
            if (cell is double number)
                return number;
            double.TryParse(Convert.ToString(cell, CultureInfo.InvariantCulture)?.Replace("$", "").Replace(",", "").Replace("%", ""), NumberStyles.Any, CultureInfo.InvariantCulture, out number);
            return number;
        }

        protected DateTime Date(object[] row, string field)
        {
            object cell = Cell(row, field);
            if (cell is DateTime date)
                return date.Date;
            if (cell is double serial)
                return DateTime.FromOADate(serial).Date;
            DateTime.TryParse(Convert.ToString(cell, CultureInfo.InvariantCulture), CultureInfo.CurrentCulture, DateTimeStyles.None, out date);
            return date.Date;
        }

        /// <summary>
        /// The rows as the import will read them, one column a field.
        /// </summary>
        public void BuildPreview()
        {
            var table = new System.Data.DataTable();
            foreach (string field in Fields)
                table.Columns.Add(field);
            foreach (var row in rows)
                table.Rows.Add(Fields.Select(field => (object)Text(row, field)).ToArray());
            Preview = table.DefaultView;
        }

        public virtual void Dispose()
        {
            rows.Clear();
        }
    }
}
