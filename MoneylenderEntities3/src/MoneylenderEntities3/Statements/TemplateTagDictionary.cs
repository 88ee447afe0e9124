/*
 * Replaces a template tag whose value is fetched on demand through the GetValue delegate rather
 * than held up front. Substitute calls the delegate only when the input actually contains
 * "<TagName>". TagValue caches the first result, so the delegate runs at most once per instance.
 */
using System;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Statements {
	public class TemplateTagDictionary: ITemplateTag {

		#region Variables

		/// <summary>
		/// Once true, TagValue returns tVal and never calls GetValue again, even when the cached
		/// value is null.
		/// </summary>
		private bool valueRetrieved = false;
		private object tVal;

		#endregion

		#region Constructors

		#endregion

		#region Properties

		/// <summary>
		/// Must be set before TagValue is first read, unless TagValue was assigned directly.
		/// </summary>
		public GetTagValue GetValue { get; set; }

		public string Description { get; set; }
		public string TagName { get; set; }
		public string FormatString { get; set; }

		public object TagValue {
			get {
				if(!valueRetrieved) {
					valueRetrieved = true;
					// The flag is set before the call, so if GetValue throws, later reads return
					// null instead of retrying.
					tVal = GetValue(TagName);
				}
				return tVal;
			}
			set {
				// Assigning a value marks it as retrieved, so GetValue is never consulted
				// afterwards.
				valueRetrieved = true;
				tVal = value;
			}
		}

		#endregion

		#region Methods

		public string Substitute(string input) {
			if(string.IsNullOrEmpty(input)) {
				return "";
			}
			// Returning early avoids invoking GetValue for templates that never use this tag.
			if(!input.Contains("<" + TagName + ">")) {
				return input; // Eliminate needing to retrieve the data
			}
			string output;
			if(string.IsNullOrEmpty(FormatString)) {
				// Reading TagValue here, and again in the branches below, triggers the lazy fetch
				// at most once.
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

		#region Delegates

		public delegate object GetTagValue(string tagName);

		#endregion

	}

}
