/*
 * Replaces a fixed template tag with a value that is held directly.
 */
using System;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Statements {
	public class TemplateTag: ITemplateTag {

		#region Properties

		public string TagName { get; set; }
		public object TagValue { get; set; }
		public string FormatString { get; set; }
		public string Description { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Empty input gives an empty string. With no FormatString the value goes through
		/// MakeDisplayString. A null value with a format gives an empty string. If string.Format
		/// throws, the code falls back to MakeDisplayString. Every "&lt;TagName&gt;" is then
		/// replaced, with case-sensitive matching.
		/// </summary>
		public string Substitute(string input) {
			if(string.IsNullOrEmpty(input)) {
				return "";
			}
			string output;
			if(string.IsNullOrEmpty(FormatString)) {
				output = TagValue.MakeDisplayString();
			} else {
				if(TagValue == null) {
					output = "";
				} else {
					try {
						output = string.Format(FormatString, TagValue);
					} catch {
						output = TagValue.MakeDisplayString();
					}
				}
			}
			return input.Replace("<" + TagName + ">", output);
		}

		#endregion


	}

}
