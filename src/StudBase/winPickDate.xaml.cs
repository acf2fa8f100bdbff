/*
 * Small dialog that returns a chosen date as a short date string in Date, preset to today.
 */
using System;
using System.Windows;

namespace StudBase
{
	/// <summary>
	/// Логика взаимодействия для winPickDate.xaml
	/// </summary>
	public partial class winPickDate : Window
	{
		public string Date { get; set; }

		public winPickDate()
		{
			InitializeComponent();
			datePicker.SelectedDate = DateTime.Now;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (datePicker.SelectedDate.HasValue)
			{
                Date = datePicker.SelectedDate.Value.ToShortDateString();
                // Setting DialogResult closes a window shown with ShowDialog. With no date
                // selected, the window stays open.
                this.DialogResult = true;
			}
		}
	}
}
