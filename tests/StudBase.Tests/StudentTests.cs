/*
 * Provides DbTest, which gives each test a unique temporary db_dir and deletes it afterwards. Also
 * tests a student's file round trip, null results for missing or unreadable files, and the
 * PhoneBank number rules. Parallel runs are turned off because Data and the settings are static.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StudBase.Tests
{
	// Общая папка базы для тестов: Data и настройки статические
	public abstract class DbTest : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps tests from seeing each other's files.
		/// </summary>
		protected readonly string dir = Path.Combine(Path.GetTempPath(), "studbase_" + Guid.NewGuid().ToString("N"));

		protected DbTest()
		{
			// Программа работает в русской культуре (имя файла абитуриента содержит дату рождения)
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
			Properties.Settings.Default.db_dir = dir;
		}

		public void Dispose()
		{
			// The folder exists only if the test wrote something, hence the check.
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}
	}

	public class StudentTests : DbTest
	{
		[Fact]
		public void SaveToFileThenLoad()
		{
			var stud = new Student { Lname = "Иванов", FName = "Иван", SName = "Иванович", BirthDay = new DateTime(2009, 3, 4), Mark = 4.5f, Phone = "89001234567" };
			stud.SaveToFile();

			// The file name joins the last, first and middle names with the birth date formatted
			// in the ru-RU culture.
			var loaded = Student.Load(Path.Combine(dir, "new_student", "ИвановИванИванович04.03.2009"));

			Assert.Equal("Иванов Иван Иванович", loaded.ToString());
			Assert.Equal(4.5f, loaded.Mark);
			Assert.Equal(new DateTime(2009, 3, 4), loaded.BirthDay);
		}

		[Fact]
		public void LoadOfMissingOrBrokenFileGivesNull()
		{
			Directory.CreateDirectory(dir);
			string broken = Path.Combine(dir, "broken");
			File.WriteAllText(broken, "не абитуриент");

			Assert.Null(Student.Load(Path.Combine(dir, "missing")));
			Assert.Null(Student.Load(broken));
		}

		/// <summary>
		/// A leading plus is dropped, a leading 8 becomes 7, ten digits stay as they are, and null
		/// gives an empty string.
		/// </summary>
		[Theory]
		[InlineData("+79001234567", "79001234567")]
		[InlineData("89001234567", "79001234567")]
		[InlineData("9001234567", "9001234567")]
		[InlineData(null, "")]
		public void PhoneBankRules(string phone, string expected)
		{
			Assert.Equal(expected, new Student { Phone = phone }.PhoneBank);
		}
	}
}
