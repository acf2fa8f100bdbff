/*
 * Window for entering or editing one applicant, bound to gridAbiturient. It opens either blank,
 * with an existing Student, or filled from an online application. The flags importStudent and
 * edit_student decide what saving does. An imported application must get a contract number, which
 * is added to the online data and passed to JoinSql.Allow and Mail.SendAllow. Only students not
 * being edited are added to Data._Students. Both buttons save the student's file and the shared
 * data; buttonClose then closes the window, while buttonAdd starts a fresh Student for the next
 * entry.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace StudBase
{
	/// <summary>
	/// Логика взаимодействия для winNewAbiturient.xaml
	/// </summary>
	public partial class winNewAbiturient : Window
	{
		// Студент
		private Student stud;
		private StudentOnlineData info;

		// Создание нового
		public winNewAbiturient()
		{
			InitializeComponent();
			stud = new Student();
			gridAbiturient.DataContext = stud;
		}

		// Редактирование
		public winNewAbiturient(Student stud)
		{
			InitializeComponent();
			// Marks the record as already listed, so saving does not add it to Data._Students
			// again.
			edit_student = true;
			this.stud = stud;
			this.Title = stud.ToString();
			gridAbiturient.DataContext = stud;
		}

		public winNewAbiturient(StudentOnlineData info)
		{
			InitializeComponent();
			importStudent = true;
			this.info = info;
			button1.Visibility = Visibility.Hidden;
			// Maps online fields onto a new record. SpecialIndex -1 makes the operator choose a
			// specialty before saving. Budget Нет means commercial, and either orphan flag sets
			// Orphan. The checks against Да, Нет and Женский rely on the conversion done in
			// StudentOnlineData.AddValue.
			Student stud = new Student()
			{
				Address = info.GetValue("Address"),
				Address2 = info.GetValue("AddressLive"),
				AddressBirth = info.GetValue("BirthdayPlace"),
				addressParent = info.GetValue("addressParent"),
				addressParent2 = info.GetValue("addressParent2"),
				SpecialIndex = -1,
				BirthDay = DateTime.Parse(info.GetValue("Birtday")),
				BirthDayParent = DateTime.Parse(info.GetValue("BirthDayParent")),
				BirthDayParent2 = DateTime.Parse(info.GetValue("BirthDayParent2")),
				Commerce = info.GetValue("Budget") == "Нет",
				Date = DateTime.Parse(info.GetValue("DateSended")),
				DateGet = DateTime.Parse(info.GetValue("DateGet")),
				NumberDogovor = null,
				DocumentTypeIndex = Data.GetDocTypeIndex(info.GetValue("DocType")),
				Female = info.GetValue("Gender") == "Женский" ? 1 : 0,
				FName = info.GetValue("FirstName"),
				Invalid = info.GetValue("Invalid") == "Да",
				Lname = info.GetValue("LastName"),
				NationIndex = Data.GetNationIndex(info.GetValue("Nation")),
				NationIndexParent = Data.GetNationIndex(info.GetValue("NationParent")),
				NationIndexParent2 = Data.GetNationIndex(info.GetValue("NationParent2")),
				NeedRoom = info.GetValue("NeedRoom") == "Да",
				Number = info.GetValue("pass_number"),
				Organization = info.GetValue("Organization"),
				Orphan = info.GetValue("Orphan1") == "Да" || info.GetValue("Orphan2") == "Да",
				ParentFIO = info.GetValue("ParentFIO"),
				ParentFIO2 = info.GetValue("ParentFIO2"),
				Phone = info.GetValue("Phone"),
				PhoneParent = info.GetValue("PhoneParent"),
				PhoneParent2 = info.GetValue("PhoneParent2"),
				Snils = info.GetValue("Snils"),
				SName = info.GetValue("SecondName"),
				Series = info.GetValue("pass_series"),
				SnilsParentFIO = info.GetValue("SnilsParent"),
				SnilsParentFIO2 = info.GetValue("SnilsParent2"),
				OnlineRequestID = info.GetValue("ID")
			};

			// DocumentType 1 fills the attestat fields, and any other value fills the diploma
			// fields. Both join series and number with a space and take the year from
			// AttestatYear, which stays 0 if it does not parse.
			if (info.GetValue("DocumentType") == "1")
			{
				stud.AttestatNumber = info.GetValue("edudoc_series") + " " + info.GetValue("edudoc_number");
				try
				{
					stud.AttestatYear = int.Parse(info.GetValue("AttestatYear"));
				}
				catch
				{

				}
			}
			else
			{
				stud.DiplomNumber = info.GetValue("edudoc_series") + " " + info.GetValue("edudoc_number");
				try
				{
					stud.DiplomYear = int.Parse(info.GetValue("AttestatYear"));
				}
				catch
				{ }
			}


			// The finished object goes into the field and becomes the grid's data context,
			// replacing the local used during construction.
			this.stud = stud;
			this.Title = stud.ToString();
			gridAbiturient.DataContext = stud;
		}

		// Кнопка закрытия
		private void buttonClose(object sender, RoutedEventArgs e)
		{
			// Если не выбрана специализация, то выходить нельзя
			if (stud.SpecialIndex < 0)
			{
				MessageBox.Show("Не указана специальность");
				return;
			}
			// When nothing is picked in completeBox, the typed text becomes the organization and
			// is added to the shared organization list.
			if (completeBox.SelectedItem == null)
			{
				stud.Organization = completeBox.Text;
				Data._DocumentOrganizations.Add(completeBox.Text);
			}

			if (importStudent)
			{
				// Checked before anything is sent or saved, because the contract number goes out
				// with the approval.
				if(string.IsNullOrEmpty(stud.NumberDogovor))
				{
					MessageBox.Show("Нужно указать номер договора. Он будет отправлен абитуриенту!");
					return;
				}
				// Specialty name and contract are added to the online data before JoinSql.Allow
				// and Mail.SendAllow receive it.
				info.AddValue("spec_name", stud.Special.Name);
				info.AddValue("dogovor", stud.NumberDogovor);
				JoinSql.Allow(info);
				Mail.SendAllow(info);
			}

			// Если это новый студент, то вносим в список в данных
			if (!edit_student)
				Data._Students.Add(stud);

			// Сохраняем информацию о студенте
			stud.SaveToFile();
			// Сохраняем данные
			Data.Save();
			// Закрытие
			this.Close();
		}

		// Кнопка подтверждения
		private void buttonAdd(object sender, RoutedEventArgs e)
		{
			// Если не выбрана специализация, то выходить нельзя
			if (stud.SpecialIndex < 0)
			{
				MessageBox.Show("Не указана специальность");
				return;
			}
			// Если это новый студент, то вносим в список в данных
			if (!edit_student)
				Data._Students.Add(stud);
			if (completeBox.SelectedItem == null)
			{
				stud.Organization = completeBox.Text;
				Data._DocumentOrganizations.Add(completeBox.Text);
			}
			// Сохраняем информацию о студенте
			stud.SaveToFile();
			// Сохраняем данные
			Data.Save();
			// Создаем нового студента
			stud = new Student();
			// The new blank student is not in Data._Students yet, so the next save must add it.
			edit_student = false;
			gridAbiturient.DataContext = stud;
		}

		void SelectedFemale(object sender, SelectionChangedEventArgs e)
		{
			// A female applicant gets commissariat 5. The combo box is then set to the stored
			// index in either case.
			if (stud.Female == 1)
				stud.Commissariat = 5;
			comboCommissariat.SelectedIndex = stud.Commissariat;
		}

		/// <summary>
		/// Set by the import and edit constructors respectively and read when saving.
		/// </summary>
		bool importStudent = false;
		bool edit_student = false;
	}
}
