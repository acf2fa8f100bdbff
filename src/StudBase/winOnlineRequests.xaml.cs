/*
 * Window listing active online requests loaded from the database, filtered by a case-insensitive
 * last-name search bound to the window itself. Opening a request shows its details modally, then
 * closes this window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace StudBase
{
	/// <summary>
	/// Логика взаимодействия для winOnlineRequests.xaml
	/// </summary>
	public partial class winOnlineRequests : Window, INotifyPropertyChanged
	{
		IEnumerable<OnlineRequest> onlineRequests;

		public IEnumerable<OnlineRequest> OnlineRequests
		{
			// The filter is re-evaluated on each read, so it always reflects the current
			// SearchText.
			get => onlineRequests.Where(s => s.LastName.ToLower().Contains(SearchText.ToLower()));
			set => onlineRequests = value;
		}
		private string searchText = "";

		public event PropertyChangedEventHandler PropertyChanged;

		public string SearchText
		{
			get => searchText; set
			{
				searchText = value;
				// Raises the change for OnlineRequests, not SearchText, so bindings re-read the
				// filtered list.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OnlineRequests"));
			}
		}

		public winOnlineRequests()
		{
			InitializeComponent();
			this.DataContext = this;
			OnlineRequests = JoinSql.GetActiveRequestsFromBD();
		}
		void ViewRequest(object sender, RoutedEventArgs e)
		{
			var request = (OnlineRequest)((System.Windows.Controls.Control)sender).Tag;
			var info = JoinSql.GetRequestInfo(request.ID);
			new winViewOnlineRequestInfo(info).ShowDialog();
			Close();
		}
	}
}
