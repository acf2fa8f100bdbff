/*
 * Collects the fields of one online application as key/text pairs. Some raw values are turned into
 * Russian display words when they are added, so window code compares against those words rather
 * than the raw values.
 */
using System.Collections.Generic;

namespace StudBase
{
	public class StudentOnlineData
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		/// <summary>
		/// "True" and "False" become Да and Нет. Otherwise, for Gender, "1" becomes female and any
		/// other value male. DepartmentID codes 1 to 3 get department names, and other codes are
		/// kept as given. Dictionary.Add throws if the key is already present.
		/// </summary>
		internal void AddValue(string key, string value)
		{
			if (value == "True")
				value = "Да";
			else if (value == "False")
				value = "Нет";
			else if (key == "Gender")
			{
				if (value == "1")
					value = "Женский";
				else
					value = "Мужской";
			}
			if(key == "DepartmentID")
			{
                if (value == "1")
                    value = "Очное отделение";
                else if (value == "2")
                    value = "Заочное отделение (ул. Примерная д. 1)";
                else if (value == "3")
                    value = "Заочное отделение (ул. Условная д.2)* (C применением дистанционных технологий)";
            }
			values.Add(key, value);
		}

		internal string GetValue(string key)
		{
			if (values.ContainsKey(key))
				return values[key];
			// A missing key gives this placeholder text, not null.
			return "Нет такого ключа";
		}
	}
}
