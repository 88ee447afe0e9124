/*
 * Defines the AdditionalRecord page and SpecialtyConfigRecord, which holds one configurable entry:
 * a name, a raw value, a list of choices, typed text, a chosen option, a type label and a
 * reflected property. Most members are plain get/set pairs, but DataType formats its label for
 * display and GetValue picks either the typed text or the chosen option as the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MoneylenderEntities.Models;
using MoneylenderEntities.Values;
using FendaFen;
using EvlatiaNetwork;

namespace MoneylenderInterface.Interop.Excel.Loans
{
    /// <summary>
    /// Interaction logic for AdditionalRecord.xaml
    /// </summary>
    public partial class AdditionalRecord : Page
    {
        /// <summary>
        /// Builds the page's XAML-defined content, so named elements can be used only after this
        /// call.
        /// </summary>
        public AdditionalRecord()
        {
            InitializeComponent();
        }
    }

    public class SpecialtyConfigRecord
    {
        private string name;
        private object recordValue;
        private List<EvlatiaValueWithKind> options;
        private string text;
        private EvlatiaValueWithKind selectedValue;
        private PropertyInfo propertyInfo;

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        public object Value
        {
            get
            {
                return recordValue;
            }

            set
            {
                recordValue = value;
            }
        }

        /// <summary>
        /// Options
        /// </summary>
        public List<EvlatiaValueWithKind> Options
        {
            get
            {
                return options;
            }

            set
            {
                options = value;
            }
        }

        /// <summary>
        /// Text
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
            }
        }

        /// <summary>
        /// SelectedValue
        /// </summary>
        public EvlatiaValueWithKind SelectedValue
        {
            get
            {
                return selectedValue;
            }

            set
            {
                selectedValue = value;
            }
        }

        /// <summary>
        /// Starts empty, so DataType reads back as an empty suffix until a type name is assigned.
        /// </summary>
        private string dataType = "";
        /// <summary>
        /// DataType
        /// </summary>
        public string DataType
        {
            get
            {
                // The getter returns a decorated form, not the stored text: setting "Decimal"
                // reads back as " (Decimal)", with a leading space for appending after a name,
                // while null or empty reads back as "".
                if (!string.IsNullOrEmpty(dataType)) return " (" + dataType + ")";
                return "";
            }

            set
            {
                dataType = value;
            }
        }

        /// <summary>
        /// pi
        /// </summary>
        public PropertyInfo pi
        {
            get
            {
                return propertyInfo;
            }

            set
            {
                propertyInfo = value;
            }
        }

        public EvlatiaValueWithKind GetValue
        {
            get
            {
                // The selected option is used only when its ToString() equals Text exactly. With
                // nothing selected, or with the text edited after choosing (the option shows
                // "Monthly" and Text is "Monthly2"), the text is used instead.
                if (SelectedValue == null || (SelectedValue != null && SelectedValue.ToString() != Text))
                {
                    // Treat as constant
                    EvlatiaValueWithKind returned = new EvlatiaValueWithKind { DataType = "String" };
                    returned.SetValue(Text);
                    returned.Kind = EvlatiaValueWithKind.NVKinds.Constant;
                    return returned;
                }
                else
                {
                    // Returns the stored option object itself, so it keeps whatever Kind and
                    // DataType it already carries.
                    return SelectedValue;
                }
            }
        }
    }
}
