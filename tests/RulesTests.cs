/*
 * Checks the rules under the recorder's jobs. It covers how Group lines up readings by time, how
 * makeXml splits readings into daily or monthly files and skips old ones, and how the group dialog
 * and the controller-facing forms refuse bad input. RulesTests works on files under AppDir.
 * ControllerRulesTests uses ctl from ControllerTest and drives modal dialogs through chains of
 * handlers, so its helpers all return true to fit inside && chains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using readZENVEREX;
using readZENVEREX.Dialog;
using readZENVEREX.GroupConfig;
using Xunit;

/// <summary>The rules the recorder's jobs rest on.</summary>
public class RulesTests : RecorderTest
{
    static readonly Log Flow = new Log() { name = "Flow", http = "hostA", inst = "3" };

    static string[] Lines(params string[] folders)
    {
        // Path.Combine over the folders builds a path such as hostA, the day folder, then
        // 3_Flow.csv, under AppDir.
        return File.ReadAllLines(Path.Combine(AppDir, Path.Combine(folders)));
    }

    [Fact]
    public void GroupRowsArePerTimeOldestFirstWithEmptyCellsOnlyForCollectedLogs()
    {
        var a = new Log() { name = "A", http = "h", inst = "1" };
        var b = new Log() { name = "B", http = "h", inst = "2" };
        // This reading comes before Initialize, so the 09:00 row never appears.
        Group.SetAll(a, "2026/12/01 09:00", "0");
        Group.Initialize(new[] { a, b });
        // Logs match on host and inst, not on name, so this renamed log fills A's column at 10:10.
        Group.SetAll(new Log() { name = "renamed", http = "h", inst = "1" }, "2026/12/01 10:10", "2");
        Group.SetAll(a, "2026/12/01 10:00", "1");
        Group.SetAll(b, "2026/12/01 10:10", "7");
        // This host was not given to Initialize, so no 08:00 row appears.
        Group.SetAll(new Log() { name = "B", http = "other", inst = "2" }, "2026/12/01 08:00", "x");

        // Rows sort by time although 10:10 was set before 10:00, and A's 10:00 row has an empty
        // cell because B is collected but had no reading then.
        Assert.Equal(new[] { new[] { "2026/12/01 10:00", "1", "" }, new[] { "2026/12/01 10:10", "2", "7" } },
            Group.GetData(new[] { Log.TimeLog, a, b }));
        Group.Dispose();
        // After Dispose the collected rows are gone.
        Assert.Empty(Group.GetData(new[] { Log.TimeLog, a, b }));
    }

    [Fact]
    public void RecordingFilesAreDailyOrMonthlyAndTakeOnlyNewerReadings()
    {
        const string readings = "2026/12/01 23:50       1\r\n2026/12/02 00:10       2\r\n";
        // With the last flag true, the same readings split into one file per day, and with it
        // false they go into one file per month.
        new makeXml(readings, Flow, AppDir, false, true);
        new makeXml(readings, Flow, AppDir, false, false);
        Assert.Equal(new[] { "2026/12/01 23:50,1" }, Lines("hostA", "2026_12_01", "3_Flow.csv"));
        Assert.Equal(new[] { "2026/12/02 00:10,2" }, Lines("hostA", "2026_12_02", "3_Flow.csv"));
        Assert.Equal(new[] { "2026/12/01 23:50,1", "2026/12/02 00:10,2" }, Lines("hostA", "2026_12", "3_Flow.csv"));

        // The 00:00 and 00:10 readings are not newer than the stored 00:10, so only 00:20 is
        // appended.
        new makeXml("2026/12/02 00:00       9\r\n2026/12/02 00:10       9\r\n2026/12/02 00:20       3\r\n", Flow, AppDir, false, true);
        Assert.Equal(new[] { "2026/12/02 00:10,2", "2026/12/02 00:20,3" }, Lines("hostA", "2026_12_02", "3_Flow.csv"));

        // A line without a double space is passed over; the readings after it are kept.
        new makeXml("Trend log 3\r\n2026/12/02 00:30       4\r\n", Flow, AppDir, false, true);
        Assert.Equal("2026/12/02 00:30,4", Lines("hostA", "2026_12_02", "3_Flow.csv").Last());
    }

    [Fact]
    public void GroupDialogRefusesEmptyOrRepeatedNamesAndDeletes()
    {
        WriteConfig("day", "hostA,3,Flow");
        var texts = new List<string>();
        using (var dlg = new FormDriver(new frmGroupConfig()))
        {
            TextBox name = dlg.Get<TextBox>("txtGroupName");
            name.Text = "Plant";
            // Adding Plant selects it, so the checked item belongs to Plant.
            dlg.Click("btnAddGroup_Click");
            dlg.Get<CheckedListBox>("clbLogs").SetItemChecked(0, true);
            name.Text = "Plant";
            // A repeated name and a blank name each bring up one message, collected in texts.
            Modal.Run(() => dlg.Click("btnAddGroup_Click"), Modal.Answer(DialogResult.OK, texts));
            name.Text = " ";
            Modal.Run(() => dlg.Click("btnAddGroup_Click"), Modal.Answer(DialogResult.OK, texts));
            name.Text = "Other";
            // A new group starts with nothing checked, and reselecting Plant restores its check.
            dlg.Click("btnAddGroup_Click");
            Assert.False(dlg.Get<CheckedListBox>("clbLogs").GetItemChecked(0));
            dlg.Get<ListBox>("lstGroups").SelectedIndex = 0;
            Assert.True(dlg.Get<CheckedListBox>("clbLogs").GetItemChecked(0));
            // Deleting the selected Plant leaves only Other to save, with no logs.
            dlg.Click("btnDeleteGroup_Click");
            dlg.Click("btnSave_Click");
        }
        Assert.Equal(2, texts.Count);
        string saved = Read(Path.Combine(AppDir, "GroupConfig.xml"));
        Assert.DoesNotContain("Plant", saved);
        Assert.Contains("<Group Name=\"Other\" />", saved);
    }
}

/// <summary>The rules of the jobs that talk to the controller.</summary>
public class ControllerRulesTests : ControllerTest
{
    [Fact]
    public void GetListRefusesAnEmptyHostAndAWrongPassword()
    {
        ctl.Start();
        var texts = new List<string>();
        using (var cfg = new FormDriver(new rdConfig(AppDir)))
        {
            cfg.Get<TextBox>("txtHttp").Text = "";
            // An empty host gives the first message, and a wrong password gives the second and
            // leaves the list empty.
            Modal.Run(() => cfg.Click("btnGet_Click"), Modal.Answer(DialogResult.OK, texts));
            cfg.Get<TextBox>("txtHttp").Text = ctl.Host;
            cfg.Get<MaskedTextBox>("mtbPwd").Text = "wrong";
            Modal.Run(() => cfg.Click("btnGet_Click"), Modal.Answer(DialogResult.OK, texts));
            Assert.Empty(cfg.Get<ListBox>("lstTdLable").Items);
        }
        Assert.Equal(new[] { "請輸入網址", "無法正常連線，請確認網址是否正確" }, texts);
    }

    [Fact]
    public void ExportPastTheLastRecordSaysDataNotEnoughStopCancelsAndAFailedReadIsShown()
    {
        // The asserted listing ends at 19:50, so a 19:00 to 22:00 request runs past the last
        // record.
        ctl.Log(1, "Temp", new DateTime(2026, 12, 1), 120);
        ctl.Start();
        Control.CheckForIllegalCrossThreadCalls = true; // as .NET does under a debugger
        var texts = new List<string>();
        string listed = null, stopped = null, failed = null;
        using (var form = new FormDriver(new Export_Form("Temp", ctl.Host, 1)))
        {
            // Handlers are tried in order on the forms shown. The first export overruns and its
            // message is answered. The second is stopped by a second click on the same button. The
            // controller is then taken down, so the third read fails and shows its message before
            // the form closes.
            Modal.Run(() => form.Form.ShowDialog(),
                f => f is Export_Form && ExportSteps.Start(form, new DateTime(2026, 12, 1, 19, 0, 0), new DateTime(2026, 12, 1, 22, 0, 0)),
                Modal.Answer(DialogResult.OK, texts),
                f => ExportSteps.Done(form) && Keep(out listed, form),
                f => ExportSteps.Start(form, new DateTime(2026, 12, 1, 1, 0, 0), new DateTime(2026, 12, 1, 2, 0, 0)) && Stop(form),
                f => ExportSteps.Done(form) && Keep(out stopped, form) && Down(ctl),
                f => ExportSteps.Start(form, new DateTime(2026, 12, 1, 1, 0, 0), new DateTime(2026, 12, 1, 2, 0, 0)),
                Modal.Answer(DialogResult.OK, texts),
                f => ExportSteps.Done(form) && Keep(out failed, form) && Close(f));
        }
        Assert.Contains("Data not enough after ", texts[0]);
        Assert.EndsWith("2026/12/01 19:40 , 79\n2026/12/01 19:50 , 79.5\n", listed);
        // A stopped export leaves the text box empty.
        Assert.Equal("", stopped);
        Assert.StartsWith("No data from record ", texts[1]);
        // The failed read appears on its own line with a bracketed number.
        Assert.Contains("\n[1] ", failed);
    }

    static bool Stop(FormDriver form)
    {
        // A click on the get-data button while an export runs stops it.
        form.Click("btn_getData_Click");
        return true;
    }

    static bool Down(Controller ctl)
    {
        ctl.Stop();
        return true;
    }

    static bool Keep(out string text, FormDriver form)
    {
        // Captures the text at that moment, because later steps change the box.
        text = form.Get<RichTextBox>("richTextBox").Text;
        return true;
    }

    static bool Close(Form f)
    {
        f.Close();
        return true;
    }
}
