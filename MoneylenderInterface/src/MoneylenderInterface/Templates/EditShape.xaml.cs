/*
 * Backs a dialog that edits a shape's fill and border colors through its view model. Once the data
 * context arrives, it picks one of three style radios from which colors differ from
 * TemplateShape.PQWBLWJFLZRNXBSBXGKL and paints the color buttons. Changing the radios enables the
 * matching controls. The color buttons open a Windows Forms color picker and write the result
 * straight to the shape. OK clears any color the chosen style leaves out. Cancel only sets the
 * dialog result and reverts nothing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Color =       System.Drawing.Color;
using ColorDialog = System.Windows.Forms.ColorDialog;

namespace MoneylenderInterface.Templates;

public partial class EditShape
{
    private EditShapeVM _viewModel;

    public EditShape()
    {
        InitializeComponent();

        // The view model is not available in the constructor, so setup waits until a DataContext
        // is assigned.
        this.DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A context that is not an EditShapeVM throws here. A null context leaves _viewModel null
        // and fails on the next line.
        _viewModel = (EditShapeVM) DataContext;
        bool hasFill   = _viewModel.Shape.FillColor   != MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL;
        bool hasBorder = _viewModel.Shape.BorderColor != MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL;

        // When neither color is set, the else branch checks BorderOnlyRadio. A set fill with an
        // unset border checks FillOnlyRadio.
        if ( hasFill &&  hasBorder)
        {
            FillAndBorderRadio.IsChecked = true;
        }
        else if ( hasFill && !hasBorder)
        {
            FillOnlyRadio.IsChecked = true;
        }
        else 
        {
            BorderOnlyRadio.IsChecked = true;
        }

        // An unset color leaves its button with its existing background.
        if ( hasFill)   FillColorButton.Background   = new System.Windows.Media.SolidColorBrush(MoneylenderEntities3.Common.GetColor(_viewModel.Shape.FillColor));
        if ( hasBorder) BorderColorButton.Background = new System.Windows.Media.SolidColorBrush(MoneylenderEntities3.Common.GetColor(_viewModel.Shape.BorderColor));
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        // A color is reset unless a radio that includes it is checked. For example, with
        // FillOnlyRadio checked, BorderColor becomes the no-color value.
        if ( new[]{BorderOnlyRadio.IsChecked, FillAndBorderRadio.IsChecked}.Any (o => o == true) is false) _viewModel.Shape.BorderColor = MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL;
        if ( new[]{FillOnlyRadio.IsChecked,   FillAndBorderRadio.IsChecked}.Any (o => o == true) is false) _viewModel.Shape.FillColor   = MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL;

        DialogResult = true;
    }
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    private void StyleRadio_Checked(object sender, RoutedEventArgs e)
    {
        // IsChecked is nullable, so comparing it to true counts null as unchecked.
        var fillColor   = new[]{FillOnlyRadio.IsChecked,   FillAndBorderRadio.IsChecked}.Any (o => o == true);
        var borderColor = new[]{BorderOnlyRadio.IsChecked, FillAndBorderRadio.IsChecked}.Any (o => o == true);

        FillColorButton.IsEnabled    = fillColor;
        BorderColorButton.IsEnabled  = borderColor;
        BorderWidthTextBox.IsEnabled = borderColor;

        // An enabled part that still holds the no-color value gets black.
        if (      borderColor && _viewModel.Shape.BorderColor == MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL) _viewModel.Shape.BorderColor = Color.Black.ToArgb();
        if (( fillColor && _viewModel.Shape.FillColor   == MoneylenderEntities3.Records.TemplateShape.PQWBLWJFLZRNXBSBXGKL)) _viewModel.Shape.FillColor   = Color.Black.ToArgb();
    }

    private void FillColorButton_Click(object sender, RoutedEventArgs e)
    {
        // Colors are stored as ARGB ints and converted through System.Drawing.Color in both
        // directions.
        _viewModel.Shape.FillColor   = PickColor (Color.FromArgb (_viewModel.Shape.FillColor)).ToArgb();
        FillColorButton.Background = new System.Windows.Media.SolidColorBrush(MoneylenderEntities3.Common.GetColor(_viewModel.Shape.FillColor));
    }

    private Color PickColor(Color initialColor)
    {
        // Custom colors are shared through Common.UserCustomColors and saved back only when the
        // picker returns OK. Otherwise the initial color is returned unchanged.
        ColorDialog dialog    = new() { Color = initialColor, CustomColors = Common.UserCustomColors };

        if (dialog.ShowDialog() is System.Windows.Forms.DialogResult.OK)
        {
            Common.UserCustomColors = dialog.CustomColors; return dialog.Color;
        }

        return initialColor;
    }

    private void BorderColorButton_Click(object sender, RoutedEventArgs e)
    {
        _viewModel.Shape.BorderColor = PickColor (Color.FromArgb (_viewModel.Shape.BorderColor)).ToArgb();
        BorderColorButton.Background = new System.Windows.Media.SolidColorBrush(MoneylenderEntities3.Common.GetColor(_viewModel.Shape.BorderColor));
    }
}
