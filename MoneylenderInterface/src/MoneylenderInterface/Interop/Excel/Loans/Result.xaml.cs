using Microsoft.Win32;
using MoneylenderEntities;
using MoneylenderInterface.Interop.Excel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Office.Interop.Excel;
using MoneylenderEntities.Models;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// Interaction logic for Result.xaml
    /// </summary>
    public partial class Result : System.Windows.Controls.Page
    {
        /// <summary>
        /// Loads the page markup; the grid is empty.
        /// </summary>
        public Result()
        {
            InitializeComponent();
        }
    }


    public class ResultFile
    {
    }


    /// <summary>
    /// Adds to a EvlatiaValue how its value was obtained and a type name.
    /// SpecialtyConfigRecord.GetValue sets Kind to Constant when the value comes from typed text.
    /// </summary>
    public class EvlatiaValueWithKind : EvlatiaValue
    {
        /// <summary>
        /// Kind
        /// </summary>
        public NVKinds Kind
        {
            get;
            set;
        }

        /// <summary>
        /// DataType
        /// </summary>
        public string DataType
        {
            get;
            set;
        }

        /// <summary>
        /// Constant marks a value built from typed text. Reordering these members changes their
        /// underlying numbers.
        /// </summary>
        public enum NVKinds
        {
            Constant,
            Enum,
            Map
        }
    }
}
