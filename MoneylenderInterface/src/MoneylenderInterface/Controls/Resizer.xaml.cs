/*
 * Provides a drag handle that sits right after a label in a StackPanel and resizes that label
 * while the mouse button is held. Mouse down records the preceding label, its starting width and
 * the pointer X, and captures the mouse so moves keep arriving outside the handle. Moves set the
 * width from the pointer offset. Mouse up writes every label width in the panel to settings in
 * panel order, the same layout LoadHeader reads back, saves, releases capture and raises
 * ResizeComplete.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.Controls
{
	/// <summary>
	/// Interaction logic for Resizer.xaml
	/// </summary>
	public partial class Resizer : UserControl
    {
        public event EventHandler ResizeComplete;

        private double _StartWidth;
        private double _StartX;
        /// <summary>
        /// Position of this handle among the panel's children, used to find the label just before
        /// it.
        /// </summary>
        private int _Index;
        private Label _Label;

        public Resizer()
        {
            InitializeComponent();
            this.MouseDown += Resize_MouseDown;
            this.MouseMove += Resize_MouseMove;
            this.MouseUp += Resize_MouseUp;
        }

        private void Resize_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _Index = (this.Parent as StackPanel).Children.IndexOf(this as UIElement);
            // The handle must follow its label directly in the panel, so it cannot be the first
            // child.
            _Label = (this.Parent as StackPanel).Children[_Index - 1] as Label;
            _StartWidth = _Label.Width;
            _StartX = e.GetPosition(this.Parent as UIElement).X;
            this.CaptureMouse();
        }

        private void Resize_MouseMove(object sender, MouseEventArgs e)
        {
            // _Label is set only between mouse down and mouse up, so plain hovering changes
            // nothing.
            if (_Label == null)
                return;

            // With a start width of 100 and a start X of 300, a pointer at 340 gives 140, and a
            // pointer at 200 gives 0, which is clamped to 20.
            double NewWidth = _StartWidth - _StartX + e.GetPosition(this.Parent as UIElement).X;
            if (NewWidth < 20)
                NewWidth = 20;

            _Label.Width = NewWidth;
        }

        private void Resize_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the label first stops any later move events from resizing once the button
            // is released.
            _Label = null;

            //get setting keys and combine
            string ColWidths = "";
            // Only Label children are collected, so resizers between them are skipped and the
            // widths stay in column order.
            foreach (object O in (this.Parent as StackPanel).Children)
            {
                Label L = O as Label;
                if (L == null)
                    continue;

                ColWidths += L.Width + ";";
            }
            Common.Settings.ColumnWidths = ColWidths.TrimEnd(';');
            Common.Settings.Save();

            this.ReleaseMouseCapture();
            ResizeComplete?.Invoke(this, EventArgs.Empty);
        }
    }
}
