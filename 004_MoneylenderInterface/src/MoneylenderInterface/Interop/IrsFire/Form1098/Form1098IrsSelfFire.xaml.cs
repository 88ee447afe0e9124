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

namespace MoneylenderInterface.Interop.IrsFire.Form1098
{
    /// <summary>
    /// Interaction logic for Form1098IrsSelfFire.xaml
    /// </summary>
    public partial class Form1098IrsSelfFire : Page
    {
        /// <summary>
        /// Page for the step where the user files directly with the tax authority. It only loads
        /// its XAML.
        /// </summary>
        public Form1098IrsSelfFire()
        {
            InitializeComponent();
        }
    }
}
