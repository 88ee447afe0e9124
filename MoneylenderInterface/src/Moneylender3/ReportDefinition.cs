/*
 * Models report parameters and the values passed to them. A ReportParam keeps typed Text beside an
 * optional SelectedValue from Options, and GetValue picks which one the report gets. NodeValue
 * adds a kind and a data type name to TempClass.
 */
using FendaFen;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Moneylender3
{
    public class ReportParam
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public List<NodeValue> Options { get; set; }
        public string Text
        {
            get; set;
        }
        public NodeValue SelectedValue { get; set; }
        /// <summary>
        /// Formats the type for display: "Int32" reads as " (Int32)", and null or empty reads as an
        /// empty string.
        /// </summary>
        public string DataType { get => string.IsNullOrEmpty(dataType) ? "" : " (" + dataType + ")"; set => dataType = value; }
        public PropertyInfo pi { get; set; }
        public NodeValue GetValue
        {
            get
            {
                // Typed text wins when nothing is selected or the selection's text no longer
                // matches Text, and it is wrapped as a new String constant.
                if (SelectedValue == null || (SelectedValue != null && SelectedValue.GetText() != Text))
                {
                    NodeValue val = new NodeValue() { DataType = "String" };
                    val.SetValue(Text);
                    val.Kind = NodeValue.NVKinds.Constant;
                    return val;
                }
                else
                {
                    return SelectedValue;
                }
            }
        }
        string dataType = "";
    }

    public class NodeValue : TempClass
    {
        
        public enum NVKinds
        {
            Constant,
            Enum,
            Map
        }
        public NVKinds Kind { get; set; }
        public string DataType { get; set; }
    }
}
