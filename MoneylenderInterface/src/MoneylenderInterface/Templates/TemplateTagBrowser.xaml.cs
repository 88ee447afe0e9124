/*
 * A search dialog listing the template tags for one TemplateType, sorted by tag name. The
 * constructor loads the tags once from StatementData and shows them all. Each key release in
 * SearchText filters that list. Double-clicking a result stores its tag name in SelectedTag and
 * closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MoneylenderEntities3;
using MoneylenderEntities3.Statements;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Interaction logic for TemplateTagBrowser.xaml
    /// </summary>
    public partial class TemplateTagBrowser : Window
    {
        string m_SelectedTag;
        public string SelectedTag
        {
            get { return m_SelectedTag; }
            set { m_SelectedTag = value; }
        }

        /// <summary>
        /// Full sorted tag list; filtering builds new lists from it and leaves it unchanged.
        /// </summary>
        List<ITemplateTag> m_ItemsSource;

        public TemplateTagBrowser(TemplateType type)
        {
            this.InitializeComponent();

            var builder = new StatementData(type, MoneylenderEntities3.Common.Settings);
            m_ItemsSource = builder.copyTags.OrderBy(t => t.TagName).ToList();
            // A null sender leaves the search null, so this call shows the full list before any
            // typing.
            SearchText_KeyUp(null, null);
            SearchText.Focus();
        }

        private void Tag_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Ignores a double-click that happens with no item selected.
            if (this.Results.SelectedItems.Count < 1)
                return;
            SelectedTag = (this.Results.SelectedItem as ITemplateTag).TagName;
            // Setting DialogResult ends a window opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        private void SearchText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string search = null;
            if( sender != null )
                search = (sender as TextBox).Text;
            if( string.IsNullOrEmpty(search) )
            {
                this.Results.ItemsSource = m_ItemsSource;
            }
            else
            {
                List<ITemplateTag> list = new List<ITemplateTag>();

                // Splits on commas, spaces and semicolons and drops empty pieces; e.g. "loan,
                // date" gives two terms, while ",," gives none, so every tag is kept.
                string[] s = search.Split(new char[] { ',',' ', ';' }, System.StringSplitOptions.RemoveEmptyEntries );
                foreach (var tag in m_ItemsSource)
                {
                    bool found= true;
                    // A tag is kept only if every term appears, ignoring case, in its name or its
                    // description. For example, "loan date" keeps a tag whose name has both words,
                    // and drops one that contains only "loan".
                    foreach (var si in s)
                    {
                        found = found && (tag.TagName.IndexOf(si, System.StringComparison.CurrentCultureIgnoreCase) >= 0
                            || tag.Description.IndexOf(si, System.StringComparison.CurrentCultureIgnoreCase) >= 0);
                        if (!found)
                            break;
                    }
                    if( found )
                        list.Add(tag);
                }
                this.Results.ItemsSource = list;
            }
        }
    }
}
