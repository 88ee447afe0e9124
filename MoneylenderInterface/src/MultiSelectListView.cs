using System.Windows.Controls;
using System.Windows;

/// <summary>
/// ListView whose items are enabled or disabled according to their IIsEnabled data
/// </summary>
public class MultiSelectListView : ListView
{
    /// <summary>
    /// Runs for each generated container, including recycled ones, so the enabled state is
    /// reapplied from the current item every time.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        ListViewItem lvi = element as ListViewItem;
        if (lvi != null)
        {
            MoneylenderInterface.Controls.IIsEnabled e = item as MoneylenderInterface.Controls.IIsEnabled;
            // Items that do not implement IIsEnabled keep whatever state the container already
            // had.
            if (e != null)
            {
                lvi.IsEnabled = e.IsEnabled;
                // Hit testing is turned off along with IsEnabled so a disabled row cannot be
                // clicked or selected.
                lvi.IsHitTestVisible = e.IsEnabled;
            }
        }
    }
}
