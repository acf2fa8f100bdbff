/*
 * Main window of an applicant register: it edits the student list held in Data and writes a range
 * of Excel (.xls) reports from it with NPOI. Handlers either open other windows, change
 * Data._Students or Data._Nationality and call Data.Save, or build an HSSFWorkbook and pass it to
 * SaveOpenExl, which writes the file and opens it. Most reports first allocate a block of rows and
 * cells with createCells and then fill them through GetRow/GetCell, so the allocated range must
 * cover every row written. Grouped reports sort by SpecialIndex or Special.Group and write a
 * header row each time that key changes. Date filters compare ToShortDateString text.
 */
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment;

namespace StudBase
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set only by allStud around its two index changes; while it is true, selectChanged keeps
        /// the search text instead of clearing it.
        /// </summary>
        private bool handle = false;
        /// <summary>
        /// Holds the most recently constructed window, so other code can read Filter and DateFilter
        /// through MainWindow.Main without a reference being passed around.
        /// </summary>
        internal static MainWindow Main;
        /// <summary>
        /// Read from the search box on every access, so callers always get what is typed at that
        /// moment.
        /// </summary>
        internal string Filter
        {
            get => textSearch.Text;
        }
        /// <summary>
        /// Null when no date is picked; otherwise the date in the current culture's short format,
        /// the same format the exports get from Student.Date.ToShortDateString(), so plain string
        /// equality matches one calendar day.
        /// </summary>
        internal string DateFilter
        {
            get
            {
                if (!datePickerFilter.SelectedDate.HasValue)
                    return null;
                return datePickerFilter.SelectedDate.Value.ToShortDateString();
            }
        }
        public MainWindow()
        {
            InitializeComponent();
            // Main is assigned only after InitializeComponent returns, so code run during
            // component setup would still see the previous value.
            Main = this;
        }
        /// <summary>
        /// Opens the specialty editor non-modally; the main window stays usable while it is open.
        /// </summary>
        private void menuSpecialClick(object sender, RoutedEventArgs e)
        {
            SpecialEdit special = new SpecialEdit();
            special.Show();
        }

        /// <summary>
        /// Opens the applicant form without a student; editStudent opens the same form with an
        /// existing Student.
        /// </summary>
        private void menuAbiturient(object sender, RoutedEventArgs e)
        {
            var winNewAbiturient = new winNewAbiturient();
            winNewAbiturient.Show();
        }

        /// <summary>
        /// The button's Tag carries the Student to delete. After confirmation the student is
        /// removed from Data._Students, the list is saved, and BackUp then receives the removed
        /// object.
        /// </summary>
        private void deleteStudent(object sender, RoutedEventArgs e)
        {
            Student stud = (Student)((Button)sender).Tag;
            if (MessageBox.Show("Удалить " + stud.Lname + "?", "Подтверждение удаления", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Data._Students.Remove(stud);
                Data.Save();
                Data.BackUp(stud);
                // Assigning the same index again would raise no change, so the selection passes
                // through -1 first, which gives two selection changes that end on the same
                // specialty. With nothing selected, allStud performs the equivalent cycle through
                // index 0.
                int idspecial = comboSelectSpecial.SelectedIndex;
                if (idspecial != -1)
                {
                    comboSelectSpecial.SelectedIndex = -1;
                    comboSelectSpecial.SelectedIndex = idspecial;
                }
                else
                    allStud(this, e);
            }
        }

        /// <summary>
        /// Opens the applicant form non-modally on the Student taken from the button's Tag.
        /// </summary>
        private void editStudent(object sender, RoutedEventArgs e)
        {
            Student stud = (Student)((Button)sender).Tag;
            var winNewAbiturient = new winNewAbiturient(stud);
            winNewAbiturient.Show();
        }

        /// <summary>
        /// Moves the selection to index 0 and back to -1, so a selection change is raised even when
        /// nothing was selected before. handle is raised around both steps so selectChanged leaves
        /// the search text alone.
        /// </summary>
        private void allStud(object sender, RoutedEventArgs e)
        {
            handle = true;
            comboSelectSpecial.SelectedIndex = 0;
            comboSelectSpecial.SelectedIndex = -1;
            handle = false;
        }

        /// <summary>
        /// A specialty change made by the user empties the search box; changes made inside allStud
        /// are skipped because handle is true there.
        /// </summary>
        private void selectChanged(object sender, RoutedEventArgs e)
        {
            if (handle == false)
                textSearch.Text = null;
        }

        /// <summary>
        /// Saves on every close; the close is not cancelled, and Save runs before the window goes
        /// away.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Data.Save();
        }

        /// <summary>
        /// Builds a one-sheet workbook holding the file inventory of the student taken from the
        /// button's Tag. The three styles are passed down: bold, centred and bordered for the title
        /// and labels; centred, wrapped and bordered for the table heading and numbering; plain
        /// bordered for everything else. The sheet is named after the last name plus today's short
        /// date.
        /// </summary>
        private void privateInfoStudent(object sender, RoutedEventArgs e)
        {
            Student stud = (Student)((Button)sender).Tag;
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ISheet mySheet = hssfworkbook.CreateSheet(stud.Lname + " " + DateTime.Now.ToShortDateString());
            ICellStyle cellStyleBold = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyleBold.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleBold.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleBold.BorderBottom = BorderStyle.Medium;
            cellStyleBold.BorderRight = BorderStyle.Medium;
            cellStyleBold.BorderBottom = BorderStyle.Medium;
            cellStyleBold.BorderLeft = BorderStyle.Medium;
            cellStyleBold.SetFont(font);
            ICellStyle cellStyleTextCenter = hssfworkbook.CreateCellStyle();
            cellStyleTextCenter.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleTextCenter.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleTextCenter.WrapText = true;
            cellStyleTextCenter.BorderBottom = BorderStyle.Medium;
            cellStyleTextCenter.BorderRight = BorderStyle.Medium;
            cellStyleTextCenter.BorderBottom = BorderStyle.Medium;
            cellStyleTextCenter.BorderLeft = BorderStyle.Medium;
            ICellStyle cellStyleWithBorder = hssfworkbook.CreateCellStyle();
            cellStyleWithBorder.BorderBottom = BorderStyle.Medium;
            cellStyleWithBorder.BorderRight = BorderStyle.Medium;
            cellStyleWithBorder.BorderBottom = BorderStyle.Medium;
            cellStyleWithBorder.BorderLeft = BorderStyle.Medium;
            // The block starts at row 0 and autosize is on, so columns 0 and 1 are fitted to their
            // content.
            privateInfoStudentPrintToExcel(hssfworkbook, mySheet, 0, stud, cellStyleBold, cellStyleTextCenter, cellStyleWithBorder, true);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Writes one inventory block of exactly 22 rows, startRow to startRow+21, in columns 0–2.
        /// The block holds a merged title, five label/value rows, one heading row and fifteen
        /// numbered document rows. Callers that stack blocks on one sheet must space startRow by at
        /// least 22; menuExportPrivateInfo uses 35.
        /// </summary>
        void privateInfoStudentPrintToExcel(HSSFWorkbook wb, ISheet sheet, int startRow, Student stud, ICellStyle cellStyleBold, ICellStyle cellStyleTextCenter, ICellStyle cellStyleWithBorder, bool colAutoSize = false)
        {
            // Allocates the whole block first, because every later write goes through
            // GetRow/GetCell and needs the row and cell to exist.
            createCells(sheet, startRow, startRow + 21, 0, 2, cellStyleWithBorder);
            sheet.GetRow(startRow).GetCell(0).With(cell =>
            {
                // A null contract number becomes empty, and PadRight(10) fills the number to ten
                // characters. A three-character number therefore gains seven trailing spaces, and
                // an empty one becomes ten spaces.
                cell.SetCellValue("ОПИСЬ ЛИЧНОГО ДЕЛА № " + (stud.NumberDogovor ?? "").PadRight(10));
                cell.CellStyle = cellStyleBold;
            });
            sheet.AddMergedRegion(new CellRangeAddress(startRow, startRow, 0, 2));
            int cur_row = startRow + 1;
            SetValueToFirst2Cells(sheet, cur_row++, "Фамилия", stud.Lname, cellStyleBold, cellStyleWithBorder);
            SetValueToFirst2Cells(sheet, cur_row++, "Имя", stud.FName, cellStyleBold, cellStyleWithBorder);
            SetValueToFirst2Cells(sheet, cur_row++, "Отчество", stud.SName, cellStyleBold, cellStyleWithBorder);
            // With no Special, both parts are null and string concatenation treats them as empty,
            // so the cell reads " ()" instead of throwing.
            SetValueToFirst2Cells(sheet, cur_row++, "Специальность", stud.Special?.Name + " (" + stud.Special?.Group + ")", cellStyleBold, cellStyleWithBorder);
            // Special?.Evening is a nullable bool and is compared with true, so a missing Special
            // falls to the second branch.
            SetValueToFirst2Cells(sheet, cur_row++, "Форма обучения", stud.Special?.Evening == true ? "Заочная" : "Очная", cellStyleBold, cellStyleWithBorder);
            // This is the table heading row. Column 2 is filled separately below, because
            // SetValueToFirst2Cells covers only columns 0 and 1.
            SetValueToFirst2Cells(sheet, cur_row, "№ п/п", "Наименование документа", cellStyleTextCenter, cellStyleTextCenter);
            sheet.GetRow(cur_row).GetCell(2).With(cell =>
            {
                cell.CellStyle = cellStyleTextCenter;
                cell.SetCellValue("Отметка о наличии документа");
            });
            // cur_row now points at the first document row, startRow+7.
            cur_row++;
            int iter = 1;
            // Numbers the document rows "1." to "15."; iter lives outside the lambda, so each call
            // advances it. The 15 must equal the fifteen SetValueToLast2Cells rows below and agree
            // with the +21 given to createCells: startRow+7 plus 15 rows ends at startRow+21.
            for (int i = cur_row; i < cur_row + 15; i++)
                sheet.GetRow(i).GetCell(0).With(cell =>
                {
                    cell.SetCellValue(iter++ + ".");
                    cell.CellStyle = cellStyleTextCenter;
                });

            // Each document row puts its name in column 1 and a "+" or an empty mark in column 2.
            // The mark comes from a filled field or a flag on the student; some rows use a fixed
            // mark.
            SetValueToLast2Cells(wb, sheet, cur_row++, "Заявление", "+", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Фотографии (6 шт.)", "", cellStyleWithBorder, cellStyleTextCenter);
            // Three-line education entry. A missing number, or a year of 0, becomes an empty field
            // padded to 20 characters. The mark is "+" when either the certificate number or the
            // diploma number is non-null, even if only one of them is present.
            SetValueToLast2Cells(wb, sheet, cur_row, "Документ об образовании\nАттестат № " + (stud.AttestatNumber ?? "").PadRight(20) + " от " + (stud.AttestatYear != 0 ? stud.AttestatYear.ToString() : "").PadRight(20) + "г.\nДиплом № " + (stud.DiplomNumber ?? "").PadRight(20) + " от " + (stud.DiplomYear != 0 ? stud.DiplomYear.ToString() : "").PadRight(20) + "г.", (stud.AttestatNumber != null || stud.DiplomNumber != null) ? "+" : "", cellStyleTextCenter, cellStyleTextCenter);
            // Row height is counted in twips, 1/20 of a point, so 20 * 45 = 900 gives a 45-point
            // row for the three wrapped lines.
            sheet.GetRow(cur_row++).Height = 20 * 45; // в 20 раз больше чем хочется
            // The passport-copy mark depends on the passport Number field, not on Series.
            SetValueToLast2Cells(wb, sheet, cur_row++, "Копия паспорта с указанием прописки", (stud.Number != null) ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Копия аттестата (диплома)", stud.CopyAttestat ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "СНИЛС (копия)", (stud.Snils != null) ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Договор на обучение", (stud.NumberDogovor != null) ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Согласие на обработку персональных данных", "+", cellStyleWithBorder, cellStyleTextCenter);
            // The receipt mark reuses CopyAttestat, so it always matches the certificate-copy row
            // above.
            SetValueToLast2Cells(wb, sheet, cur_row++, "Расписка", stud.CopyAttestat ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Индивидуальный учебный план", "", cellStyleWithBorder, cellStyleTextCenter);
            // The long privilege title wraps, so its row is set to 20 * 20 = 400 twips (20 points)
            // before cur_row moves on.
            SetValueToLast2Cells(wb, sheet, cur_row, "Документы, предусматривающие льготы на прием в колледж (сироты)", stud.Orphan ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            sheet.GetRow(cur_row++).Height = 20 * 20;
            SetValueToLast2Cells(wb, sheet, cur_row++, "Копия медицинского полиса", (stud.Polis != null) ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Копия результата флюорографии", stud.MedicineFluorography ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Копия сертификата о прививках", stud.MedicineVaccine ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);
            SetValueToLast2Cells(wb, sheet, cur_row++, "Медицинская справка", stud.MedicineLetter ? "+" : "", cellStyleWithBorder, cellStyleTextCenter);

            // Only columns 0 and 1 are autosized; column 2 keeps its default width.
            if (colAutoSize)
            {
                for (int i = 0; i < 2; i++)
                    sheet.AutoSizeColumn(i);
            }
        }

        /// <summary>
        /// Writes a label/value pair into columns 0 and 1 of a row that already exists. NPOI's
        /// GetRow and GetCell return null for rows and cells that were never created, so
        /// createCells has to run first.
        /// </summary>
        void SetValueToFirst2Cells(ISheet sheet, int currentRow, string v1, string v2, ICellStyle cellStyle1, ICellStyle cellStyle2)
        {
            sheet.GetRow(currentRow).GetCell(0).With(cell =>
            {
                cell.CellStyle = cellStyle1;
                cell.SetCellValue(v1);
            });
            sheet.GetRow(currentRow).GetCell(1).With(cell =>
            {
                cell.CellStyle = cellStyle2;
                cell.SetCellValue(v2);
            });
        }

        /// <summary>
        /// Same as SetValueToFirst2Cells but for columns 1 and 2, because in the document table
        /// column 0 holds the running number.
        /// </summary>
        void SetValueToLast2Cells(HSSFWorkbook wb, ISheet sheet, int currentRow, string v1, string v2, ICellStyle cellStyle1, ICellStyle cellStyle2)
        {
            sheet.GetRow(currentRow).GetCell(1).With(cell =>
            {
                cell.CellStyle = cellStyle1;
                cell.SetCellValue(v1);
            });
            sheet.GetRow(currentRow).GetCell(2).With(cell =>
            {
                cell.CellStyle = cellStyle2;
                cell.SetCellValue(v2);
            });
        }

        /// <summary>
        /// Creates every row from startRow to endRow and every cell from startColumn to endColumn,
        /// both bounds inclusive, and gives each cell defaultStyle; null keeps the workbook
        /// default. For example, createCells(sheet, 0, 21, 0, 2, s) makes 22 rows of 3 cells each.
        /// Cells outside this range stay missing for later GetRow/GetCell calls.
        /// </summary>
        void createCells(ISheet sheet, int startRow, int endRow, int startColumn, int endColumn, ICellStyle defaultStyle)
        {
            for (int i = startRow; i <= endRow; i++)
            {
                var cur_row = sheet.CreateRow(i);
                for (int j = startColumn; j <= endColumn; j++)
                {
                    var cur_cell = cur_row.CreateCell(j);
                    cur_cell.CellStyle = defaultStyle;
                }
            }
        }

        /// <summary>
        /// The file name is the current local time; the time parts use hyphens because colons are
        /// not allowed in Windows file names. The relative path puts the file in the current
        /// working directory, and FileMode.Create replaces a file of the same name, so two exports
        /// within the same second end up in one file. The stream is closed before Process.Start
        /// passes the path to the shell, which opens it with the associated spreadsheet program.
        /// </summary>
        void SaveOpenExl(HSSFWorkbook hssfworkbook)
        {
            string Document = DateTime.Now.ToString("dd.MM.yyyy HH-mm-ss") + ".xls";
            using (var fs = new System.IO.FileStream(Document, System.IO.FileMode.Create))
            {
                hssfworkbook.Write(fs);
            }
            Process.Start(Document);
        }

        /// <summary>
        /// winNation is modal; only a true result appends its Value to the nationality list and
        /// saves. NationIndex values index into this list, and appending keeps every existing index
        /// valid.
        /// </summary>
        private void buttonNationalAdd(object sender, RoutedEventArgs e)
        {
            var winNation = new winNation();
            if (winNation.ShowDialog() == true)
            {
                Data._Nationality.Add(winNation.Value);
                Data.Save();
            }
        }

        /// <summary>
        /// The dialog starts in the working directory, where SaveOpenExl also writes. A null result
        /// from Student.Load shows a message and adds nothing; a loaded student is appended and the
        /// list is saved at once.
        /// </summary>
        private void menuFileAbiturient(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Environment.CurrentDirectory;
            if (openFileDialog.ShowDialog() == true)
            {
                var st = Student.Load(openFileDialog.FileName);
                if (st != null)
                {
                    Data._Students.Add(st);
                    Data.Save();
                }
                else
                {
                    MessageBox.Show("Возникли проблемы с загрузкой студента");
                }
            }
        }

        /// <summary>
        /// Builds the summary sheet by specialty. date is either null for all applications, or a
        /// short-date string that must equal Student.Date.ToShortDateString() for a student to
        /// count. The sheet lists day-form specialties per department with subtotals, then day
        /// totals, evening specialties and their totals, the grand total, dormitory need and the
        /// orphan count. It runs only when every student has a Special, because the counting
        /// lambdas below dereference s.Special without a check.
        /// </summary>
        void Export(string date)
        {
            // The lazy query is enumerated twice, once by Count and once by the foreach. Each
            // offending student adds "last name first name, " to the message.
            var errorStudents = Data._Students.Where(s => s.Special == null);
            if (errorStudents.Count() > 0)
            {
                string names = "";
                foreach (var stud in errorStudents)
                    names += stud.Lname + " " + stud.FName + ", ";
                MessageBox.Show("Нужно указать специальность для следующих абитуриентов: " + names);
                return;
            }
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            // cellStyleCenter is bold and serves the headings and total rows; cellStyleText is
            // regular and serves the per-specialty rows. Both are centred, bordered and wrapped.
            ICellStyle cellStyleCenter = hssfworkbook.CreateCellStyle();
            ICellStyle cellStyleText = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyleCenter.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleCenter.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleCenter.BorderBottom = BorderStyle.Medium;
            cellStyleCenter.BorderRight = BorderStyle.Medium;
            cellStyleCenter.BorderBottom = BorderStyle.Medium;
            cellStyleCenter.BorderLeft = BorderStyle.Medium;
            cellStyleCenter.SetFont(font);
            cellStyleCenter.WrapText = true;
            cellStyleText.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleText.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleText.BorderBottom = BorderStyle.Medium;
            cellStyleText.BorderRight = BorderStyle.Medium;
            cellStyleText.BorderBottom = BorderStyle.Medium;
            cellStyleText.BorderLeft = BorderStyle.Medium;
            cellStyleText.WrapText = true;
            // A null or empty date gives a sheet named after today.
            string sheetTitle = date;
            if (string.IsNullOrEmpty(sheetTitle))
                sheetTitle = DateTime.Now.ToShortDateString();
            ISheet mySheet = hssfworkbook.CreateSheet(sheetTitle);
            mySheet.PrintSetup.Landscape = true;
            mySheet.PrintSetup.PaperSize = 8; // A3
            // Row 0 holds the ten column headings. CreateCellAndSetValue needs its row to exist
            // already, so each row is created before it is written.
            IRow columns = mySheet.CreateRow(0);
            CreateCellAndSetValue(mySheet, 0, 0, "№", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 1, "Наименование специальности", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 2, "База", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 3, "Кол-во мест", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 4, "Подан.", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 5, "Зачислены", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 6, "Оплата", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 7, "Ком. основа", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 8, "Копия аттестата", cellStyleCenter);
            CreateCellAndSetValue(mySheet, 0, 9, "План по сиротам", cellStyleCenter);
            // orphan is the row cursor for the whole sheet. It is raised by one just before each
            // new row, and that row is created at once, so every index from 0 to its final value
            // has a row. allCount is the running number shown in column 0 within each section.
            int otdel = 0, i = 0, orphan = 0;
            int allCount = 0;
            int countAll = 0, totalJoined = 0, totalPaid = 0, totalCommerce = 0, totalCopyAtt = 0, totalOrph = 0;
            int totalAll = 0, totalJoinedDay = 0, totalPaidDay = 0, totalCommerceDay = 0, totalCopyAttDay = 0, totalOrphDay = 0;
            int totalAllEvening = 0, totalJoinedEvening = 0, totalPaidEvening = 0, totalCommerceEvening = 0, totalCopyAttEvening = 0, totalOrphEvening = 0;
            int totalForOrphPlace = 0, forOrphPlace = 0;
            IEnumerable<Student> ordered;
            /* Очные */
            int _9class = 0;
            int _11class = 0;
            // Department codes 0, 1, 2 and 4 are handled in that order, and 3 is skipped. Each
            // department gets its day-form specialties as rows, followed by one subtotal row named
            // by Data.GetOtdelName.
            for (otdel = 0; otdel < 5; otdel++)
            {
                if (otdel == 3) continue;
                int total9class = 0, total11class = 0;
                int totalJoinedAll = 0, totalPaidAll = 0, totalCommercealAll = 0, totalCopyAttAll = 0;
                int totalPlacesAll = 0;
                int totalOrphAll = 0;
                allCount = 0;
                for (i = 0; i < Data._Specials.Count; i++)
                {
                    if (Data._Specials[i].Otdel == otdel && !Data._Specials[i].Evening)
                    {
                        // ordered is a deferred query that reads Data._Specials[i] only when it is
                        // enumerated, so all its Count calls must run before i changes; here they
                        // all run inside this iteration.
                        if (date == null)
                            ordered = Data._Students.Where((s) => s.SpecialIndex == Data._Specials[i].ID);
                        else
                            ordered = Data._Students.Where((s) => (s.SpecialIndex == Data._Specials[i].ID && s.Date.ToShortDateString() == date));
                        orphan++;
                        allCount++;
                        // Students count toward the "9 кл." figure when their specialty's
                        // BaseClassIndex is 0 or 1, and toward "11 кл." when it is 2 or higher.
                        // The two counts add up to the application count in column 4; 5 and 0, for
                        // example, give 5.
                        _9class = ordered.Count(s => s.Special.BaseClassIndex < 2);
                        _11class = ordered.Count(s => s.Special.BaseClassIndex > 1);
                        total9class += _9class;
                        total11class += _11class;
                        totalJoined = ordered.Count(s => s.Joined);
                        totalJoinedAll += totalJoined;
                        totalPaid = ordered.Count(s => s.Paid);
                        totalPaidAll += totalPaid;
                        totalCommerce = ordered.Count(s => s.Commerce);
                        totalCommercealAll += totalCommerce;
                        totalCopyAtt = ordered.Count(s => s.CopyAttestat);
                        totalCopyAttAll += totalCopyAtt;
                        // Planned places are read from the specialty itself, not from its
                        // students, and add into the department subtotal.
                        int places = Data._Specials[i].CountPlaces;
                        totalPlacesAll += places;
                        totalOrph = ordered.Count(s => s.Orphan);
                        totalOrphAll += totalOrph;
                        // A specialty row holds the running number, name, base label from
                        // Data._BaseClass, places and applications, then the joined, paid,
                        // commercial and certificate-copy counts. Column 9 shows orphans against
                        // the plan, so 2 orphans with 5 planned gives "2/5".
                        mySheet.CreateRow(orphan);
                        CreateCellAndSetValue(mySheet, orphan, 0, allCount.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 1, Data._Specials[i].Name, cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 2, Data._BaseClass[Data._Specials[i].BaseClassIndex], cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 3, places.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 4, (_9class + _11class).ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 5, totalJoined.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 6, totalPaid.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 7, totalCommerce.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 8, totalCopyAtt.ToString(), cellStyleText);
                        CreateCellAndSetValue(mySheet, orphan, 9, totalOrph.ToString() + "/" + Data._Specials[i].CountOrphan.ToString(), cellStyleText);
                    }
                }
                // The department subtotal row follows its specialties. Column 4 holds both base
                // counts on two lines, which the wrapped style displays as two lines; column 9
                // holds only the orphan count, without a plan.
                orphan++;
                mySheet.CreateRow(orphan);
                CreateCellAndSetValue(mySheet, orphan, 1, Data.GetOtdelName(otdel), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 3, totalPlacesAll.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 4, " 9 кл. - " + total9class.ToString() + "\r\n11 кл. -" + total11class.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 5, totalJoinedAll.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 6, totalPaidAll.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 7, totalCommercealAll.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 8, totalCopyAttAll.ToString(), cellStyleCenter);
                CreateCellAndSetValue(mySheet, orphan, 9, totalOrphAll.ToString(), cellStyleCenter);
            }
            // Day totals come from a separate pass over every non-evening specialty, whatever its
            // Otdel, rather than from the department subtotals.
            for (i = 0; i < Data._Specials.Count; i++)
            {
                if (!Data._Specials[i].Evening)
                {
                    totalForOrphPlace += Data._Specials[i].CountPlaces;
                    if (date == null)
                        ordered = Data._Students.Where((s) => s.SpecialIndex == Data._Specials[i].ID);
                    else
                        ordered = Data._Students.Where((s) => (s.SpecialIndex == Data._Specials[i].ID && s.Date.ToShortDateString() == date));
                    totalAll += ordered.Count();
                    totalJoinedDay += ordered.Count(s => s.Joined);
                    totalPaidDay += ordered.Count(s => s.Paid);
                    totalCommerceDay += ordered.Count(s => s.Commerce);
                    totalCopyAttDay += ordered.Count(s => s.CopyAttestat);
                    totalOrphDay += ordered.Count(s => s.Orphan);
                }
            }
            orphan++;
            // Splits every day-form student matching the date by base; the split goes alone into
            // column 4 of the row just before the day total.
            ordered = Data._Students.Where((s) => s.Special.Evening == false && (date == null || s.Date.ToShortDateString() == date));
            _9class = ordered.Count(s => s.Special.BaseClassIndex < 2);
            _11class = ordered.Count(s => s.Special.BaseClassIndex > 1);

            mySheet.CreateRow(orphan);
            CreateCellAndSetValue(mySheet, orphan, 4, " 9 кл. - " + _9class.ToString() + "\n11 кл. -" + _11class.ToString(), cellStyleCenter);
            // The day total row sums places and counts over the pass above.
            orphan++;
            mySheet.CreateRow(orphan);
            CreateCellAndSetValue(mySheet, orphan, 1, "Итого дневное:", cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 3, totalForOrphPlace.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 4, totalAll.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 5, totalJoinedDay.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 6, totalPaidDay.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 7, totalCommerceDay.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 8, totalCopyAttDay.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 9, totalOrphDay.ToString(), cellStyleCenter);
            // Evening specialties are numbered again from 1 and are not grouped by department.
            allCount = 0;
            for (i = 0; i < Data._Specials.Count; i++)
            {
                if (!Data._Specials[i].Evening)
                {
                    continue;
                }
                // Evening places add into their own total, which is kept apart from the day total
                // for the final sums.
                forOrphPlace += Data._Specials[i].CountPlaces;
                orphan++;
                allCount++;
                if (date == null)
                    ordered = Data._Students.Where((s) => s.SpecialIndex == Data._Specials[i].ID);
                else
                    ordered = Data._Students.Where((s) => (s.SpecialIndex == Data._Specials[i].ID && s.Date.ToShortDateString() == date));
                countAll = ordered.Count();
                totalAllEvening += countAll;
                totalJoined = ordered.Count(s => s.Joined);
                totalJoinedEvening += totalJoined;
                totalPaid = ordered.Count(s => s.Paid);
                totalPaidEvening += totalPaid;
                totalCommerce = ordered.Count(s => s.Commerce);
                totalCommerceEvening += totalCommerce;
                totalCopyAtt = ordered.Count(s => s.CopyAttestat);
                totalCopyAttEvening += totalCopyAtt;
                totalOrph = ordered.Count(s => s.Orphan);
                totalOrphEvening += totalOrph;
                mySheet.CreateRow(orphan);
                CreateCellAndSetValue(mySheet, orphan, 0, allCount.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 1, Data._Specials[i].Name, cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 2, Data._BaseClass[Data._Specials[i].BaseClassIndex], cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 3, Data._Specials[i].CountPlaces.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 4, countAll.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 5, totalJoined.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 6, totalPaid.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 7, totalCommerce.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 8, totalCopyAtt.ToString(), cellStyleText);
                CreateCellAndSetValue(mySheet, orphan, 9, totalOrph.ToString() + "/" + Data._Specials[i].CountOrphan.ToString(), cellStyleText);
            }
            orphan++;
            mySheet.CreateRow(orphan);
            CreateCellAndSetValue(mySheet, orphan, 1, "Итого заочное:", cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 3, forOrphPlace.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 4, totalAllEvening.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 5, totalJoinedEvening.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 6, totalPaidEvening.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 7, totalCommerceEvening.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 8, totalCopyAttEvening.ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 9, totalOrphEvening.ToString(), cellStyleCenter);
            // The grand total adds the day and evening sums. The orphan plan after the slash is
            // summed over every specialty, day and evening alike.
            orphan++;
            mySheet.CreateRow(orphan);
            CreateCellAndSetValue(mySheet, orphan, 1, "Итого:", cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 3, (totalForOrphPlace + forOrphPlace).ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 4, (totalAll + totalAllEvening).ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 5, (totalJoinedDay + totalJoinedEvening).ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 6, (totalPaidDay + totalPaidEvening).ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 7, (totalCommerceDay + totalCommerceEvening).ToString(), cellStyleCenter);
            CreateCellAndSetValue(mySheet, orphan, 8, (totalCopyAttDay + totalCopyAttEvening).ToString(), cellStyleCenter);
            int AllOrph = 0;
            foreach (var special in Data._Specials)
                AllOrph += special.CountOrphan;
            CreateCellAndSetValue(mySheet, orphan, 9, (totalOrphDay + totalOrphEvening).ToString() + "/" + AllOrph.ToString(), cellStyleCenter);
            orphan++;
            mySheet.CreateRow(orphan);
            // The dormitory count runs over the whole student list and is filtered only by the
            // date, if one is given.
            if (date == null)
                CreateCellAndSetValue(mySheet, orphan, 1, "Требуется мест в общежитии: " + Data._Students.Count(s => s.NeedRoom).ToString(), cellStyleCenter);
            else
                CreateCellAndSetValue(mySheet, orphan, 1, "Требуется мест в общежитии: " + Data._Students.Count(s => s.NeedRoom && s.Date.ToShortDateString() == date).ToString(), cellStyleCenter);
            orphan++;
            mySheet.CreateRow(orphan);
            if (date == null)
                CreateCellAndSetValue(mySheet, orphan, 1, "Всего сирот: " + Data._Students.Count(s => s.Orphan).ToString(), cellStyleCenter);
            else
                CreateCellAndSetValue(mySheet, orphan, 1, "Всего сирот: " + Data._Students.Count(s => s.Orphan && s.Date.ToShortDateString() == date).ToString(), cellStyleCenter);

            // Fills the positions in columns 0–9 of rows 0 to orphan−1 that have no cell yet with
            // bordered empty cells, so the table shows a full grid. All these rows exist, as noted
            // above; Cells.FirstOrDefault scans the row once for each column.
            for (int irow = 0; irow < orphan; irow++)
            {
                for (int j = 0; j < 10; j++)
                {
                    if (mySheet.GetRow(irow).Cells.FirstOrDefault(s => s.ColumnIndex == j) == null)
                    {
                        mySheet.GetRow(irow).CreateCell(j).CellStyle = cellStyleText;
                    }
                }
            }
            // Columns are autosized first, then column 1 is fixed. Width is counted in 1/256 of a
            // character, so 20 * 320 = 6400 is 25 characters, replacing the autosized width of the
            // names column.
            for (i = 0; i < 10; i++)
                mySheet.AutoSizeColumn(i);
            mySheet.SetColumnWidth(1, 20 * 320); // в 20 раз больше
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Creates a cell on a row that must already exist and sets its text and style. Values are
        /// always written as text, so counts reach the sheet as strings.
        /// </summary>
        private void CreateCellAndSetValue(ISheet ws, int row, int column, string v, ICellStyle style)
        {
            ws.GetRow(row).CreateCell(column).With(cell =>
            {
                cell.SetCellValue(v);
                cell.CellStyle = style;
            });
        }

        /// <summary>
        /// Summary over all application dates.
        /// </summary>
        private void menuExport(object sender, RoutedEventArgs e)
        {
            Export(null);
        }

        /// <summary>
        /// Summary limited to the picked day; a cancelled dialog exports nothing.
        /// </summary>
        private void menuExportDate(object sender, RoutedEventArgs e)
        {
            winPickDate winDate = new winPickDate();
            if (winDate.ShowDialog() == true)
            {
                Export(winDate.Date);
            }
        }

        /// <summary>
        /// Compares i2 against i1, which reverses the order, so OrderBy with this comparer sorts
        /// marks from highest to lowest, for example 4.8, 4.2, 3.9. OrderBy is stable, so equal
        /// marks keep their list order.
        /// </summary>
        public class CompareStudent : IComparer<float>
        {
            public int Compare(float i1, float i2)
            {
                return i2.CompareTo(i1);
            }
        }
        /// <summary>
        /// A single shared instance, used by menuExportMarks and ExportForSiteGroup.
        /// </summary>
        static CompareStudent compare = new CompareStudent();


        /// <summary>
        /// Ranks the applicants of the selected specialty by mark, highest first, on a single
        /// sheet; nothing happens without a selection.
        /// </summary>
        private void menuExportMarks(object sender, RoutedEventArgs e)
        {
            if (comboSelectSpecial.SelectedIndex == -1)
            {
                MessageBox.Show("Выберите специальность");
                return;
            }
            Special spec = (Special)comboSelectSpecial.SelectedItem;
            // Students are matched when their SpecialIndex equals the selected Special.ID.
            Student[] ordered = Data._Students.Where((s) => s.SpecialIndex == spec.ID).ToArray();
            var orderedDesc = ordered.OrderBy(s => s.Mark, compare);
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyle.SetFont(font);
            string shTitle = null;
            // A name longer than 15 characters is cut to 15 and followed by "..."; a 20-character
            // name, for example, keeps its first 15. CreateSafeSheetName then replaces characters
            // Excel does not allow in sheet names and cuts the result to 31 characters.
            if (spec.Name.Length > 15)
                shTitle = Data._BaseClass[spec.BaseClassIndex] + " " + spec.Name.Substring(0, 15) + "...";
            else
                shTitle = Data._BaseClass[spec.BaseClassIndex] + " " + spec.Name;
            ISheet mySheet = hssfworkbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(shTitle));
            // Allocates rows 0 to count+1: the heading row, one row per student and one spare row.
            // The cells get no style.
            createCells(mySheet, 0, orderedDesc.Count() + 1, 0, 4, null);
            mySheet.GetRow(0).GetCell(0).SetCellValue("Фамилия");
            mySheet.GetRow(0).GetCell(1).SetCellValue("Имя");
            mySheet.GetRow(0).GetCell(2).SetCellValue("Отчество");
            mySheet.GetRow(0).GetCell(3).SetCellValue("Средний балл");
            mySheet.GetRow(0).GetCell(4).SetCellValue("Зачислен");
            mySheet.GetRow(0).GetCell(0).CellStyle = cellStyle;
            mySheet.GetRow(0).GetCell(1).CellStyle = cellStyle;
            mySheet.GetRow(0).GetCell(2).CellStyle = cellStyle;
            mySheet.GetRow(0).GetCell(3).CellStyle = cellStyle;
            mySheet.GetRow(0).GetCell(4).CellStyle = cellStyle;
            // Student rows start at row 1, directly below the headings.
            int orphan = 1;
            foreach (Student item in orderedDesc)
            {
                mySheet.GetRow(orphan).GetCell(0).SetCellValue(item.Lname);
                mySheet.GetRow(orphan).GetCell(1).SetCellValue(item.FName);
                mySheet.GetRow(orphan).GetCell(2).SetCellValue(item.SName);
                // Mark is written as a number, not as text, so the sheet can sort and compute with
                // it.
                mySheet.GetRow(orphan).GetCell(3).SetCellValue(item.Mark);
                mySheet.GetRow(orphan).GetCell(4).SetCellValue(item.Joined ? "+" : "");
                orphan++;
            }
            for (int i = 0; i < 5; i++)
                mySheet.AutoSizeColumn(i);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Lists joined students who need a dormitory, grouped by specialty. Sorting by
        /// SpecialIndex keeps each specialty contiguous, which the header logic below depends on: a
        /// header row is written whenever SpecialIndex differs from the previous student's.
        /// </summary>
        private void menuExportNeedRoom(object sender, RoutedEventArgs e)
        {
            Student[] stud = Data._Students.Where(r => r.Special != null).Where((s) => s.NeedRoom && s.Joined).ToArray();
            var orderedStud = stud.OrderBy(s => s.SpecialIndex);
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            ISheet mySheet = hssfworkbook.CreateSheet(DateTime.Now.ToShortDateString());
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyle.SetFont(font);
            cellStyle.WrapText = true;
            // Allocates rows 0 to count+50. The title, the headings and one header per specialty
            // all take rows, so the last row used is count+groups+1, and the layout fits up to 49
            // specialties.
            createCells(mySheet, 0, orderedStud.Count() + 50, 0, 2, null);
            mySheet.GetRow(0).GetCell(0).SetCellValue("Требуется общежитие (Зачисленные студенты):");
            mySheet.GetRow(0).GetCell(0).CellStyle = cellStyle;
            // The title spans columns 0–2.
            mySheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 2));
            mySheet.GetRow(1).GetCell(0).SetCellValue("Фамилия");
            mySheet.GetRow(1).GetCell(1).SetCellValue("Имя");
            mySheet.GetRow(1).GetCell(2).SetCellValue("Отчество");
            mySheet.GetRow(1).GetCell(0).CellStyle = cellStyle;
            mySheet.GetRow(1).GetCell(1).CellStyle = cellStyle;
            mySheet.GetRow(1).GetCell(2).CellStyle = cellStyle;
            int orphan = 2;
            // Starts at -1, so a student with any non-negative SpecialIndex opens the first
            // header.
            int specInd = -1;
            Special spec;
            foreach (Student st in orderedStud)
            {
                if (specInd != st.SpecialIndex)
                {
                    specInd = st.SpecialIndex;
                    spec = st.Special;
                    // The header text is the specialty name plus its base label; it is bold and
                    // merged across columns 0–2.
                    mySheet.GetRow(orphan).GetCell(0).SetCellValue(spec.Name + " " + Data._BaseClass[spec.BaseClassIndex]);
                    mySheet.GetRow(orphan).GetCell(0).CellStyle = cellStyle;
                    mySheet.AddMergedRegion(new CellRangeAddress(orphan, orphan, 0, 2));
                    orphan++;
                }
                mySheet.GetRow(orphan).GetCell(0).SetCellValue(st.Lname);
                mySheet.GetRow(orphan).GetCell(1).SetCellValue(st.FName);
                mySheet.GetRow(orphan).GetCell(2).SetCellValue(st.SName);
                orphan++;
            }
            for (int i = 0; i < 5; i++)
                mySheet.AutoSizeColumn(i);
            SaveOpenExl(hssfworkbook);
        }
        /// <summary>
        /// Exports all joined students, day and evening; students without a Special are left for
        /// ExportJoined to report.
        /// </summary>
        private void menuExportFinal(object sender, RoutedEventArgs e)
        {
            Student[] stud = Data._Students.Where((s) => s.Joined).ToArray();
            var orderedStud = stud.OrderBy(s => s.SpecialIndex);
            ExportJoined(orderedStud, "Зачисленные студенты по состоянию на " + DateTime.Now.ToShortDateString() + ":");
        }
        /// <summary>
        /// Exports only joined evening-form students that have a Special, sorted so each specialty
        /// forms one run.
        /// </summary>
        private void menuExportFinalEvening(object sender, RoutedEventArgs e)
        {
            Student[] stud = Data._Students.Where(r => r.Special != null).Where((s) => s.Joined && s.Special.Evening == true).ToArray();
            var orderedStud = stud.OrderBy(s => s.SpecialIndex);
            ExportJoined(orderedStud, "Зачисленные студенты по состоянию на " + DateTime.Now.ToShortDateString() + " (Заочное):");
        }
        /// <summary>
        /// Only an explicit false from the dialog stops here. A student counts when the short-date
        /// text of the application date equals the picked date.
        /// </summary>
        private void menuExportFinalDate(object sender, RoutedEventArgs e)
        {
            winPickDate winDate = new winPickDate();
            if (winDate.ShowDialog() == false)
                return;
            string date = winDate.Date;
            Student[] stud = Data._Students.Where((s) => s.Joined && s.Date.ToShortDateString() == date).ToArray();
            var orderedStud = stud.OrderBy(s => s.SpecialIndex);
            ExportJoined(orderedStud, "Зачисленные студенты на дату (" + date + "):");
        }

        private void menuExportContingent(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Flat export of every joined student, one row each, with 46 columns (0–45) of personal,
        /// document, parent and medical fields, ordered by SpecialIndex.
        /// </summary>
        private void menuExportPPK(object sender, RoutedEventArgs e)
        {
            Student[] joined = Data._Students.Where((s) => s.Joined).ToArray();
            var students = joined.OrderBy(s => s.SpecialIndex);
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ISheet mySheet = hssfworkbook.CreateSheet(DateTime.Now.ToShortDateString());
            // Allocates rows 0 to count+1 and columns 0–46, enough for the heading row and one row
            // per student.
            createCells(mySheet, 0, students.Count() + 1, 0, 46, null);
            mySheet.GetRow(0).GetCell(0).SetCellValue("Группа");
            mySheet.GetRow(0).GetCell(1).SetCellValue("Заочное");
            mySheet.GetRow(0).GetCell(2).SetCellValue("Фамилия");
            mySheet.GetRow(0).GetCell(3).SetCellValue("Имя");
            mySheet.GetRow(0).GetCell(4).SetCellValue("Отчество");
            mySheet.GetRow(0).GetCell(5).SetCellValue("Пол");
            mySheet.GetRow(0).GetCell(6).SetCellValue("Дата рождения");
            mySheet.GetRow(0).GetCell(7).SetCellValue("Национальность");
            mySheet.GetRow(0).GetCell(8).SetCellValue("Снилс");
            mySheet.GetRow(0).GetCell(9).SetCellValue("Тип документа");
            mySheet.GetRow(0).GetCell(10).SetCellValue("Серия");
            mySheet.GetRow(0).GetCell(11).SetCellValue("Номер");
            mySheet.GetRow(0).GetCell(12).SetCellValue("Дата получения");
            mySheet.GetRow(0).GetCell(13).SetCellValue("Выдавшая организация");
            mySheet.GetRow(0).GetCell(14).SetCellValue("Прописка");
            mySheet.GetRow(0).GetCell(15).SetCellValue("Проживание");
            mySheet.GetRow(0).GetCell(16).SetCellValue("Средний балл");
            mySheet.GetRow(0).GetCell(17).SetCellValue("Коммерция");
            mySheet.GetRow(0).GetCell(18).SetCellValue("Общага");
            mySheet.GetRow(0).GetCell(19).SetCellValue("База 9 классов");
            mySheet.GetRow(0).GetCell(20).SetCellValue("Телефон");
            mySheet.GetRow(0).GetCell(21).SetCellValue("Год окончания школы");
            mySheet.GetRow(0).GetCell(22).SetCellValue("Сирота");
            mySheet.GetRow(0).GetCell(23).SetCellValue("Инвалид");
            mySheet.GetRow(0).GetCell(24).SetCellValue("Военкомат");
            mySheet.GetRow(0).GetCell(25).SetCellValue("Адрес рождения");
            mySheet.GetRow(0).GetCell(26).SetCellValue("Полис");
            mySheet.GetRow(0).GetCell(27).SetCellValue("ФИО родителя 1");
            mySheet.GetRow(0).GetCell(28).SetCellValue("Телефон родителя 1");
            mySheet.GetRow(0).GetCell(29).SetCellValue("Снилс родителя 1");
            mySheet.GetRow(0).GetCell(30).SetCellValue("Адрес родителя 1");
            mySheet.GetRow(0).GetCell(31).SetCellValue("ФИО родителя 2");
            mySheet.GetRow(0).GetCell(32).SetCellValue("Телефон родителя 2");
            mySheet.GetRow(0).GetCell(33).SetCellValue("Снилс родителя 2");
            mySheet.GetRow(0).GetCell(34).SetCellValue("Адрес родителя 2");
            mySheet.GetRow(0).GetCell(35).SetCellValue("Гражданство родителя 1");
            mySheet.GetRow(0).GetCell(36).SetCellValue("Дата рождения родителя 1");
            mySheet.GetRow(0).GetCell(37).SetCellValue("Гражданство родителя 2");
            mySheet.GetRow(0).GetCell(38).SetCellValue("Дата рождения родителя 2");
            mySheet.GetRow(0).GetCell(39).SetCellValue("Аттестат");
            mySheet.GetRow(0).GetCell(40).SetCellValue("Дата аттестата");
            mySheet.GetRow(0).GetCell(41).SetCellValue("Диплом");
            mySheet.GetRow(0).GetCell(42).SetCellValue("Дата диплома");
            mySheet.GetRow(0).GetCell(43).SetCellValue("Медицинская справка");
            mySheet.GetRow(0).GetCell(44).SetCellValue("Флюорография");
            mySheet.GetRow(0).GetCell(45).SetCellValue("Прививочный сертификат");
            int orphan = 1;
            foreach (Student st in students)
            {
                // Group and form are read through Special?., so a student without a specialty
                // still gets a row here.
                mySheet.GetRow(orphan).GetCell(0).SetCellValue(st.Special?.Group);
                mySheet.GetRow(orphan).GetCell(1).SetCellValue(st.Special?.Evening == true ? "Да" : "");
                mySheet.GetRow(orphan).GetCell(2).SetCellValue(st.Lname);
                mySheet.GetRow(orphan).GetCell(3).SetCellValue(st.FName);
                mySheet.GetRow(orphan).GetCell(4).SetCellValue(st.SName);
                // A Female value of 1 gives "Женский"; every other value is written as the male
                // label.
                mySheet.GetRow(orphan).GetCell(5).SetCellValue(st.Female == 1 ? "Женский" : "Мужской");
                mySheet.GetRow(orphan).GetCell(6).SetCellValue(st.BirthDayString);
                // Nationality and document type are looked up by index in the Data lists.
                mySheet.GetRow(orphan).GetCell(7).SetCellValue(Data._Nationality[st.NationIndex]);
                mySheet.GetRow(orphan).GetCell(8).SetCellValue(st.Snils);
                mySheet.GetRow(orphan).GetCell(9).SetCellValue(Data._DocumentTypes[st.DocumentTypeIndex]);
                // When Number is missing and Series is longer than four characters, spaces are
                // removed and the value is split: the first four characters become Series and the
                // rest becomes Number. For example "12 34 567890" becomes "1234" and "567890".
                // This changes the Student object itself, so the split remains after the export.
                if (st.Series != null && st.Series.Length > 4 && st.Number == null)
                {
                    st.Number = st.Series.Replace(" ", "").Substring(4);
                    st.Series = st.Series.Replace(" ", "").Substring(0, 4);
                }
                mySheet.GetRow(orphan).GetCell(10).SetCellValue(st.Series);
                mySheet.GetRow(orphan).GetCell(11).SetCellValue(st.Number);
                mySheet.GetRow(orphan).GetCell(12).SetCellValue(st.DateGet.ToShortDateString());
                mySheet.GetRow(orphan).GetCell(13).SetCellValue(st.Organization);
                mySheet.GetRow(orphan).GetCell(14).SetCellValue(st.Address);
                mySheet.GetRow(orphan).GetCell(15).SetCellValue(st.Address2);
                mySheet.GetRow(orphan).GetCell(16).SetCellValue(st.Mark);
                mySheet.GetRow(orphan).GetCell(17).SetCellValue(st.Commerce ? "Да" : "");
                mySheet.GetRow(orphan).GetCell(18).SetCellValue(st.NeedRoom ? "Да" : "");
                // For a null Special the lifted comparison is false, so the cell is empty.
                mySheet.GetRow(orphan).GetCell(19).SetCellValue(st.Special?.BaseClassIndex < 2 ? "Да" : "");
                mySheet.GetRow(orphan).GetCell(20).SetCellValue(st.Phone);
                // The year is written as text, so 0 appears as "0" here, unlike the certificate
                // and diploma years below.
                mySheet.GetRow(orphan).GetCell(21).SetCellValue(st.YearSchoolEnd.ToString());
                mySheet.GetRow(orphan).GetCell(22).SetCellValue(st.Orphan ? "Да" : "");
                mySheet.GetRow(orphan).GetCell(23).SetCellValue(st.Invalid ? "Да" : "");
                mySheet.GetRow(orphan).GetCell(24).SetCellValue(st.Commissariat);
                mySheet.GetRow(orphan).GetCell(25).SetCellValue(st.AddressBirth);
                mySheet.GetRow(orphan).GetCell(26).SetCellValue(st.Polis);
                mySheet.GetRow(orphan).GetCell(27).SetCellValue(st.ParentFIO);
                mySheet.GetRow(orphan).GetCell(28).SetCellValue(st.PhoneParent);
                mySheet.GetRow(orphan).GetCell(29).SetCellValue(st.SnilsParentFIO);
                mySheet.GetRow(orphan).GetCell(30).SetCellValue(st.addressParent);
                mySheet.GetRow(orphan).GetCell(31).SetCellValue(st.ParentFIO2);
                mySheet.GetRow(orphan).GetCell(32).SetCellValue(st.PhoneParent2);
                mySheet.GetRow(orphan).GetCell(33).SetCellValue(st.SnilsParentFIO2);
                mySheet.GetRow(orphan).GetCell(34).SetCellValue(st.addressParent2);
                mySheet.GetRow(orphan).GetCell(35).SetCellValue(Data._Nationality[st.NationIndexParent]);
                // Parent birth dates are written as short-date text, whatever value they hold.
                mySheet.GetRow(orphan).GetCell(36).SetCellValue(st.BirthDayParent.ToShortDateString());
                mySheet.GetRow(orphan).GetCell(37).SetCellValue(Data._Nationality[st.NationIndexParent2]);
                mySheet.GetRow(orphan).GetCell(38).SetCellValue(st.BirthDayParent2.ToShortDateString());
                mySheet.GetRow(orphan).GetCell(39).SetCellValue(st.AttestatNumber);
                mySheet.GetRow(orphan).GetCell(40).SetCellValue(st.AttestatYear != 0 ? st.AttestatYear.ToString() : "");
                mySheet.GetRow(orphan).GetCell(41).SetCellValue(st.DiplomNumber);
                mySheet.GetRow(orphan).GetCell(42).SetCellValue(st.DiplomYear != 0 ? st.DiplomYear.ToString() : "");
                mySheet.GetRow(orphan).GetCell(43).SetCellValue(st.MedicineLetter ? "Есть" : "Нет");
                mySheet.GetRow(orphan).GetCell(44).SetCellValue(st.MedicineFluorography ? "Есть" : "Нет");
                mySheet.GetRow(orphan).GetCell(45).SetCellValue(st.MedicineVaccine ? "Есть" : "Нет");
                orphan++;
            }
            // Autosizes all 46 columns that carry headings.
            for (int i = 0; i < 46; i++)
                mySheet.AutoSizeColumn(i);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Adds one sheet for each day-form specialty whose BaseClassIndex is 1 or 3; specialties
        /// without applicants add no sheet, because ExportForSiteGroup returns first.
        /// </summary>
        private void menuExportForSite(object sender, RoutedEventArgs e)
        {
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            for (int i = 0; i < Data._Specials.Count; i++)
                if (!Data._Specials[i].Evening && (Data._Specials[i].BaseClassIndex == 1 || Data._Specials[i].BaseClassIndex == 3))
                    ExportForSiteGroup(hssfworkbook, Data._Specials[i]);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Adds one sheet ranking the specialty's applicants by mark, highest first, with their
        /// application dates. The group code is part of the sheet name, so specialties whose names
        /// match after truncation still get different names.
        /// </summary>
        private void ExportForSiteGroup(HSSFWorkbook wb, Special spec)
        {
            Student[] ordered = Data._Students.Where((s) => s.SpecialIndex == spec.ID).ToArray();
            var orderedDesc = ordered.OrderBy(s => s.Mark, compare);
            if (orderedDesc.Count() == 0)
                return;
            ISheet mySheet = null;
            if (spec.Name.Length > 15)
                mySheet = wb.CreateSheet(WorkbookUtil.CreateSafeSheetName(Data._BaseClass[spec.BaseClassIndex] + " " + spec.Name.Substring(0, 15) + "... " + spec.Group));
            else
                mySheet = wb.CreateSheet(WorkbookUtil.CreateSafeSheetName(Data._BaseClass[spec.BaseClassIndex] + " " + spec.Name + " " + spec.Group));
            // Allocates rows 0 to count+5; rows 0 to count are written.
            createCells(mySheet, 0, orderedDesc.Count() + 5, 0, 4, null);
            mySheet.GetRow(0).GetCell(0).SetCellValue("Фамилия");
            mySheet.GetRow(0).GetCell(1).SetCellValue("Имя");
            mySheet.GetRow(0).GetCell(2).SetCellValue("Отчество");
            mySheet.GetRow(0).GetCell(3).SetCellValue("Средний балл");
            mySheet.GetRow(0).GetCell(4).SetCellValue("Дата подачи заявления");
            int orphan = 1;
            foreach (Student item in orderedDesc)
            {
                mySheet.GetRow(orphan).GetCell(0).SetCellValue(item.Lname);
                mySheet.GetRow(orphan).GetCell(1).SetCellValue(item.FName);
                mySheet.GetRow(orphan).GetCell(2).SetCellValue(item.SName);
                mySheet.GetRow(orphan).GetCell(3).SetCellValue(item.Mark);
                mySheet.GetRow(orphan).GetCell(4).SetCellValue(item.Date.ToShortDateString());
                orphan++;
            }
            for (int i = 0; i < 5; i++)
                mySheet.AutoSizeColumn(i);
        }

        /// <summary>
        /// Builds inventory blocks for all joined day-form students, with one sheet per group.
        /// Sorting by Special.Group makes each group one run, and a new sheet starts at each
        /// change, which also keeps sheet names unique. On each sheet the blocks start at rows 0,
        /// 35, 70 and so on; each block is 22 rows long, leaving 13 empty rows between blocks.
        /// </summary>
        private void menuExportPrivateInfo(object sender, RoutedEventArgs e)
        {
            Student[] stud = Data._Students.Where(r => r.Special != null).Where((s) => s.Joined && s.Special.Evening == false).ToArray();
            Student[] orderedStud = stud.OrderBy(s => s.Special.Group).ToArray();
            // With no students it returns before orderedStud[0] is read.
            if (orderedStud.Length == 0)
                return;
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            string currentGroup = orderedStud[0].Special.Group;
            ISheet mySheet = hssfworkbook.CreateSheet(currentGroup);
            ICellStyle cellStyleBold = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyleBold.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleBold.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleBold.BorderBottom = BorderStyle.Medium;
            cellStyleBold.BorderRight = BorderStyle.Medium;
            cellStyleBold.BorderBottom = BorderStyle.Medium;
            cellStyleBold.BorderLeft = BorderStyle.Medium;
            cellStyleBold.SetFont(font);
            ICellStyle cellStyleTextCenter = hssfworkbook.CreateCellStyle();
            cellStyleTextCenter.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyleTextCenter.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyleTextCenter.WrapText = true;
            cellStyleTextCenter.BorderBottom = BorderStyle.Medium;
            cellStyleTextCenter.BorderRight = BorderStyle.Medium;
            cellStyleTextCenter.BorderBottom = BorderStyle.Medium;
            cellStyleTextCenter.BorderLeft = BorderStyle.Medium;
            ICellStyle cellStyleWithBorder = hssfworkbook.CreateCellStyle();
            cellStyleWithBorder.BorderBottom = BorderStyle.Medium;
            cellStyleWithBorder.BorderRight = BorderStyle.Medium;
            cellStyleWithBorder.BorderBottom = BorderStyle.Medium;
            cellStyleWithBorder.BorderLeft = BorderStyle.Medium;
            // The row where the next block starts on the current sheet.
            int orphan = 0;
            foreach (Student st in orderedStud)
            {
                if (st.Special.Group == currentGroup)
                {
                    // Autosize runs for every block; AutoSizeColumn measures the whole sheet
                    // written so far, so the last block on a sheet sets the final widths.
                    privateInfoStudentPrintToExcel(hssfworkbook, mySheet, orphan, st, cellStyleBold, cellStyleTextCenter, cellStyleWithBorder, true);
                    orphan += 35;
                }
                else
                {
                    orphan = 0;
                    currentGroup = st.Special.Group;
                    mySheet = hssfworkbook.CreateSheet(currentGroup);
                    privateInfoStudentPrintToExcel(hssfworkbook, mySheet, orphan, st, cellStyleBold, cellStyleTextCenter, cellStyleWithBorder, true);
                    orphan += 35;
                }
            }
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Saves on demand and confirms with a message.
        /// </summary>
        private void menuSave(object sender, RoutedEventArgs e)
        {
            Data.Save();
            MessageBox.Show("Сохранено");
        }

        /// <summary>
        /// Clearing the picker makes DateFilter return null.
        /// </summary>
        private void noneFilter(object sender, RoutedEventArgs e)
        {
            datePickerFilter.SelectedDate = null;
        }

        /// <summary>
        /// The online requests window is modal, so this handler returns only after it closes.
        /// </summary>
        private void openOnline(object sender, RoutedEventArgs e)
        {
            new winOnlineRequests().ShowDialog();
        }

        /// <summary>
        /// The existing sort keys are cleared first, so any click, even one that is not on a column
        /// header, leaves the list unsorted unless a known header sets a new key. Only one key is
        /// active at a time, and repeated clicks do not reverse the direction. Marks sort highest
        /// first and the other columns ascending; Date, Mark and the other strings are property
        /// names resolved on the list items.
        /// </summary>
        private void sort(object sender,RoutedEventArgs e)
        {
            listViewStudents.Items.SortDescriptions.Clear();
            if (e.OriginalSource is GridViewColumnHeader)
            {
                SortDescription sd;
                // Headers are matched by their displayed text, so these labels must stay equal to
                // the header texts. A header without content gives null, which goes to default and
                // leaves the list unsorted.
                switch (((GridViewColumnHeader)e.OriginalSource).Content?.ToString())
                {
                    case "Дата заявления" :
                        sd = new SortDescription("Date", ListSortDirection.Ascending);
                        break;
                    case "Фамилия":
                        sd = new SortDescription("Lname", ListSortDirection.Ascending);
                        break;
                    case "Имя":
                        sd = new SortDescription("FName", ListSortDirection.Ascending);
                        break;
                    case "Отчество":
                        sd = new SortDescription("SName", ListSortDirection.Ascending);
                        break;
                    case "Дата рождения":
                        sd = new SortDescription("BirthDay", ListSortDirection.Ascending);
                        break;
                    case "Средний балл" :
                        sd = new SortDescription("Mark", ListSortDirection.Descending);
                        break;
                    default:
                        return;
                }
                listViewStudents.Items.SortDescriptions.Add(sd);
            }
        }

        /// <summary>
        /// Writes the joined-students list. Row 0 holds the title merged across columns 0–12, row 1
        /// holds the headings, then each specialty gets a header row followed by its students. The
        /// input must keep equal SpecialIndex values adjacent, because a header is written at each
        /// change.
        /// </summary>
        private void ExportJoined(IEnumerable<Student> sortedstudents, string sTitle)
        {
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();
            font.IsBold = true;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            ISheet mySheet = hssfworkbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(sTitle));
            // Allocates rows 0 to count+50. With rows 0 and 1 used and one header per specialty,
            // the last row used is count+groups+1, so up to 49 specialties fit.
            createCells(mySheet, 0, sortedstudents.Count() + 50, 0, 12, null);
            mySheet.GetRow(0).GetCell(0).SetCellValue(sTitle);
            mySheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 12));
            mySheet.GetRow(1).GetCell(0).SetCellValue("Фамилия");
            mySheet.GetRow(1).GetCell(1).SetCellValue("Имя");
            mySheet.GetRow(1).GetCell(2).SetCellValue("Отчество");
            mySheet.GetRow(1).GetCell(3).SetCellValue("Номер договора");
            mySheet.GetRow(1).GetCell(4).SetCellValue("Дата договора");
            mySheet.GetRow(1).GetCell(5).SetCellValue("Серия документа");
            mySheet.GetRow(1).GetCell(6).SetCellValue("Номер документа");
            mySheet.GetRow(1).GetCell(7).SetCellValue("Дата выдачи");
            mySheet.GetRow(1).GetCell(8).SetCellValue("Кем выдан");
            mySheet.GetRow(1).GetCell(9).SetCellValue("Мать");
            mySheet.GetRow(1).GetCell(10).SetCellValue("Отец");
            mySheet.GetRow(1).GetCell(11).SetCellValue("Тип контрагента");
            mySheet.GetRow(1).GetCell(12).SetCellValue("Проживание");
            int orphan = 2;
            int specInd = -1;
            Special spec;
            foreach (Student st in sortedstudents)
            {
                if (specInd != st.SpecialIndex)
                {
                    specInd = st.SpecialIndex;
                    spec = st.Special;
                    // A student whose Special is null triggers a message naming it through
                    // ToString and is not written; specInd has already taken that student's
                    // SpecialIndex.
                    if (spec == null)
                    {
                        MessageBox.Show($"У студента {st} не удается определить специальность");
                        continue;
                    }
                    mySheet.GetRow(orphan).GetCell(0).SetCellValue(spec.Name + " " + Data._BaseClass[spec.BaseClassIndex]);
                    // The specialty header is merged across columns 0–10.
                    mySheet.AddMergedRegion(new CellRangeAddress(orphan, orphan, 0, 10));
                    orphan++;
                }
                mySheet.GetRow(orphan).GetCell(0).SetCellValue(st.Lname);
                mySheet.GetRow(orphan).GetCell(1).SetCellValue(st.FName);
                mySheet.GetRow(orphan).GetCell(2).SetCellValue(st.SName);
                mySheet.GetRow(orphan).GetCell(3).SetCellValue(st.NumberDogovor);
                mySheet.GetRow(orphan).GetCell(4).SetCellValue(st.Date.ToShortDateString());
                mySheet.GetRow(orphan).GetCell(5).SetCellValue(st.Series ?? "");
                mySheet.GetRow(orphan).GetCell(6).SetCellValue(st.Number ?? "");
                mySheet.GetRow(orphan).GetCell(7).SetCellValue(st.DateGet.ToShortDateString());
                mySheet.GetRow(orphan).GetCell(8).SetCellValue(st.Organization);
                mySheet.GetRow(orphan).GetCell(9).SetCellValue(st.ParentFIO);
                mySheet.GetRow(orphan).GetCell(10).SetCellValue(st.ParentFIO2);
                // The same contractor-type text is written for every student.
                mySheet.GetRow(orphan).GetCell(11).SetCellValue("7 - Физическое лицо");
                mySheet.GetRow(orphan).GetCell(12).SetCellValue(st.NeedRoom ? "Общежитие" : "");
                orphan++;
            }
            for (int i = 0; i < 11; i++)
                mySheet.AutoSizeColumn(i);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Builds a sheet in a bank's import layout, with 28 columns (0–27) and headings in row 1.
        /// Row 0 is merged across all columns but gets no value. Departments 0, 1, 2 and 4 each get
        /// a bold name row followed by their students; students with any other Otdel get no rows.
        /// Every student needs a non-null Special, because the department filter dereferences it.
        /// </summary>
        void ExportForBank(IEnumerable<Student> sortedstudents)
        {
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ICellStyle cellStyle = hssfworkbook.CreateCellStyle();
            IFont font = hssfworkbook.CreateFont();

            font.IsBold = true;
            cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            cellStyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            cellStyle.SetFont(font);
            ISheet mySheet = hssfworkbook.CreateSheet("Примсоцбанк");
            // Allocates rows 0 to count+50, which leaves room for the two top rows and the four
            // department rows.
            createCells(mySheet, 0, sortedstudents.Count() + 50, 0, 27, null);
            mySheet.AddMergedRegion(new CellRangeAddress(0, 0, 0, 27));
            mySheet.GetRow(1).GetCell(0).SetCellValue("Фамилия");
            mySheet.GetRow(1).GetCell(1).SetCellValue("Имя");
            mySheet.GetRow(1).GetCell(2).SetCellValue("Отчество");
            mySheet.GetRow(1).GetCell(3).SetCellValue("Дата рождения");
            mySheet.GetRow(1).GetCell(4).SetCellValue("Место рождения");
            mySheet.GetRow(1).GetCell(5).SetCellValue("Тип документа");
            mySheet.GetRow(1).GetCell(6).SetCellValue("Серия и номер документа");
            mySheet.GetRow(1).GetCell(7).SetCellValue("Дата выдачи документа");
            mySheet.GetRow(1).GetCell(8).SetCellValue("Кем выдан документ");
            mySheet.GetRow(1).GetCell(9).SetCellValue("Код ведомства");
            mySheet.GetRow(1).GetCell(10).SetCellValue("Адрес регистрации. Страна");
            mySheet.GetRow(1).GetCell(11).SetCellValue("Адрес регистрации. Индекс");
            mySheet.GetRow(1).GetCell(12).SetCellValue("Адрес регистрации. Регион");
            mySheet.GetRow(1).GetCell(13).SetCellValue("Адрес регистрации. Район");
            mySheet.GetRow(1).GetCell(14).SetCellValue("Адрес регистрации. Город");
            mySheet.GetRow(1).GetCell(15).SetCellValue("Адрес регистрации. Населенный пункт");
            mySheet.GetRow(1).GetCell(16).SetCellValue("Адрес регистрации. Улица");
            mySheet.GetRow(1).GetCell(17).SetCellValue("Адрес регистрации. Дом");
            mySheet.GetRow(1).GetCell(18).SetCellValue("Адрес регистрации. Корпус");
            mySheet.GetRow(1).GetCell(19).SetCellValue("Адрес регистрации. Квартира");
            mySheet.GetRow(1).GetCell(20).SetCellValue("Мобильный телефон");
            mySheet.GetRow(1).GetCell(21).SetCellValue("Пол");
            mySheet.GetRow(1).GetCell(22).SetCellValue("Резидент");
            mySheet.GetRow(1).GetCell(23).SetCellValue("Гражданство");
            mySheet.GetRow(1).GetCell(24).SetCellValue("ИНН");
            mySheet.GetRow(1).GetCell(25).SetCellValue("Фамилия на карте");
            mySheet.GetRow(1).GetCell(26).SetCellValue("Имя на карте");
            mySheet.GetRow(1).GetCell(27).SetCellValue("Кодовое слово");

            int row = 2;
            for (int otdel = 0; otdel <= 4; otdel++)
            {
                if (otdel == 3) continue;
                // A lazy filter over the already sorted input, so students keep their specialty
                // order within each department.
                var ordered = sortedstudents.Where((s) => s.Special.Otdel == otdel);
                var otdelCell = mySheet.GetRow(row).GetCell(0);
                otdelCell.SetCellValue(Data.GetOtdelName(otdel));
                otdelCell.CellStyle = cellStyle;
                row++;

                // BankWriteStudents returns the next free row, so the next department header
                // follows directly after the last student.
                row = BankWriteStudents(ordered, mySheet, row);
            }
            for (int i = 0; i < 27; i++)
                mySheet.AutoSizeColumn(i);
            SaveOpenExl(hssfworkbook);
        }

        /// <summary>
        /// Writes one row per student starting at row and returns the row after the last one
        /// written; an empty sequence returns row unchanged.
        /// </summary>
        private static int BankWriteStudents(IEnumerable<Student> sortedstudents, ISheet sheet, int row)
        {
            foreach (var student in sortedstudents)
            {
                sheet.GetRow(row).GetCell(0).SetCellValue(student.Lname);
                sheet.GetRow(row).GetCell(1).SetCellValue(student.FName);
                sheet.GetRow(row).GetCell(2).SetCellValue(student.SName);
                // In a custom format string "/" is the culture's date separator, so the output
                // follows the current culture rather than always using slashes.
                sheet.GetRow(row).GetCell(3).SetCellValue(student.BirthDay.ToString("dd/MM/yyyy"));
                sheet.GetRow(row).GetCell(4).SetCellValue(student.AddressBirth);
                // The numeric constant 21 is written for every student, as a number rather than as
                // text.
                sheet.GetRow(row).GetCell(5).SetCellValue(21);
                // Spaces are removed from the series and the number, and the two parts are joined
                // with one space; a null part contributes an empty string through ?.. For example
                // "12 34" and "567 890" become "1234 567890".
                sheet.GetRow(row).GetCell(6).SetCellValue(student.Series?.Replace(" ", "") + " " + student.Number?.Replace(" ", ""));
                sheet.GetRow(row).GetCell(7).SetCellValue(student.DateGet.ToString("dd/MM/yyyy"));
                sheet.GetRow(row).GetCell(8).SetCellValue(student.Organization);
                sheet.GetRow(row).GetCell(9).SetCellValue("");
                sheet.GetRow(row).GetCell(10).SetCellValue(student.Address);
                sheet.GetRow(row).GetCell(11).SetCellValue("");
                sheet.GetRow(row).GetCell(12).SetCellValue("");
                sheet.GetRow(row).GetCell(13).SetCellValue("");
                sheet.GetRow(row).GetCell(14).SetCellValue("");
                sheet.GetRow(row).GetCell(15).SetCellValue("");
                sheet.GetRow(row).GetCell(16).SetCellValue("");
                sheet.GetRow(row).GetCell(17).SetCellValue("");
                sheet.GetRow(row).GetCell(18).SetCellValue("");
                sheet.GetRow(row).GetCell(19).SetCellValue("");
                // Spaces are removed from the phone number; a null phone stays null.
                sheet.GetRow(row).GetCell(20).SetCellValue(student.PhoneBank?.Replace(" ", ""));
                // Female is written as a number, unlike the text label in menuExportPPK.
                sheet.GetRow(row).GetCell(21).SetCellValue(student.Female);
                sheet.GetRow(row).GetCell(22).SetCellValue("");
                // An index at or past the end of the nationality list gives an empty cell instead
                // of throwing.
                if (Data._Nationality.Count > student.NationIndex)
                    sheet.GetRow(row).GetCell(23).SetCellValue(Data._Nationality[student.NationIndex]);
                else
                    sheet.GetRow(row).GetCell(23).SetCellValue("");
                sheet.GetRow(row).GetCell(24).SetCellValue("");
                sheet.GetRow(row).GetCell(25).SetCellValue("");
                sheet.GetRow(row).GetCell(26).SetCellValue("");
                sheet.GetRow(row).GetCell(27).SetCellValue("");
                row++;
            }

            return row;
        }

        /// <summary>
        /// Selects joined, day-form, non-commercial students that have a Special, sorted by
        /// SpecialIndex, for the bank export.
        /// </summary>
        private void menuExportFinalBank(object sender, RoutedEventArgs e)
        {
            Student[] stud = Data._Students.Where(r => r.Special != null).Where((s) => s.Joined && s.Special.Evening == false && s.Commerce == false).ToArray();
            var orderedStud = stud.OrderBy(s => s.SpecialIndex);
            ExportForBank(orderedStud);
        }
    }
}
