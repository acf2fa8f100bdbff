/*
 * Checks how StudentOnlineData.AddValue turns stored codes into text and what GetValue returns for
 * an absent key.
 */
using Xunit;

namespace StudBase.Tests
{
	public class StudentOnlineDataTests
	{
		/// <summary>
		/// Boolean strings become yes or no, gender and department codes become labels, and other
		/// keys such as Phone stay as given.
		/// </summary>
		[Theory]
		[InlineData("NeedRoom", "True", "Да")]
		[InlineData("Budget", "False", "Нет")]
		[InlineData("Gender", "1", "Женский")]
		[InlineData("Gender", "0", "Мужской")]
		[InlineData("DepartmentID", "1", "Очное отделение")]
		[InlineData("DepartmentID", "2", "Заочное отделение (ул. Примерная д. 1)")]
		[InlineData("Phone", "1", "1")]
		public void AddValueConverts(string key, string value, string expected)
		{
			var info = new StudentOnlineData();
			info.AddValue(key, value);
			Assert.Equal(expected, info.GetValue(key));
		}

		[Fact]
		public void GetValueOfMissingKey()
		{
			Assert.Equal("Нет такого ключа", new StudentOnlineData().GetValue("dogovor"));
		}
	}
}
