using System.Windows;
using System.Windows.Controls;

using IRS_FIRE;
using IRS_FIRE.Custom;
using IRS_FIRE.Interop.Print1098;
using MoneylenderEntities;
using Microsoft.Win32;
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

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098IrsPrinting.xaml
    /// </summary>
    public partial class Form1098IrsPrinting : Page
    {
        /// <summary>
        /// Page for the printing step of the tax authority filing. It only loads its XAML.
        /// </summary>
        public Form1098IrsPrinting()
        {
            InitializeComponent();
        }
    }
}
