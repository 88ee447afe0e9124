/*
 * Describes a named variable that is either typed as free text or picked from a list of option
 * values, and GetValue decides which one to return.
 */
using System;
using System.Collections.Generic;

namespace Brametra
{
    public class EvlatiaVariable
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public List<EvlatiaValue> Options { get; set; }
        public string Text { get; set; }
        public EvlatiaValue SelectedValue { get; set; }

        /// <summary>
        /// Reads back as a suffix in parentheses, so "Int32" gives " (Int32)", while an unset or
        /// empty type gives "".
        /// </summary>
        public string DataType { get => string.IsNullOrEmpty(_DataType) ? "" : " (" + _DataType + ")"; set => _DataType = value; }
        string _DataType = "";

        public System.Reflection.PropertyInfo pi { get; set; }


        public EvlatiaValue GetValue
        {
            get
            {
                // The selection is used only while its displayed text still equals Text, so
                // editing the text after picking an option yields a string constant instead.
                if (SelectedValue == null || (SelectedValue != null && SelectedValue.DisplayValue() != Text))
                {
                    EvlatiaValue n = new EvlatiaValue { DataType = "String" };
                    n.Set(Text);
                    n.Kind = EvlatiaValue.NVKinds.Constant;
                    return n;
                }
                else
                    return SelectedValue;
            }
        }


        
    }

    public class EvlatiaValue : EvlatiaObject
    {
        public enum NVKinds
        {
            Constant,
            Enum,
            Map,
        }

        public NVKinds Kind { get; set; }

        public string DataType { get; set; }
    }
}
