/*
 * Models a named variable whose value is either one of a list of NVValue options or free text, and
 * works out which of the two applies. GetValue compares SelectedValue against Text. When nothing
 * is selected or the two disagree, it wraps Text in a new string constant; otherwise it returns
 * the selection unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Moneylender3
{
    public class NVVariable
    {
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _name;

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        private object _value;

        public List<NVValue> Options
        {
            get { return _options; }
            set { _options = value; }
        }
        private List<NVValue> _options;

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        private string _text;

        public NVValue SelectedValue
        {
            get { return _selectedValue; }
            set { _selectedValue = value; }
        }
        private NVValue _selectedValue;

        public string DataType
        {
            // Returns the type in parentheses with a leading space, so "Int32" gives " (Int32)". A
            // null or empty type gives an empty string, so the getter does not return what was
            // set.
            get { if (!string.IsNullOrEmpty(_dataType)) return " (" + _dataType + ")"; return ""; }
            set { _dataType = value; }
        }
        private string _dataType = "";

        public PropertyInfo pi
        {
            get { return _propertyInfo; }
            set { _propertyInfo = value; }
        }
        private PropertyInfo _propertyInfo;

        public NVValue GetValue
        {
            get
            {
                // Text takes precedence over the selection: the option is reused only when it is
                // set and its QQXSJGLHJJLVWQRTJWTP() result equals Text exactly.
                if (SelectedValue == null || (SelectedValue!=null && SelectedValue.QQXSJGLHJJLVWQRTJWTP() != Text))
                {
                    // Each call builds a new constant, so callers never share this instance.
                    NVValue constant = new NVValue() { DataType = "String" };
                    constant.LLTJMPKKJGLGTDHDTVDK(Text);
                    constant.Kind = NVValue.NVKinds.Constant;
                    return constant;
                }
                else
                    return SelectedValue;
            }
        }
    }
    public class NVValue:BCFFPFZHRZGPSJCJZDNH
    {
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        private string _dataType;

        public enum NVKinds
        {
            Constant,
            Enum,
            Map
        }

        public  NVKinds Kind { get { return _kind; } set { _kind = value; } }
        private NVKinds _kind;
    }
}
