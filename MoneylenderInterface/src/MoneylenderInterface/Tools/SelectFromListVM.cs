using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Select Loans from List: account numbers pasted one a line.
    /// </summary>
    public class SelectFromListVM : ViewModelBase
    {
        private string text = "";

        public string Text { get { return text; } set { SetProperty(() => Text, ref text, value); } }

        /// <summary>
        /// The lines of the text that hold anything.
        /// </summary>
        public IEnumerable<string> Entries => Text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Where(line => line.Trim().Length > 0);
    }
}
