using System;
using System.Collections.ObjectModel;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Reports.ViewModels
{
    /// <summary>
    /// Edits one report template of the portfolio (a new one for Guid.Empty): its name, kind,
    /// default dates and loans, print settings, its columns (in order) and its filters. Nothing is
    /// stored until Save.
    /// </summary>
    public class EditReportVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private ReportColumn selectedColumn;
        private ReportFilter selectedFilter;
        private RelayCommand doSomething;

        /// <summary>
        /// The kinds of report that 005 runs.
        /// </summary>
        public static ReportTemplateTypes[] ReportTypes { get; } = Enum.GetValues(typeof(ReportTemplateTypes)).Cast<ReportTemplateTypes>().Where(t => ReportRun.Create(t) != null).ToArray();
        public static Array DateTypes { get; } = Enum.GetValues(typeof(ReportFilterDateTypes));
        public static Array LoanStatuses { get; } = Enum.GetValues(typeof(ReportFilterLoanStatus));
        public static Array PrintSettings { get; } = Enum.GetValues(typeof(ReportPrinterDefaults));
        public static Array ColumnFormats { get; } = Enum.GetValues(typeof(ReportColumnFormats));
        public static Array Summations { get; } = Enum.GetValues(typeof(ReportSummationOption));
        public static Array FilterTypes { get; } = Enum.GetValues(typeof(ReportFilterTypes));

        public EditReportVM(IPortfolioAccess portfolio, Guid reportID)
        {
            this.portfolio = portfolio;
            Report = reportID == Guid.Empty ? null : portfolio.Read<ReportTemplate>(reportID);
            if (Report == null)
            {
                Report = new ReportTemplate { ReportTemplateID = Guid.NewGuid(), ReportName = "New Report", ReportType = ReportTemplateTypes.Payment, DefaultDates = ReportFilterDateTypes.AllTime, ShowOnMenu = true };
                Report.SortOrder = portfolio.Read<ReportTemplate>().Select(r => r.SortOrder).DefaultIfEmpty(0).Max() + 1;
            }
            Columns = new ObservableCollection<ReportColumn>(portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == Report.ReportTemplateID).OrderBy(c => c.ColumnSortNumber));
            Filters = new ObservableCollection<ReportFilter>(portfolio.Matches<ReportFilter>(f => f.ReportTemplateID == Report.ReportTemplateID));
        }

        /// <summary>
        /// The template being edited; its fields are bound directly.
        /// </summary>
        public ReportTemplate Report { get; }

        public ObservableCollection<ReportColumn> Columns { get; }

        public ObservableCollection<ReportFilter> Filters { get; }

        public ReportColumn SelectedColumn
        {
            get => selectedColumn;
            set => SetProperty(() => SelectedColumn, ref selectedColumn, value);
        }

        public ReportFilter SelectedFilter
        {
            get => selectedFilter;
            set => SetProperty(() => SelectedFilter, ref selectedFilter, value);
        }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "ColumnAdd": AddColumn("Column " + (Columns.Count + 1), ""); break;
                case "ColumnRemove": Columns.Remove(SelectedColumn); break;
                case "ColumnUp": MoveColumn(-1); break;
                case "ColumnDown": MoveColumn(1); break;
                case "FilterAdd": AddFilter("", ReportFilterTypes.Equals, ""); break;
                case "FilterRemove": Filters.Remove(SelectedFilter); break;
            }
        }));

        /// <summary>
        /// Adds a column at the end: its heading and the property path of its value (such as
        /// "Amount" or "Loan:AccountNumber").
        /// </summary>
        public ReportColumn AddColumn(string heading, string definition, ReportColumnFormats format = ReportColumnFormats.None, ReportSummationOption summation = ReportSummationOption.None)
        {
            var column = new ReportColumn { ReportColumnID = Guid.NewGuid(), ReportTemplateID = Report.ReportTemplateID, ColumnHeading = heading, ColumnDefinition = definition, Format = format, SummationOption = summation, Width = 100 };
            Columns.Add(column);
            SelectedColumn = column;
            return column;
        }

        public ReportFilter AddFilter(string fieldName, ReportFilterTypes type, string value)
        {
            var filter = new ReportFilter { ReportFilterID = Guid.NewGuid(), ReportTemplateID = Report.ReportTemplateID, FieldName = fieldName, FilterType = type, Value = value };
            Filters.Add(filter);
            SelectedFilter = filter;
            return filter;
        }

        private void MoveColumn(int step)
        {
            int index = Columns.IndexOf(SelectedColumn);
            if (index < 0 || index + step < 0 || index + step >= Columns.Count)
                return;
            var column = SelectedColumn;
            Columns.Move(index, index + step);
            SelectedColumn = column;
        }

        /// <summary>
        /// Stores the template, its columns in their order, and its filters; columns and filters
        /// removed here are deleted.
        /// </summary>
        public void Save()
        {
            portfolio.Write(Report);
            foreach (var old in portfolio.Matches<ReportColumn>(c => c.ReportTemplateID == Report.ReportTemplateID).Where(c => !Columns.Any(k => k.ReportColumnID == c.ReportColumnID)))
                portfolio.Delete(old);
            foreach (var old in portfolio.Matches<ReportFilter>(f => f.ReportTemplateID == Report.ReportTemplateID).Where(f => !Filters.Any(k => k.ReportFilterID == f.ReportFilterID)))
                portfolio.Delete(old);
            for (int i = 0; i < Columns.Count; i++)
            {
                Columns[i].ReportTemplateID = Report.ReportTemplateID;
                Columns[i].ColumnSortNumber = i + 1;
                portfolio.Write(Columns[i]);
            }
            foreach (var filter in Filters)
            {
                filter.ReportTemplateID = Report.ReportTemplateID;
                portfolio.Write(filter);
            }
        }
    }
}
