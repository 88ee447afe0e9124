/*
 * Shows an image held as a byte array in an EditImageVM and lets the user replace it or fit the
 * stored size to its shape. When the data context changes, the bytes are decoded into the preview
 * and the fit button is enabled only if there are bytes. Choosing a file sets both the preview and
 * the view model's bytes. Fitting then rescales the view model's Width or Height to the preview's
 * aspect ratio and closes the dialog with a true result.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MoneylenderEntities3;

using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;

namespace MoneylenderInterface.Templates
{
    public partial class EditImage : Window
    {
        /// <summary>
        /// Taken from DataContext on every change; the click handlers read and write it, so they
        /// need a data context to have been set first.
        /// </summary>
        private EditImageVM vm;

        public EditImage()
        {
            InitializeComponent();
            

            DataContextChanged += EditImage_DataContextChanged;
        }

        private void EditImage_DataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            vm = (EditImageVM)DataContext;

            // With no bytes there is nothing to fit to, so the button stays disabled and the
            // preview keeps its previous source.
            if (vm.Image == null ||
                vm.Image.Image == null ||
                vm.Image.Image.Length < 1)
            {
                btnFitToImage.IsEnabled = false;
                return;
            }

            BitmapImage bi = new BitmapImage();

            using (MemoryStream ms =
                new MemoryStream(
                    vm.Image.Image))
            {
                ms.Position = 0;

                bi.BeginInit();

                bi.CreateOptions =
                    BitmapCreateOptions.PreservePixelFormat;

                // OnLoad decodes the whole stream during EndInit, which lets the MemoryStream be
                // disposed when the using block ends.
                bi.CacheOption = BitmapCacheOption.OnLoad;

                bi.UriSource = null;

                bi.StreamSource = ms;

                bi.EndInit();
            }
            
            // Freezing makes the bitmap read-only once it is fully loaded.
            bi.Freeze();

            imgPreview.Source = bi;

            btnFitToImage.IsEnabled = true;
        }

        private void btnFitToImage_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Shrinks one side so the box keeps its area bounds but takes the image's shape, e.g.
            // a 200x100 image (ratio 2) in a 300x100 box gives w=150 > 100, so Width becomes 200;
            // in a 100x100 box w=50, so Height becomes 50.
            double imgRatio =
                imgPreview.Source.Width /
                imgPreview.Source.Height;

            double w = vm.Width / imgRatio;

            if (w > vm.Height)
            {
                vm.Width = vm.Height * imgRatio;
            }
            else
            {
                vm.Height = w;
            }

            DialogResult = true;
        }

        private void btnCancel_Click(
            object sender,
            RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnChooseImageFile_Click(
            object sender,
            RoutedEventArgs e)
        {
            OpenFileDialog dlg =
                new OpenFileDialog();

            dlg.Filter = "Image Files " +
                "(*.bmp,*.jpg,*.jpeg,*.png,*.gif)|" +
                "*.bmp;*.jpg;*.jpeg;*.png;*.gif|" +
                "All Files (*.*)|*.*";

            dlg.InitialDirectory =
                Environment.GetFolderPath(
                    Environment.SpecialFolder.MyPictures);

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    imgPreview.Source =
                        new BitmapImage(
                            new Uri(dlg.FileName));

                    // The preview is built first, so a file that fails to decode throws before the
                    // bytes are stored and leaves vm.Image.Image unchanged.
                    vm.Image.Image =
                        System.IO.File.ReadAllBytes(
                            dlg.FileName);

                    btnFitToImage.IsEnabled = true;
                }
                catch
                {
                }
            }
        }
    }
}
