/*
 * Dialog that asks for a nationality name; on non-empty input it stores the text in Value and sets
 * DialogResult to true.
 */
using System.Windows;

namespace StudBase
{
	public partial class winNation : Window
	{
		// Возвращаемое значение
		public string Value;
		public winNation()
		{
			InitializeComponent();

		}
		// Подтверждение
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (textNation.Text != "")
			{
				Value = textNation.Text;
				this.DialogResult = true;
			}
			else
				MessageBox.Show("Нужно ввести название национальности");
		}
	}
}
