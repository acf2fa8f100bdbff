/*
 * Binding converter that picks which students to show. A date filter from the main window wins,
 * then the selected specialty, otherwise a last-name search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace StudBase
{
	[ValueConversion(typeof(int), typeof(List<Student>))]
	class StudentFilter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			int index;
			// A null value maps to -1, meaning no specialty filter.
			if (value == null)
				index = -1;
			else
				index = ((Special)value).ID;
			// With no main window the empty name matches every student through Contains.
			string lname = "";
			string date = null;
			if (MainWindow.Main != null)
			{
				lname = MainWindow.Main.Filter;
				date = MainWindow.Main.DateFilter;
			}
			// Any non-null date filter overrides the specialty choice.
			if (date != null)
				return Data._Students.Where(s => s.DateString.Contains(date));
			if (index == -1)
				return Data._Students.Where(s => s.Lname.Contains(lname));
			return Data._Students.Where(s => s.SpecialIndex == index);
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
