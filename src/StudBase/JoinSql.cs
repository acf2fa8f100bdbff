/*
 * Reads and updates the site's online requests table over MySQL, opening a fresh connection per
 * call through Connect. GetActiveRequestsFromBD lists pending rows, oldest first; GetRequestInfo
 * loads every column of one row as text into StudentOnlineData; Allow and Dismiss then mark that
 * row through Execute, which finds it by the stored "ID" value.
 */
using System.Collections.Generic;
using MySqlConnector;

namespace StudBase
{
	// Таблица онлайн заявок (requests) в базе данных сайта, см. requests.sql
	static class JoinSql
	{
		/// <summary>
		/// The connection is returned already open; each caller disposes it with using.
		/// </summary>
		static MySqlConnection Connect()
		{
			var connection = new MySqlConnection(Properties.Settings.Default.join_connection);
			connection.Open();
			return connection;
		}

		// Заявки, которые еще не утверждены и не отклонены
		public static List<OnlineRequest> GetActiveRequestsFromBD()
		{
			var requests = new List<OnlineRequest>();
			using (var connection = Connect())
			using (var command = new MySqlCommand("SELECT ID, LastName, FirstName, SecondName, DateSended FROM requests WHERE NOT Allowed AND NOT Dismissed ORDER BY DateSended", connection))
			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
					requests.Add(new OnlineRequest
					{
						ID = reader.GetInt32(0),
						LastName = reader.GetString(1),
						FirstName = reader.GetString(2),
						SecondName = reader.GetString(3),
						DateSended = reader.GetDateTime(4)
					});
			}
			return requests;
		}

		// Все поля заявки
		public static StudentOnlineData GetRequestInfo(int id)
		{
			var info = new StudentOnlineData();
			using (var connection = Connect())
			using (var command = new MySqlCommand("SELECT * FROM requests WHERE ID = @id", connection))
			{
				command.Parameters.AddWithValue("@id", id);
				using (var reader = command.ExecuteReader())
				{
					// Only the first row is read, and with no matching ID the result stays empty;
					// each column name becomes a key and its value is stored as text via ToString.
					if (reader.Read())
						for (int i = 0; i < reader.FieldCount; i++)
							info.AddValue(reader.GetName(i), reader.GetValue(i).ToString());
				}
			}
			return info;
		}

		// Заявка утверждена: номер договора и специальность
		public static void Allow(StudentOnlineData info)
		{
			Execute("UPDATE requests SET Allowed = TRUE, ContractNumber = @p0, SpecialName = @p1 WHERE ID = @id", info, info.GetValue("dogovor"), info.GetValue("spec_name"));
		}

		// Заявка отклонена с причиной
		public static void Dismiss(StudentOnlineData info, string reason)
		{
			Execute("UPDATE requests SET Dismissed = TRUE, DismissReason = @p0 WHERE ID = @id", info, reason);
		}

		static void Execute(string sql, StudentOnlineData info, params string[] values)
		{
			using (var connection = Connect())
			using (var command = new MySqlCommand(sql, connection))
			{
				// The ID is parsed back to int because GetRequestInfo stored every value as a
				// string.
				command.Parameters.AddWithValue("@id", int.Parse(info.GetValue("ID")));
				// Values bind by position to @p0, @p1 and so on; Allow's contract number becomes
				// @p0 and its specialty @p1.
				for (int i = 0; i < values.Length; i++)
					command.Parameters.AddWithValue("@p" + i, values[i]);
				command.ExecuteNonQuery();
			}
		}
	}
}
