using System;

namespace StudBase
{
	// Онлайн заявка с сайта (строка списка заявок)
	public class OnlineRequest
	{
		public int ID { get; set; }
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public string SecondName { get; set; }
		public DateTime DateSended { get; set; }
	}
}
