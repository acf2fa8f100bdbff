using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace StudBase
{
	/// <summary>
	/// Логика взаимодействия для SpecialEdit.xaml
	/// </summary>
	public partial class SpecialEdit : Window
	{
		public SpecialEdit()
		{
			InitializeComponent();
		}

		// Новая специальность получает следующий свободный номер (больше 0)
		private void newSpecial(object sender, InitializingNewItemEventArgs e)
		{
			((Special)e.NewItem).ID = Data._Specials.Select(s => s.ID).DefaultIfEmpty(0).Max() + 1;
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			Data.Save();
			// Обновить списки специальностей в других окнах
			CollectionViewSource.GetDefaultView(Data._Specials).Refresh();
		}
	}
}
