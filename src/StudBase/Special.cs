using System;

namespace StudBase
{
	// Специальность
	[Serializable]
	public class Special
	{
		// Номер специальности (больше 0)
		public int ID { get; set; }
		// Название
		public string Name { get; set; }
		// Группа
		public string Group { get; set; }
		// Заочное обучение
		public bool Evening { get; set; }
		// Отделение
		public int Otdel { get; set; }
		// База (индекс в Data._BaseClass)
		public int BaseClassIndex { get; set; }
		// Количество мест
		public int CountPlaces { get; set; }
		// Мест для сирот
		public int CountOrphan { get; set; }
	}
}
