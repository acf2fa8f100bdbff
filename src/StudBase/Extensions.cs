using System;

namespace StudBase
{
	static class Extensions
	{
		// Передать объект в действие (для ячеек NPOI)
		public static T With<T>(this T item, Action<T> action)
		{
			action(item);
			return item;
		}
	}
}
