using Microsoft.Win32;
using MoneylenderEntities;
using MoneylenderInterface.Business;
using MoneylenderInterface.Chat.DataChecks;
using MoneylenderInterface.Reporting;
using MoneylenderInterface.Settings;
using MoneylenderInterface.Settings.ELT;
using MoneylenderInterface.Settings.MISMO;
using MoneylenderInterface.Settings.Org;
using MoneylenderInterface.Todo;
using MoneylenderResources;
using NyxBase;
using NyxLicensing.more;
using NyxLicensing.more.Enums;
using EVLATRA_IRMIS;
using EVLATRA_IRMIS.Classes;
using System.Data.Entity;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Excel
{
    /// <summary>
    /// Interaction logic for BorrowerMapFields.xaml
    /// </summary>
    public partial class BorrowerMapFields : Page
    {
        /// <summary>
        /// Page where spreadsheet columns are mapped to borrower fields.
        /// </summary>
        public BorrowerMapFields()
        {
            InitializeComponent();
        }
    }
}
