/*
 * Draws a preview of one sheet of paper filled with as many template rectangles as fit, then shows
 * that count per page. Update reads the sizes, offsets and spacing from the BackplaneTemplate in
 * DataContext. On each call it replaces the page border's child with a new grid and places every
 * tile on it by its margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Templates.NewTemplate
{
    public partial class TemplateSize : Page
    {
        public TemplateSize()
        {
            InitializeComponent();
        }

        public void Update(object sender, System.EventArgs e)
        {
            // Without a BackplaneTemplate as DataContext, nothing is redrawn and the previous
            // preview stays.
            if (!(DataContext is BackplaneTemplate temp)) return;

            // When IsCustomInches is set, outlines are 0.01 wide instead of 1, in the same units
            // as the paper size.
            double lineWidth = temp.IsCustomInches ? 0.01 : 1d;
            PageCanvasBorder.BorderBrush = FindResource("BorderBrush") as System.Windows.Media.Brush;
            PageCanvasBorder.BorderThickness = new Thickness(lineWidth);
            PageCanvasBorder.Background = FindResource("BackgroundLite") as System.Windows.Media.Brush;
            PageCanvasBorder.Width = temp.PaperWidth;
            PageCanvasBorder.Height = temp.PaperHeight;

            Grid tileGrid = new Grid();
            PageCanvasBorder.Child = tileGrid;

            // Each tile takes its size plus spacing, so the spacing after the last tile also
            // counts. For example, paper 100, offset 10, tile 20 and spacing 5 give floor(90/25) =
            // 3 columns.
            int columns = (int)System.Math.Floor((temp.PaperWidth - temp.OffsetLeft) / (temp.TemplateWidth + temp.HorizontalSpacing));
            int rows = (int)System.Math.Floor((temp.PaperHeight - temp.OffsetTop) / (temp.TemplateHeight + temp.VerticalSpacing));

            for (int column = 0; column < columns; column++)
            {
                for (int row = 0; row < rows; row++)
                {
                    Border tile = new Border();
                    tile.HorizontalAlignment = HorizontalAlignment.Left;
                    tile.VerticalAlignment = VerticalAlignment.Top;
                    tile.BorderBrush = FindResource("BorderBrush") as System.Windows.Media.Brush;
                    tile.BorderThickness = new Thickness(lineWidth);
                    tile.Background = FindResource("BackgroundHeavy") as System.Windows.Media.Brush;
                    tile.Width = temp.TemplateWidth;
                    tile.Height = temp.TemplateHeight;
                    tile.Margin = new Thickness(
                        temp.OffsetLeft + column * (temp.TemplateWidth + temp.HorizontalSpacing),
                        temp.OffsetTop + row * (temp.TemplateHeight + temp.VerticalSpacing),
                        0d, 0d);
                    tileGrid.Children.Add(tile);
                }
            }

            PagesText.Text = "Per Page: " + (columns * rows).ToString();
        }
    }
}
