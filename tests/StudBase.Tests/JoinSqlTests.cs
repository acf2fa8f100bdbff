/*
 * Runs JoinSql against a live database. Each test gets its own application row, inserted in the
 * constructor and deleted in Dispose, since xUnit builds a new instance per test. The tests check
 * that the row shows in the active list, that its fields come back converted, and that Allow and
 * Dismiss store their values and drop the row from that list.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using MySqlConnector;
using Xunit;

namespace StudBase.Tests
{
	// Нужна MariaDB с базой из join_connection и таблицей requests.sql (их поднимает .ci/run)
	public class JoinSqlTests : IDisposable
	{
		readonly int id;

		public JoinSqlTests()
		{
			// Dates read back below are parsed in this culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
			// INSERT and SELECT run as one command on one connection, because LAST_INSERT_ID is
			// per connection; ExecuteScalar returns the SELECT's value, which is the new row's ID.
			id = Convert.ToInt32(Sql(@"INSERT INTO requests (LastName, FirstName, SecondName, Gender, DepartmentID, Birtday, Nation, DocType,
				DateGet, DocumentType, edudoc_series, edudoc_number, AttestatYear, Budget, NeedRoom, BirthDayParent, BirthDayParent2, Email)
				VALUES ('Тестова', 'Анна', 'Петровна', 1, 2, '2009-05-06', 'Россия', 'Паспорт гражданина РФ',
				'2023-06-01', 1, '123', '456', 2025, TRUE, FALSE, '1980-01-01', '1982-02-02', 'anna@example.com');
				SELECT LAST_INSERT_ID();"));
		}

		public void Dispose()
		{
			Sql("DELETE FROM requests WHERE ID = " + id);
		}

		static object Sql(string sql)
		{
			// Each call opens and disposes its own connection.
			using (var connection = new MySqlConnection(Properties.Settings.Default.join_connection))
			{
				connection.Open();
				return new MySqlCommand(sql, connection).ExecuteScalar();
			}
		}

		[Fact]
		public void ActiveRequestsListNewRequest()
		{
			var request = Assert.Single(JoinSql.GetActiveRequestsFromBD(), r => r.ID == id);
			Assert.Equal("Тестова", request.LastName);
			Assert.Equal("Петровна", request.SecondName);
		}

		[Fact]
		public void RequestInfoHoldsWhatTheImportReads()
		{
			var info = JoinSql.GetRequestInfo(id);

			// Stored codes come back as text: Gender 1 gives the female label and DepartmentID 2
			// gives the part-time label, while DocumentType stays a raw number.
			Assert.Equal("Женский", info.GetValue("Gender"));
			Assert.Equal("Заочное отделение (ул. Примерная д. 1)", info.GetValue("DepartmentID"));
			Assert.Equal("Да", info.GetValue("Budget"));
			Assert.Equal("Нет", info.GetValue("NeedRoom"));
			Assert.Equal("1", info.GetValue("DocumentType"));
			Assert.Equal("2025", info.GetValue("AttestatYear"));
			Assert.Equal(new DateTime(2009, 5, 6), DateTime.Parse(info.GetValue("Birtday")));
			// A key absent from the info gives the fixed missing-key text, so GetRequestInfo must
			// fill each listed key.
			foreach (var key in new[] { "ID", "LastName", "FirstName", "SecondName", "Address", "AddressLive", "BirthdayPlace",
				"addressParent", "addressParent2", "BirthDayParent", "BirthDayParent2", "DateSended", "DateGet", "DocType", "Invalid",
				"Nation", "NationParent", "NationParent2", "pass_number", "pass_series", "Organization", "Orphan1", "Orphan2",
				"ParentFIO", "ParentFIO2", "Phone", "PhoneParent", "PhoneParent2", "Snils", "SnilsParent", "SnilsParent2",
				"edudoc_series", "edudoc_number", "Email" })
				Assert.NotEqual("Нет такого ключа", info.GetValue(key));
		}

		[Fact]
		public void AllowRecordsContractAndLeavesTheList()
		{
			var info = JoinSql.GetRequestInfo(id);
			info.AddValue("spec_name", "Программирование");
			info.AddValue("dogovor", "15/2026");

			JoinSql.Allow(info);

			// Read again from the database so that the assertions check stored values, not the
			// object passed to Allow.
			var saved = JoinSql.GetRequestInfo(id);
			Assert.Equal("Да", saved.GetValue("Allowed"));
			Assert.Equal("15/2026", saved.GetValue("ContractNumber"));
			Assert.Equal("Программирование", saved.GetValue("SpecialName"));
			Assert.DoesNotContain(JoinSql.GetActiveRequestsFromBD(), r => r.ID == id);
		}

		[Fact]
		public void DismissRecordsReasonAndLeavesTheList()
		{
			JoinSql.Dismiss(JoinSql.GetRequestInfo(id), "Нет копии аттестата");

			var saved = JoinSql.GetRequestInfo(id);
			Assert.Equal("Да", saved.GetValue("Dismissed"));
			Assert.Equal("Нет копии аттестата", saved.GetValue("DismissReason"));
			Assert.DoesNotContain(JoinSql.GetActiveRequestsFromBD(), r => r.ID == id);
		}
	}
}
