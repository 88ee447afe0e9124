/*
 * Edits one TemplateText from an EditTextVM: its string data, font, text colour, and optional
 * border and fill colours. On a data context change, the controls are filled from the view model.
 * The font and colour buttons write to vm.Text at once through the Windows Forms font and colour
 * dialogs. OK then clears any border or fill whose box is unchecked and stores the text box
 * contents. The tag button replaces the current selection with a tag wrapped in angle brackets,
 * picked from a TemplateTagBrowser created for TemplateType.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using FontStyle = System.Drawing.FontStyle;
using Color = System.Drawing.Color;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;

namespace MoneylenderInterface.Templates
{
    public partial class EditText : Window
    {
        private TemplateType templateType;

        private EditTextVM vm;

        /// <summary>
        /// Passed to the tag browser so it can build its list for this kind of template.
        /// </summary>
        public TemplateType TemplateType
        {
            get { return templateType; }
            set { templateType = value; }
        }

        public EditText()
        {
            InitializeComponent();
            
            DataContextChanged += EditText_DataContextChanged;
        }

        private void EditText_DataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // A null or non-EditTextVM context, or one without Text, leaves every control as it
            // was; the other handlers still use vm and assume it is set.
            vm = DataContext as EditTextVM;

            if (vm == null ||
                vm.Text == null)
            {
                return;
            }

            UpdateFontSelection();
            txtText.Text = vm.Text.Data;

            btnTextColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.GetTextColor()));

            btnBorderColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.BorderColor));

            btnFillColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.FillColor));

            // TemplateText.NoColor marks a missing border or fill, so the boxes start checked only
            // when a real colour is stored.
            chkBorder.IsChecked = vm.Text.BorderColor != TemplateText.NoColor;
            chkFill.IsChecked = vm.Text.FillColor != TemplateText.NoColor;
        }
        
        private void btnOk_Click(
            object sender,
            RoutedEventArgs e)
        {
            // A colour picked while its box is unchecked is still overwritten with NoColor here.
            if (chkBorder.IsChecked != true)
            {
                vm.Text.BorderColor = TemplateText.NoColor;
            }

            if (chkFill.IsChecked != true)
            {
                vm.Text.FillColor = TemplateText.NoColor;
            }

            vm.Text.SetData(txtText.Text);
            DialogResult = true;
        }

        private void btnCancel_Click(
            object sender,
            RoutedEventArgs e)
        {
            DialogResult = false;
        }
        
        private void btnChooseFont_Click(
            object sender,
            RoutedEventArgs e)
        {
            System.Windows.Forms.FontDialog fontDialog =
                new System.Windows.Forms.FontDialog();

            // The cast assumes TemplateFontStyle's bit values line up with
            // System.Drawing.FontStyle, so Bold and Italic carry over unchanged.
            FontStyle fontStyle =
                (FontStyle)vm.Text.GetSelectedFontStyle();

            fontDialog.Font = new System.Drawing.Font(
                vm.Text.GetSelectedFontFamilyName(),
                (float)vm.Text.GetSelectedFontSize(),
                fontStyle,
                GraphicsUnit.Point);

            if (fontDialog.ShowDialog() ==
                System.Windows.Forms.DialogResult.OK)
            {
                vm.Text.SetSelectedFontFamilyName(
                    fontDialog.Font.FontFamily.Name);

                vm.Text.SetSelectedFontSize(
                    fontDialog.Font.SizeInPoints);

                // Going back, the Windows Forms style flags are narrowed to a byte before becoming
                // a TemplateFontStyle.
                vm.Text.SetFontStyle(
                    (TemplateFontStyle)(byte)fontDialog.Font.Style);

                UpdateFontSelection();
            }
        }

        /// <summary>
        /// Builds a summary such as "Arial, 12pt, Bold, Italic"; Bold and Italic are added only
        /// when their flags are set.
        /// </summary>
        private void UpdateFontSelection()
        {
            System.Text.StringBuilder sb =
                new System.Text.StringBuilder();

            sb.Append(vm.Text.GetSelectedFontFamilyName());
            sb.Append(", ");
            sb.Append(vm.Text.GetSelectedFontSize().ToString());
            sb.Append("pt");

            if (vm.Text.GetSelectedFontStyle().HasFlag(TemplateFontStyle.Bold))
            {
                sb.Append(", Bold");
            }

            if (vm.Text.GetSelectedFontStyle().HasFlag(TemplateFontStyle.Italic))
            {
                sb.Append(", Italic");
            }

            txtFontSelection.Text = sb.ToString();
        }
        
        private void btnTextColor_Click(
            object sender,
            RoutedEventArgs e)
        {
            // If the dialog is cancelled, ChooseColor returns the colour it started with, so the
            // stored ARGB value is written back unchanged.
            vm.Text.SetTextColor(ChooseColor(
                Color.FromArgb(vm.Text.GetTextColor()))
                .ToArgb());

            btnTextColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.GetTextColor()));
        }

        private void btnBorderColor_Click(
            object sender,
            RoutedEventArgs e)
        {
            vm.Text.BorderColor = ChooseColor(
                Color.FromArgb(vm.Text.BorderColor))
                .ToArgb();

            btnBorderColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.BorderColor));
        }

        private void btnFillColor_Click(
            object sender,
            RoutedEventArgs e)
        {
            vm.Text.FillColor = ChooseColor(
                Color.FromArgb(vm.Text.FillColor))
                .ToArgb();

            btnFillColor.Background = new SolidColorBrush(
                MoneylenderEntities3.Common.GetColor(vm.Text.FillColor));
        }

        /// <summary>
        /// Opens with startColor selected and the shared custom colours loaded; only on OK are the
        /// edited custom colours saved back to Common.UserCustomColors, so later colour dialogs
        /// offer them again.
        /// </summary>
        private Color ChooseColor(Color startColor)
        {
            System.Windows.Forms.ColorDialog colorDialog =
                new System.Windows.Forms.ColorDialog();

            colorDialog.Color = startColor;
            colorDialog.CustomColors = Common.UserCustomColors;

            if (colorDialog.ShowDialog() ==
                System.Windows.Forms.DialogResult.OK)
            {
                Common.UserCustomColors = colorDialog.CustomColors;

                return colorDialog.Color;
            }

            return startColor;
        }

        private void btnChooseTags_Click(
            object sender,
            RoutedEventArgs e)
        {
            TemplateTagBrowser tagBrowser =
                new TemplateTagBrowser(TemplateType);

            tagBrowser.Owner = this;

            if (tagBrowser.ShowDialog() == true)
            {
                // Replaces the selection with the tag, e.g. text "Dear ," with the caret at 5, no
                // selection and tag Name gives "Dear <Name>,".
                int pos = txtText.SelectionStart;
                int span = txtText.SelectionLength;
                string text = txtText.Text;

                string newText =
                    text.Substring(0, pos) +
                    "<" + tagBrowser.SelectedTag + ">";

                // When the selection reaches the end of the text, nothing follows it to keep.
                if (text.Length > pos + span)
                {
                    newText += text.Substring(pos + span);
                }

                txtText.Text = newText;

                vm.Text.SetData(newText);

                // Assigning Text resets the caret, so it is moved just past the closing '>': pos
                // plus the tag's length plus 2 for the brackets, e.g. 5 + 4 + 2 = 11.
                txtText.SelectionLength= 0;

                txtText.CaretIndex =
                    pos +
                    tagBrowser.SelectedTag.Length +
                    2;
            }
        }
    }
}
