/*
 * Shows one online application and lets the operator reject it with a reason, or approve it by
 * opening the new-applicant window filled from it.
 */
using System.Windows;

namespace StudBase
{
	/// <summary>
	/// Логика взаимодействия для winViewOnlineRequestInfo.xaml
	/// </summary>
	public partial class winViewOnlineRequestInfo : Window
	{
		public StudentOnlineData Info { get; set; }
		public winViewOnlineRequestInfo(StudentOnlineData info)
		{
			InitializeComponent();
			Info = info;
			// The window itself is the binding context, so XAML paths start at Info.
			this.DataContext = this;
		}

		private void Dismiss(object sender, RoutedEventArgs e)
		{
			if (!(MessageBox.Show("Вы собираетесь отклонить заявление. Все верно?", "Предупреждение",
						MessageBoxButton.YesNo) == MessageBoxResult.Yes))
				return;
			var reason = textDismiss.Text.Trim();
			// Empty text, or the box's hint text "Причина отказа", both count as no reason.
			if (string.IsNullOrEmpty(reason) || reason == "Причина отказа")
			{
				MessageBox.Show("Укажите причину отказа!");
				return;
			}
			// The rejection is recorded through JoinSql before the mail to the applicant is sent.
			JoinSql.Dismiss(Info, reason);

			Mail.SendDismiss(Info, reason);

			MessageBox.Show("Заявление отклонено");
			Close();
		}

		private void Allow(object sender, RoutedEventArgs e)
		{
			if (!(MessageBox.Show("Вы собираетесь утвердить заявление. Откроется окно добавления абитуриента с данными студента. Обязательно нужно указать номер договора, специальность и группу.", "Предупреждение",
						MessageBoxButton.YesNo) == MessageBoxResult.Yes))
				return;
			// Waits for the applicant window to close, then closes this one whatever was done
			// there.
			new winNewAbiturient(Info).ShowDialog();
			Close();
		}
	}
}
