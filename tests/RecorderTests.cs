/*
 * Drives the recorder's windows and helper classes in process, without a controller, and checks
 * the files they write under the program folder. The base RecorderTest supplies AppDir,
 * WriteConfig and MainWindow. Tests write readings through makeXml. FormDriver looks up controls
 * by name and calls handlers by method name. Modal answers the dialogs a call opens. One test
 * instead launches the built program under mono to check how it starts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using OfficeOpenXml;
using readZENVEREX;
using readZENVEREX.Dialog;
using readZENVEREX.GroupConfig;
using Xunit;

/// <summary>The recorder's jobs that need no controller.</summary>
public class RecorderTests : RecorderTest
{
    [Fact]
    public void StartOpensTheMainWindowInTheProgramFolder()
    {
        // The program gets its own folder with an xmlswf subfolder, apart from the folder it is
        // started in.
        string app = Path.Combine(Path.GetTempPath(), "recorder-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(app, "xmlswf"));
        foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("readZENVEREX.exe")))
            File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
        File.WriteAllText(Path.Combine(app, "config.xml"), "<ZENVEREX_RECORDER><Log name=\"Flow\" httpd=\"hostA\" inst=\"3\"/></ZENVEREX_RECORDER>");
        // The working directory is the temp folder, so the start line reaching record.txt beside
        // the exe shows that the program found its own folder.
        var p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(app, "readZENVEREX.exe") + "\"") { WorkingDirectory = Path.GetTempPath(), UseShellExecute = false });
        try
        {
            // Polls up to 300 times at 100 ms, about 30 seconds, for the start line.
            for (int i = 0; i < 300 && !Read(Path.Combine(app, "record.txt")).Contains("App start"); i++) Thread.Sleep(100);
            Assert.Contains("App start", Read(Path.Combine(app, "record.txt")));
            // On Linux, /proc/<pid>/cwd links to a process's current directory, and readlink
            // prints its target.
            var cwd = Process.Start(new ProcessStartInfo("readlink", "/proc/" + p.Id + "/cwd") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal(app, cwd.StandardOutput.ReadToEnd().Trim());
        }
        finally
        {
            // The window stays open, so the process is killed and awaited before its folder can be
            // deleted.
            p.Kill();
            p.WaitForExit();
            Directory.Delete(app, true);
        }
    }

    [Fact]
    public void HistoryShowsTheFirstRecordedDayAndThenTheChosenDay()
    {
        WriteConfig("day", "hostA,3,Flow");
        // The readings span midnight, so the 23:50 reading lands on the first day and the 00:10
        // and 00:20 readings land on the second.
        new makeXml("2026/12/01 23:50       1.5\r\n2026/12/02 00:10       2.5\r\n2026/12/02 00:20       3.5\r\n",
            new Log() { name = "Flow", http = "hostA", inst = "3" }, AppDir, false, true);
        using (FormDriver w = MainWindow())
        {
            w.Get<ToolStripComboBox>("tcbtype").SelectedIndex = 0;
            w.Get<ComboBox>("cmbLogs").SelectedIndex = 0;
            ComboBox dates = w.Get<ComboBox>("cmbDate");
            Assert.Equal(new[] { "2026_12_01", "2026_12_02" }, dates.Items.Cast<string>());
            // The time and value show five spaces apart, and the chart file gets one number
            // element per reading of the loaded day.
            Assert.Contains("2026/12/01 23:50     1.5", w.Get<TextBox>("txtData").Text);
            Assert.Contains("<number tooltip='1.5'>1.5</number>", Read(Path.Combine(AppDir, "xmlswf", "sample.xml")));

            // Choosing the second day reloads both the text box and the chart file.
            dates.SelectedIndex = 1;

            string text = w.Get<TextBox>("txtData").Text;
            Assert.Contains("2026/12/02 00:10     2.5", text);
            Assert.Contains("2026/12/02 00:20     3.5", text);
            Assert.DoesNotContain("2026/12/01", text);
            string chart = Read(Path.Combine(AppDir, "xmlswf", "sample.xml"));
            // Splitting on the element start gives one piece more than there are matches, so the
            // count of two holds only the second day's readings.
            Assert.Equal(2, chart.Split(new[] { "<number " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("<number tooltip='3.5'>3.5</number>", chart);
        }
    }

    [Fact]
    public void SavedGroupIsWrittenAsCsvAndXlsx()
    {
        // The group takes list items 0 and 2, Temp and Power, so Hum is left out.
        WriteConfig("day", "hostA,1,Temp", "hostA,2,Hum", "hostB,1,Power");
        using (var dlg = new FormDriver(new frmGroupConfig()))
        {
            dlg.Get<TextBox>("txtGroupName").Text = "Plant";
            dlg.Click("btnAddGroup_Click");
            dlg.Get<CheckedListBox>("clbLogs").SetItemChecked(0, true);
            dlg.Get<CheckedListBox>("clbLogs").SetItemChecked(2, true);
            dlg.Click("btnSave_Click");
        }
        using (FormDriver w = MainWindow())
        {
            // InitGroup is called before any reading is written, and the readings below are then
            // saved for the group.
            w.Call("InitGroup");
            new makeXml("2026/12/01 10:00       1\r\n2026/12/01 10:10       2\r\n", new Log() { name = "Temp", http = "hostA", inst = "1" }, AppDir, false, true);
            new makeXml("2026/12/01 10:10       7\r\n", new Log() { name = "Power", http = "hostB", inst = "1" }, AppDir, false, true);
            new makeXml("2026/12/01 10:20       5\r\n", new Log() { name = "Hum", http = "hostA", inst = "2" }, AppDir, false, true);
            w.Call("SaveGroupData");
        }

        // The header rows hold host, inst and name per column, and data rows run one per time,
        // oldest first. The 10:00 row has only Temp, so Power's cell is empty. Hum's 10:20 reading
        // has no column and yields no row.
        Assert.Equal(new[] { "Http,hostA,hostB", "Inst,1,1", "Time,Temp,Power", "2026/12/01 10:00,1,", "2026/12/01 10:10,2,7" },
            File.ReadAllLines(Path.Combine(AppDir, "Groups", "2026_12_01", "Plant.csv")));
        using (var xlsx = new ExcelPackage(new FileInfo(Path.Combine(AppDir, "Groups", "2026_12_01", "Plant.xlsx"))))
        {
            ExcelWorksheet ws = xlsx.Workbook.Worksheets["Plant"];
            // Cells are 1-based, so they match the CSV: row 3 is the name row, row 5 is the 10:10
            // row and column 3 is Power.
            Assert.Equal("Time", ws.Cells[3, 1].Text);
            Assert.Equal("2026/12/01 10:10", ws.Cells[5, 1].Text);
            Assert.Equal("7", ws.Cells[5, 3].Text);
        }
    }

    [Fact]
    public void ViewLogShowsRecordAndClearLogLeavesThePurgedLine()
    {
        WriteConfig("day", "hostA,3,Flow");
        using (FormDriver w = MainWindow())
        {
            string shown = null;
            // The handler returns false for any other form, and reads and closes only the log
            // window.
            Modal.Run(() => w.Click("tsbViewLog_Click"), f =>
            {
                if (!(f is logForm)) return false;
                shown = new FormDriver(f).Get<TextBox>("txtLog").Text;
                f.Close();
                return true;
            });
            Assert.Contains("App start", shown);

            // After the Yes answer, record.txt keeps only the line noting the purge.
            Modal.Run(() => w.Click("tsbClearLog_Click"), Modal.Answer(DialogResult.Yes));

            string[] lines = File.ReadAllLines(Path.Combine(AppDir, "record.txt"));
            Assert.Single(lines);
            Assert.Contains("Log purged", lines[0]);
        }
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("zh-CN")]
    [InlineData("zh-TW")]
    public void EachLanguageHasEveryKey(string lang)
    {
        // Each culture is its own resource set, looked up in the assembly that holds Lang.
        var rm = new ResourceManager("readZENVEREX.Resources." + lang, typeof(Lang).Assembly);
        // Each listed key must resolve to a non-empty string in this language.
        foreach (string key in new[] { "NoData_ShoutDown", "Trendlog_Loading", "ReadTrendlog_After", "SureCloseProgram", "Close", "SureClear",
            "ClearTrendlog", "Reload", "HistoryData", "RealTimeData", "User", "Password", "GetList", "TrendlogName", "Add", "FileInterval",
            "Daily", "Monthly", "SaveConfig", "DeleteTrendlog", "SureSaveConfig", "Save", "MustRestart" })
            Assert.False(string.IsNullOrEmpty(rm.GetString(key)), lang + " lacks " + key);
        // tmrSec_Tick puts the seconds left in place of every N.
        Assert.Single(rm.GetString("ReadTrendlog_After"), c => c == 'N');
    }
}
