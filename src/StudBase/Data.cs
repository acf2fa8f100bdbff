/*
 * Keeps students, specialities and reference lists in static lists. The static constructor fills
 * them from binary files in the db_dir setting, and Save writes them back, one file per list under
 * a fixed name shared by Write and Read. Read keeps a list's current value when its file is
 * absent, and DataBinder limits the formatter to the listed types. The index lookups add unknown
 * names, which the next Save then stores.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace StudBase
{
	// Данные приемной комиссии, хранятся в папке db_dir
	public static class Data
	{
		public static List<Student> _Students = new List<Student>();
		public static List<Special> _Specials = new List<Special>();
		public static List<string> _Nationality = new List<string> { "Россия" };
		public static List<string> _DocumentTypes = new List<string> { "Паспорт гражданина РФ", "Свидетельство о рождении", "Паспорт иностранного гражданина", "Вид на жительство" };
		public static List<string> _DocumentOrganizations = new List<string>();
		// База: 0 и 1 - 9 классов, 2 и 3 - 11 классов
		public static List<string> _BaseClass = new List<string> { "9 кл. (платно)", "9 кл. (бюджет)", "11 кл. (платно)", "11 кл. (бюджет)" };

		/// <summary>
		/// Runs once, on first access to Data, and reads from whatever db_dir holds at that moment;
		/// later changes to db_dir need an explicit Load.
		/// </summary>
		static Data()
		{
			Load();
		}

		// Сохранить все списки
		public static void Save()
		{
			// FileStream with FileMode.Create does not create missing folders, so the folder is
			// made first.
			Directory.CreateDirectory(Properties.Settings.Default.db_dir);
			Write("students", _Students);
			Write("specials", _Specials);
			Write("nationality", _Nationality);
			Write("document_types", _DocumentTypes);
			Write("document_organizations", _DocumentOrganizations);
		}

		// Загрузить списки, если файла нет - остается начальное значение
		public static void Load()
		{
			_Students = Read("students", _Students);
			_Specials = Read("specials", _Specials);
			_Nationality = Read("nationality", _Nationality);
			_DocumentTypes = Read("document_types", _DocumentTypes);
			_DocumentOrganizations = Read("document_organizations", _DocumentOrganizations);
		}

		static void Write<T>(string name, List<T> list)
		{
			using (FileStream stream = new FileStream(Path.Combine(Properties.Settings.Default.db_dir, name), FileMode.Create, FileAccess.Write))
			{
				new BinaryFormatter().Serialize(stream, list);
			}
		}

		static List<T> Read<T>(string name, List<T> start)
		{
			string path = Path.Combine(Properties.Settings.Default.db_dir, name);
			// Returns the given list object itself, so defaults such as the single nationality
			// entry survive.
			if (!File.Exists(path))
				return start;
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				// A disallowed type makes this throw, and Load then stops, leaving the later lists
				// unread.
				return (List<T>)new BinaryFormatter { Binder = new DataBinder() }.Deserialize(stream);
			}
		}

		// Копия удаленного абитуриента, загружается через "Абитуриент из файла"
		public static void BackUp(Student stud)
		{
			stud.SaveToFile("backup");
		}

		public static int GetNationIndex(string name)
		{
			return GetIndex(_Nationality, name);
		}

		public static int GetDocTypeIndex(string name)
		{
			return GetIndex(_DocumentTypes, name);
		}

		// Индекс названия в списке, нового названия - после добавления
		static int GetIndex(List<string> list, string name)
		{
			// Example: for a list holding only the first nationality, a new name is appended at
			// index 1 and 1 is returned; asking again finds it and returns 1 without adding it.
			if (!list.Contains(name))
				list.Add(name);
			return list.IndexOf(name);
		}

		public static string GetOtdelName(int otdel)
		{
			switch (otdel)
			{
				case 0: return "Экономика и сервис";
				case 1: return "Механическое";
				case 2: return "Архитектура";
				default: return "Метеорологическое";
			}
		}
	}

	// Файлы базы содержат только списки абитуриентов, специальностей и строк: другие типы не создаются
	class DataBinder : SerializationBinder
	{
		static readonly Type[] types = { typeof(List<Student>), typeof(List<Special>), typeof(List<string>), typeof(Student), typeof(Special) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			// Generic type names embed their argument's assembly-qualified name with a Version
			// part, so both sides are stripped of it before comparing.
			Type type = types.FirstOrDefault(t => WithoutVersion(t.FullName) == WithoutVersion(typeName));
			if (type == null)
				throw new SerializationException("Недопустимый тип в файле базы: " + typeName);
			return type;
		}

		// Файлы другой версии программы читаются так же
		static string WithoutVersion(string typeName)
		{
			return Regex.Replace(typeName, @", Version=[^,\]]*", "");
		}
	}
}
