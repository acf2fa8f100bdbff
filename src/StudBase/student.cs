/*
 * Holds one applicant's record. This covers the order date, the contract, the chosen specialty and
 * the mark, plus personal, passport, parent and education-document data, with flags for payment,
 * documents and medical certificates. Each record is kept as its own binary file. SaveToFile
 * writes the whole object with BinaryFormatter under the database folder from settings, and Load
 * reads one back, giving null instead of throwing. The Special property links SpecialIndex to
 * Data._Specials by ID, so that list must be filled before the getter is read. Helper properties
 * turn dates into short strings and reformat the phone number.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace StudBase
{
    // Класс абитуриента
    [Serializable]
    public class Student
    {
        // Информация о приказе
        public DateTime Date { get; set; }
        /// <summary>
        /// Computed on every read and follows the current culture's short date pattern. It has no
        /// backing field, so the binary file keeps only Date itself.
        /// </summary>
        public string DateString { get { return Date.ToShortDateString(); } }
        // Номер договора
        public string NumberDogovor { get; set; }
        // Специализация
        public int SpecialIndex { get; set; }
        // Средняя оценка в аттестате
        public float Mark { get; set; }
        // Оплата
        public bool Paid { get; set; }
        // Сдал документы
        public bool BringDocuments { get; set; }
        // Скопированный аттестат
        public bool CopyAttestat { get; set; }
        // Ознакомлен
        public bool Joined { get; set; }
        // Нужно общежитие
        public bool NeedRoom { get; set; }
        // На коммерческом
        public bool Commerce { get; set; }
        // Год окончания школы
        public int YearSchoolEnd { get; set; }

        // Информация об абитуриентк
        // ФИО
        public string FName { get; set; }
        public string SName { get; set; }
        public string Lname { get; set; }
        // Пол
        public int Female { get; set; }
        // Дата рождения
        public DateTime BirthDay { get; set; }
        /// <summary>
        /// Same short-date text for the birth date. It is also the tail of the file name built in
        /// SaveToFile.
        /// </summary>
        public string BirthDayString { get { return BirthDay.ToShortDateString(); } }
        public int NationIndex { get; set; }
        // Сирота полная или нет
        public bool Orphan { get; set; }
        // Инвалид
        public bool Invalid { get; set; }
        // Военкомат
        public int Commissariat { get; set; }
        // Место рождения
        public string AddressBirth { get; set; }
        public string OnlineRequestID { get; set; }

        // Документ об образовании
        public int DocumentTypeIndex { get; set; }
        // Серия паспорта
        public string Series { get; set; }
        // Номер паспорта
        public string Number { get; set; }
        // Дата выдачи паспорта
        public DateTime DateGet { get; set; }
        // Организация выдавшая паспорт
        public string Organization { get; set; }
        // По прописке
        public string Address { get; set; }
        // По факту проживания
        public string Address2 { get; set; }
        // Снилс
        public string Snils { get; set; }
        // Мед. полис
        public string Polis { get; set; }
        // Телефон
        public string Phone { get; set; }
        /// <summary>
        /// Returns Phone with every plus sign removed if it starts with a plus. If it starts with
        /// 8, that first digit is replaced by 7. Any other number is returned unchanged, and a null
        /// phone gives an empty string.
        /// </summary>
        public string PhoneBank
        {
            get
            {
                if (Phone == null) return "";
                if (Phone.StartsWith("+")) return Phone.Replace("+","");
                if (Phone.StartsWith("8")) return "7" + Phone.Substring(1);
                return Phone;
            }
        }

        // Родитель
        // ФИО
        public string ParentFIO { get; set; }
        // Телефон
        public string PhoneParent { get; set; }
        // Снилс
        public string SnilsParentFIO { get; set; }
        // Адрес
        public string addressParent { get; set; }
        // Народность
        public int NationIndexParent { get; set; }
        // День рождения
        public DateTime BirthDayParent { get; set; }

        // Родитель 2
        public string ParentFIO2 { get; set; }
        public string PhoneParent2 { get; set; }
        public string SnilsParentFIO2 { get; set; }
        public string addressParent2 { get; set; }
        public int NationIndexParent2 { get; set; }
        public DateTime BirthDayParent2 { get; set; }

        // Аттестат
        // Номер
        public string AttestatNumber { get; set; }
        // Год
        public int AttestatYear { get; set; }

        // Диплом о проф образовании
        // Серия/Номер
        public string DiplomNumber { get; set; }
        // Год
        public int DiplomYear { get; set; }

        // Медицинская справка
        // Лечебная
        public bool MedicineLetter { get; set; }
        // Флюорография
        public bool MedicineFluorography { get; set; }
        // Прививка
        public bool MedicineVaccine { get; set; }

        // Выбранная специализация
        public Special Special {
            // Any SpecialIndex of 0 or below reads as no specialty. A new Student starts at 0 and
            // an imported one at -1, so both give null. A positive index with no matching ID in
            // Data._Specials also gives null.
            get
            {
                if (SpecialIndex > 0)
                    return Data._Specials.FirstOrDefault(s => s.ID == SpecialIndex);
                else return null;
            }
            set
            {
                // Only the ID is stored, and the getter looks the object up again on every read.
                SpecialIndex = value.ID;
            }
        }

        // Создание объекта
        public Student()
        {
            // Sets the defaults. The birth date is 1 January of the current year minus 16, the
            // order date is now, the passport issue date is 1 January of the current year minus 2,
            // and the school end year is the current one.
            BirthDay = new DateTime(DateTime.Now.Year - 16, 1, 1);
            Date = DateTime.Now;
            DateGet = new DateTime(DateTime.Now.Year - 2, 1, 1);
            YearSchoolEnd = DateTime.Now.Year;
            // Name parts and SNILS start as empty strings. Other text fields such as Phone stay
            // null until they are set.
            FName = "";
            SName = "";
            Lname = "";
            Snils = "";
        }

        // Методы сериализации/десериализации
        // Сохранить в файл
        public void SaveToFile(string folder = "new_student")
        {
            // The target folder is db_dir from application settings combined with folder, which
            // defaults to new_student. The folder is created if it does not exist.
            string new_path = System.IO.Path.Combine(Properties.Settings.Default.db_dir, folder);
            BinaryFormatter formatter = new BinaryFormatter();
            if (!Directory.Exists(new_path)) Directory.CreateDirectory(new_path);
            // The file name is last, first and second name plus the short birth date, with no
            // separators. FileMode.Create overwrites a file of the same name, so saving the same
            // person again replaces the earlier file.
            using (FileStream stream = new FileStream(new_path + "/" + Lname + FName + SName + BirthDayString, FileMode.Create, FileAccess.Write))
            {
                formatter.Serialize(stream, this);
            }
        }
        // Загрузить из файла
        public static Student Load(string path)
        {
            // DataBinder is set as the formatter's Binder, which controls how type names in the
            // stream are resolved while reading.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new DataBinder() };
            Student result = null;
            if (File.Exists(path))
            {
                // If the file is missing, or reading or casting fails, result stays null, so
                // callers must check for null.
                try
                {
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        result = (Student)formatter.Deserialize(stream);
                    }
                } catch { }
            }
            return result;
        }

        // Вывод строки для грида
        public override string ToString()
        {
            // Last, first and second name joined by spaces, used as grid text and as the edit
            // window title.
            return Lname + " " + FName + " " + SName;
        }
    }
}
