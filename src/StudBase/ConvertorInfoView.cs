/*
 * Binding converter that returns one field of a StudentOnlineData item, using the converter
 * parameter as the field key.
 */
using System;
using System.Windows.Data;

namespace StudBase
{
	public class ConvertorInfoView : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var student_info = value as StudentOnlineData;
			// Parameter must be non-null, or ToString throws.
			var key = parameter.ToString();
			return student_info.GetValue(key);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
