/*
 * Checks Data's save and load round trip, its defaults without files, its refusal of foreign
 * types, backups and name lookups, with each test working in a fresh db_dir from DbTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace StudBase.Tests
{
	public class DataTests : DbTest
	{
		/// <summary>
		/// Data's lists are static and outlive each test, so they are reset here before use.
		/// </summary>
		public DataTests()
		{
			Data._Students = new List<Student>();
			Data._Specials = new List<Special>();
			Data._Nationality = new List<string> { "Россия" };
		}

		[Fact]
		public void SaveThenLoad()
		{
			Data._Specials.Add(new Special { ID = 1, Name = "Программирование", Group = "П-11", BaseClassIndex = 1 });
			Data._Students.Add(new Student { Lname = "Петров", SpecialIndex = 1 });
			Data._Nationality.Add("Казахстан");
			Data.Save();
			// Replacing the lists with empty ones makes the assertions prove that the values came
			// back from the files.
			Data._Students = new List<Student>();
			Data._Specials = new List<Special>();
			Data._Nationality = new List<string>();

			Data.Load();

			Assert.Equal("Петров", Assert.Single(Data._Students).Lname);
			Assert.Equal("Программирование", Data._Students[0].Special.Name);
			Assert.Equal(new[] { "Россия", "Казахстан" }, Data._Nationality);
		}

		[Fact]
		public void LoadKeepsStartingValuesWithoutFiles()
		{
			// The fresh folder has no files, so each Read returns the list set in the constructor.
			Data.Load();

			Assert.Empty(Data._Students);
			Assert.Equal(new[] { "Россия" }, Data._Nationality);
		}

		// Класс не из базы: отмечает, что сериализатор его построил
		[Serializable]
		public class Probe : IDeserializationCallback
		{
			/// <summary>
			/// Set only if the formatter finishes building a Probe graph, so it stays false when
			/// the binder refuses the type first.
			/// </summary>
			public static bool Built;
			public void OnDeserialization(object sender) { Built = true; }
		}

		[Fact]
		public void FileWithOtherTypeIsRefused()
		{
			Directory.CreateDirectory(dir);
			// Written under the students key so that Load's first Read hits it.
			string file = Path.Combine(dir, "students");
			using (var s = File.Create(file))
				new BinaryFormatter().Serialize(s, new List<Probe> { new Probe() });
			Probe.Built = false;

			Assert.Throws<SerializationException>(() => Data.Load());
			Assert.Null(Student.Load(file));
			Assert.False(Probe.Built);
		}

		[Fact]
		public void BackUpIsLoadedByStudentLoad()
		{
			var stud = new Student { Lname = "Сидоров", FName = "Петр", NumberDogovor = "15/2026" };

			Data.BackUp(stud);

			// BackUp writes into a backup folder under db_dir, and exactly one file is expected
			// there.
			string file = Assert.Single(Directory.GetFiles(Path.Combine(dir, "backup")));
			Assert.Equal("15/2026", Student.Load(file).NumberDogovor);
		}

		[Fact]
		public void GetNationIndexAddsMissingName()
		{
			Assert.Equal(0, Data.GetNationIndex("Россия"));
			Assert.Equal(1, Data.GetNationIndex("Армения"));
			Assert.Equal(1, Data.GetNationIndex("Армения"));
			Assert.Equal(new[] { "Россия", "Армения" }, Data._Nationality);
		}

		[Fact]
		public void GetOtdelName()
		{
			Assert.Equal("Экономика и сервис", Data.GetOtdelName(0));
			Assert.Equal("Механическое", Data.GetOtdelName(1));
			Assert.Equal("Архитектура", Data.GetOtdelName(2));
			Assert.Equal("Метеорологическое", Data.GetOtdelName(4));
		}
	}
}
