/*
 * Runs the recorder's main jobs end to end against a test controller that serves the CSV logs each
 * test writes: editing the log list, the live view, the hourly recording run with its group files,
 * and export. Each test starts the controller and writes config.xml, then drives forms through
 * FormDriver by designer field and handler name. Modal dialogs are answered by Modal steps, taken
 * strictly in the order given. Assertions check the text shown, the files left in the program
 * folder, and behaviour once the controller stops. Ctl.Log writes reading i at first + 10·i
 * minutes with value 20 + 0.5·i.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using readZENVEREX;
using Xunit;

/// <summary>The recorder's jobs against the controller stand-in, as a user runs them.</summary>
public class ControllerJobsTests : ControllerTest
{
    [Fact]
    public void ConfigureListsAddsDeletesAndSavesAndTheMainWindowReloads()
    {
        ctl.Log(1, "Temp", new DateTime(2026, 12, 1), 3);
        ctl.Log(2, "Hum", new DateTime(2026, 12, 1), 3);
        ctl.Log(5, "Power", new DateTime(2026, 12, 1), 3);
        ctl.Start();
        // config.xml starts with a log on another host, hostA; the saved config must no longer
        // mention it.
        WriteConfig("day", "hostA,3,Flow");
        var texts = new List<string>();
        string[] listed = null;
        using (FormDriver w = MainWindow())
        {
            // The rdConfig form is driven through Later so the timer keeps running. The following
            // Answer steps can then handle the message boxes its clicks open, one per step, in
            // order.
            Modal.Run(() => w.Click("tsbConfig_Click"),
                f => f is rdConfig && Modal.Later(f, () =>
                {
                    var d = new FormDriver(f);
                    d.Get<TextBox>("txtHttp").Text = ctl.Host;
                    d.Click("btnGet_Click");
                    ListBox found = d.Get<ListBox>("lstTdLable");
                    listed = found.Items.Cast<string>().ToArray();
                    found.SetSelected(0, true);
                    found.SetSelected(2, true);
                    d.Click("btnAdd_Click");
                    d.Click("btnAdd_Click");
                    d.Get<ListBox>("lstTdList").SetSelected(0, true);
                    d.Click("btnDelete_Click");
                    d.Get<RadioButton>("rdbMonth").Checked = true;
                    d.Click("btnSave_Click");
                }),
                Modal.Answer(DialogResult.OK, texts),
                Modal.Answer(DialogResult.OK, texts),
                Modal.Answer(DialogResult.Yes),
                Modal.Answer(DialogResult.Yes));

            // Because the list came back as Temp, Hum, Power, the selections at 0 and 2 picked
            // Temp and Power.
            Assert.Equal(new[] { "Temp", "Hum", "Power" }, listed);
            // The two Add clicks each raise one message box, kept in texts in order. The first
            // names Power(5) and the second names Temp(1).
            Assert.Contains("1 記錄已新增: Power(5)", texts[0]);
            Assert.Contains("0 記錄已存在: Temp(1)", texts[1]);
            // The main window reloads from the saved config, which now holds Temp and Power with
            // the month interval, so dayMode is off.
            Assert.Equal(new object[] { "Temp", "Power" }, w.Get<ComboBox>("cmbLogs").Items.Cast<object>());
            Assert.False(w.Get<bool>("dayMode"));
        }
        string config = Read(Path.Combine(AppDir, "config.xml"));
        Assert.Contains("<Record Interval=\"month\" />", config);
        Assert.Contains("<Log name=\"Power\" httpd=\"" + ctl.Host + "\" inst=\"5\" />", config);
        Assert.DoesNotContain("Flow", config);
    }

    [Fact]
    public void LiveViewShowsTheNewestPageReloadsFromStartAndSaysErrorWhenDown()
    {
        ctl.Log(1, "Temp", new DateTime(2026, 12, 1), 60);
        ctl.Start();
        WriteConfig("day", ctl.Host + ",1,Temp");
        using (FormDriver w = MainWindow())
        {
            w.Get<ComboBox>("cmbLogs").SelectedIndex = 0;

            string[] lines = w.Get<TextBox>("txtData").Text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Sixty readings exist and only the newest 50 are shown, i = 10 to 59. Reading 10 is
            // 00:00 + 100 min = 01:40 with 20 + 5 = 25, and reading 59 is 09:50 with 49.5.
            Assert.Equal(50, lines.Length);
            Assert.Equal("2026/12/01 01:40       25", lines[0]);
            Assert.Equal("2026/12/01 09:50       49.5", lines[49]);
            string chart = Read(Path.Combine(AppDir, "xmlswf", "sample.xml"));
            Assert.Contains("<string>1_Temp</string>", chart);
            Assert.Contains("<number tooltip='2026/12/01 09:50\r49.5'>49.5</number>", chart);

            // numStart = 1 makes Reload start from the first reading, 00:00 with value 20.
            w.Get<NumericUpDown>("numStart").Value = 1;
            w.Click("btnReload_Click");
            Assert.StartsWith("2026/12/01 00:00       20\r\n", w.Get<TextBox>("txtData").Text);

            // With the controller stopped, Reload shows "error" and appends a numbered entry to
            // record.txt.
            ctl.Stop();
            w.Click("btnReload_Click");
            Assert.Equal("error", w.Get<TextBox>("txtData").Text);
            Assert.Contains("[1] ", Read(Path.Combine(AppDir, "record.txt")));
        }
    }

    [Fact]
    public void HourlyRunRecordsTheChosenLogAndItsGroupThenOnlyNewReadings()
    {
        ctl.Log(1, "Temp", new DateTime(2026, 12, 1, 23, 0, 0), 12);
        ctl.Start();
        WriteConfig("day", ctl.Host + ",1,Temp");
        File.WriteAllText(Path.Combine(AppDir, "GroupConfig.xml"),
            "<GroupConfig><Group Name=\"Plant\"><Log name=\"Temp\" http=\"" + ctl.Host + "\" inst=\"1\"/></Group></GroupConfig>");
        string day2 = Path.Combine(AppDir, ctl.Host, "2026_12_02", "1_Temp.csv");
        using (FormDriver w = MainWindow())
        {
            w.Get<ComboBox>("cmbLogs").SelectedIndex = 0;

            // Setting Timer to 1 and ticking once starts a run without waiting; the run leaves
            // Timer at 3600.
            w.Set("Timer", 1);
            w.Call("tmrSec_Tick", null, EventArgs.Empty);

            Assert.Equal(3600, w.Get<int>("Timer"));
            // Twelve readings from 23:00 are split by date: 23:00 to 23:50 (6) go under 2026_12_01
            // and 00:00 to 00:50 under 2026_12_02. Reading 6 is 00:00 with 20 + 3 = 23, and
            // reading 11 is 00:50 with 25.5.
            Assert.Equal(6, File.ReadAllLines(Path.Combine(AppDir, ctl.Host, "2026_12_01", "1_Temp.csv")).Length);
            Assert.Equal(new[] { "2026/12/02 00:00,23", "2026/12/02 00:50,25.5" }, File.ReadAllLines(day2).Where((l, i) => i == 0 || i == 5));
            Assert.Contains("Record:" + ctl.Host + ",trnedlog Inst-1", Read(Path.Combine(AppDir, "record.txt")));
            // Temp is in group Plant, so the same run also writes the group's CSV and xlsx under
            // Groups for that day.
            Assert.Equal("2026/12/02 00:50,25.5", File.ReadAllLines(Path.Combine(AppDir, "Groups", "2026_12_02", "Plant.csv")).Last());
            Assert.True(File.Exists(Path.Combine(AppDir, "Groups", "2026_12_02", "Plant.xlsx")));

            // A newer reading on the controller; the second run must add only this line, giving 7
            // lines instead of repeating the six.
            File.AppendAllText(Path.Combine(ctl.Data, "1_Temp.csv"), "2026/12/02 01:00,99\n");
            w.Set("Timer", 1);
            w.Call("tmrSec_Tick", null, EventArgs.Empty);

            string[] lines = File.ReadAllLines(day2);
            Assert.Equal(7, lines.Length);
            Assert.Equal("2026/12/02 01:00,99", lines[6]);
        }
    }

    [Fact]
    public void ExportListsTheRangeAndSavesIt()
    {
        ctl.Log(1, "Temp", new DateTime(2026, 12, 1), 200);
        ctl.Start();
        string saved = Path.Combine(AppDir, "export.csv");
        string listed = null;
        using (var form = new FormDriver(new Export_Form("Temp", ctl.Host, 1)))
        {
            // Start sets the range and fetches. The next step waits until the worker is gone, then
            // reads the text, saves and closes. The last step accepts the DialogForm that follows.
            Modal.Run(() => form.Form.ShowDialog(),
                f => f is Export_Form && ExportSteps.Start(form, new DateTime(2026, 12, 1, 2, 0, 0), new DateTime(2026, 12, 1, 3, 0, 0)),
                f => ExportSteps.Done(form) && Modal.Later(f, () =>
                {
                    listed = form.Get<RichTextBox>("richTextBox").Text;
                    form.Get<SaveFileDialog>("saveFileDialog").FileName = saved;
                    form.Click("btn_save_Click");
                    f.Close();
                }),
                f => f.GetType().Name == "DialogForm" && Modal.Later(f, () => f.AcceptButton.PerformClick()));
        }
        // 02:00 is reading 12 (120 / 10), value 20 + 6 = 26, and 03:00 is reading 18, value 29, so
        // both ends of the range are included.
        Assert.Equal("2026/12/01 02:00 , 26\n", listed.Split(new[] { '\n' }, 2)[0] + "\n");
        Assert.EndsWith("2026/12/01 03:00 , 29\n", listed);
        // The saved file must hold exactly the text that was listed.
        Assert.Equal(listed, File.ReadAllText(saved));
    }
}
