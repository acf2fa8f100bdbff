using System.Collections.Generic;

namespace StudBase
{
	public class StudentOnlineData
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		internal void AddValue(string v1, string v2)
		{
			if (v2 == "True")
				v2 = "Да";
			else if (v2 == "False")
				v2 = "Нет";
			else if (v1 == "Gender")
			{
				if (v2 == "1")
					v2 = "Женский";
				else
					v2 = "Мужской";
			}
			if(v1 == "DepartmentID")
			{
                if (v2 == "1")
                    v2 = "Очное отделение";
                else if (v2 == "2")
                    v2 = "Заочное отделение (ул. Примерная д. 1)";
                else if (v2 == "3")
                    v2 = "Заочное отделение (ул. Условная д.2)* (C применением дистанционных технологий)";
            }
			values.Add(v1, v2);
		}

		internal string GetValue(string key)
		{
			if (values.ContainsKey(key))
				return values[key];
			return "Нет такого ключа";
		}
	}
}
