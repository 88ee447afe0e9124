/*
 * Sets up the About window and fills its version text from the program's version number.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Help
{
	/// <summary>
	/// Interaction logic for AboutMoneylenderWindow.xaml
	/// </summary>
	public partial class AboutMoneylenderWindow : Window
	{
		public AboutMoneylenderWindow()
		{
			InitializeComponent();
			EntireVersionText.Text = "Version " + Common.ProgramVersion.ToString(3);
		}
	}
}
