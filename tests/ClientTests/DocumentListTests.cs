using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Forms;
using Xunit;
using static VALSANO.Web.SmartBudget.Tests.ClientProcess;

// Классы тестов запускают сервер на одних и тех же портах, поэтому по очереди
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Список документов (FormDocList), открытый из навигатора главной формы, с сервером и его демонстрационными
    /// данными; сценарии - в отдельном процессе (ClientProcess)
    /// </summary>
    [Collection(ServedServiceCollection.NAME)]
    public class DocumentListTests
    {
        private readonly ServedServiceFixture m_server;

        public DocumentListTests(ServedServiceFixture server)
        {
            m_server = server;
        }

        [Fact]
        public void ListFromNavigatorShowsSeededDocuments()
        {
            ClientProcess.Run(m_server, GetType(), nameof(SeededDocuments));
        }

        [Fact]
        public void ToolbarPluginGetsCheckedLinks()
        {
            ClientProcess.Run(m_server, GetType(), nameof(CheckedLinksToPlugin));
        }

        [Fact]
        public void UnknownCodeGivesServerError()
        {
            ClientProcess.Run(m_server, GetType(), nameof(UnknownCode));
        }

        private static void SeededDocuments(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            Assert.Equal("Платёжные поручения", form.Text);
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            // сеанс тестов общий: другие тесты могут добавить документы, поэтому проверяются первые три, засеянные
            Assert.Equal(new[] { "1", "2", "3" }, grid.Rows.Take(3).Select(r => r.Cells["number"].Text));
            Assert.Equal(new[] { "ООО \"Ромашка\"", "ПАО \"Связь\"", "ИП Иванов" }, grid.Rows.Take(3).Select(r => r.Cells["corr"].Text));
            Assert.Equal(new[] { "", "Номер", "Дата", "Сумма", "Получатель", "Назначение платежа" }, VisibleCaptions(grid));
            int count = grid.Rows.Count;
            Assert.Equal("Всего документов: " + count, Status(form));
            string[] tools = { "Обновить", "Отметить", "Снять отметки", "Список в Excel", "Отмеченные в Excel", "Удалить локальные" };
            Assert.Equal(tools, Tools(form).Select(i => i.Text).Where(tools.Contains));

            // Обновить: список заново с сервера
            Tool(form, "Обновить").PerformClick();
            WaitFor(() => Status(form) == "Всего документов: " + count);
            Assert.Equal(count, grid.Rows.Count);
        }

        /// <summary>
        /// Отметить все, снять отметку со второго, инвертировать; "Отмеченные в Excel" (PrintLines) выводит строки
        /// отмеченных документов в temp.xls временной папки
        /// </summary>
        private static void CheckedLinksToPlugin(FormMain main)
        {
            FormDocList form = OpenFromNavigator(main, "Платёжные поручения");
            UltraGrid grid = Descendants(form).OfType<UltraGrid>().Single();
            ((ToolStripDropDownItem)Tool(form, "Отметить")).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Отметить все").PerformClick();
            Assert.All(grid.Rows, r => Assert.Equal("True", r.Cells["checked"].Text));
            // отметка, снятая в гриде, доходит до списка: инверсия списка отмечает только вторую строку
            grid.Rows[1].Cells["checked"].Value = false;
            Tool(form, "Инвертировать отметки", "Отметить").PerformClick();
            Assert.Equal(new[] { 1 }, grid.Rows.Where(r => r.Cells["checked"].Text == "True").Select(r => r.Index));

            Tool(form, "Отмеченные в Excel").PerformClick();
            string file = Path.Combine(Path.GetTempPath(), "temp.xls");
            Assert.True(File.Exists(file), file);
            string text = File.ReadAllText(file);
            Assert.Contains("Оплата услуг связи", text);
            Assert.DoesNotContain("Оплата по договору 12", text);
            Assert.DoesNotContain("Аренда помещения за декабрь", text);
        }

        /// <summary>
        /// Список объекта, которого сервер не знает: сообщение об ошибке загрузки его схемы; список по ней не строится
        /// </summary>
        private static void UnknownCode(FormMain main)
        {
            var dialogs = new List<string>();
            System.Windows.Forms.Timer timer = WatchDialogs(main, dialogs, f => f is FormDocList);
            var form = new FormDocList("NO_SUCH_CODE", "") { MdiParent = main };
            form.Show();
            WaitFor(() => dialogs.Count > 0);
            timer.Stop();
            Assert.StartsWith("Ошибка: Ошибка загрузки схемы документа. Не удалось получить схему объекта NO_SUCH_CODE.", dialogs.Single());
            Assert.Null(List(form));
            Assert.Equal("Нет документов", Status(form));
        }

        private static string[] VisibleCaptions(UltraGrid grid)
        {
            var captions = new List<string>();
            for (UltraGridColumn column = grid.DisplayLayout.Bands[0].Columns[0].GetRelatedVisibleColumn(VisibleRelation.First);
                column != null; column = column.GetRelatedVisibleColumn(VisibleRelation.Next))
            {
                captions.Add(column.Header.Caption);
            }
            return captions.ToArray();
        }
    }
}
