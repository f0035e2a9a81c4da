using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The recorder's folder is Application.StartupPath and its working folder, so tests share them
// and must run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in the recorder's program folder: under a test host that is
/// Application.StartupPath (the host's own folder), made the working folder as AppMain does,
/// with the xmlswf folder that printfXml writes into. What a test leaves there is removed
/// afterwards.
/// </summary>
public abstract class RecorderTest : IDisposable
{
    protected static readonly string AppDir = Application.StartupPath;
    readonly string oldDir = Directory.GetCurrentDirectory();
    readonly HashSet<string> before;

    protected RecorderTest()
    {
        before = new HashSet<string>(Directory.GetFileSystemEntries(AppDir));
        Directory.SetCurrentDirectory(AppDir);
        Directory.CreateDirectory(Path.Combine(AppDir, "xmlswf"));
        readZENVEREX.GroupConfig.Group.Dispose();
    }

    public virtual void Dispose()
    {
        Directory.SetCurrentDirectory(oldDir);
        foreach (string p in Directory.GetFileSystemEntries(AppDir).Where(p => !before.Contains(p)))
            if (Directory.Exists(p)) Directory.Delete(p, true); else File.Delete(p);
    }

    protected static void WriteConfig(string interval, params string[] logs)
    {
        File.WriteAllText(Path.Combine(AppDir, "config.xml"), "<ZENVEREX_RECORDER lang=\"en-US\"><Record Interval=\"" + interval + "\"/>"
            + string.Concat(logs.Select(l => l.Split(',')).Select(l => "<Log name=\"" + l[2] + "\" httpd=\"" + l[0] + "\" inst=\"" + l[1] + "\"/>"))
            + "</ZENVEREX_RECORDER>");
    }

    /// <summary>A main window as MainForm_Load leaves it, its hourly timer held.</summary>
    protected static FormDriver MainWindow()
    {
        var form = new FormDriver(new readZENVEREX.MainForm());
        form.Call("MainForm_Load", null, EventArgs.Empty);
        form.Get<System.Windows.Forms.Timer>("tmrSec").Enabled = false;
        return form;
    }

    protected static string Read(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : "";
    }
}

/// <summary>A recorder test with the controller stand-in beside it.</summary>
public abstract class ControllerTest : RecorderTest
{
    protected readonly Controller ctl = new Controller();

    public override void Dispose()
    {
        ctl.Dispose();
        base.Dispose();
    }
}

/// <summary>Reaches a form's designer fields and handlers as its events do.</summary>
public class FormDriver : IDisposable
{
    public readonly Form Form;
    public FormDriver(Form form) { Form = form; }

    public T Get<T>(string field)
    {
        return (T)Form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
    }

    public void Set(string field, object value)
    {
        Form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(Form, value);
    }

    public object Call(string method, params object[] args)
    {
        try
        {
            return Form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    public void Click(string handler)
    {
        Call(handler, null, EventArgs.Empty);
    }

    public void Dispose() { Form.Dispose(); }
}

/// <summary>
/// Answers modal forms: show() opens one, and a timer hands the topmost open form to each step in
/// turn until it returns true. A step that opens another modal form runs it through Later, so that
/// the timer goes on answering.
/// </summary>
public static class Modal
{
    public static void Run(Action show, params Func<Form, bool>[] steps)
    {
        int k = 0, ticks = 0;
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            FormCollection forms = Application.OpenForms;
            if (forms.Count == 0) return;
            Form top = forms[forms.Count - 1];
            if (++ticks > 600) top.Close(); // a step that never comes: end the test, not hang it
            else if (k < steps.Length && steps[k](top)) k++;
        };
        timer.Start();
        try { show(); }
        finally { timer.Dispose(); }
        Assert.Equal(steps.Length, k);
    }

    public static bool Later(Form form, Action action)
    {
        form.BeginInvoke(action);
        return true;
    }

    /// <summary>A step that answers a message box, keeping its text.</summary>
    public static Func<Form, bool> Answer(DialogResult result, List<string> texts = null)
    {
        return f =>
        {
            if (f.GetType().Name != "MessageBoxForm") return false;
            if (texts != null) texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
            f.DialogResult = result;
            return true;
        };
    }
}

/// <summary>Steps that drive the export dialog.</summary>
public static class ExportSteps
{
    public static bool Start(FormDriver form, DateTime start, DateTime end)
    {
        form.Get<DateTimePicker>("picker_start").Value = start;
        form.Get<DateTimePicker>("picker_end").Value = end;
        form.Click("btn_getData_Click");
        return true;
    }

    /// <summary>The search has ended: RunWorkerCompleted drops the worker.</summary>
    public static bool Done(FormDriver form)
    {
        return form.Get<object>("backgroundWorker") == null;
    }
}

/// <summary>The controller stand-in (stubs/controller.py) on a free port, with logs the test writes.</summary>
public class Controller : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "controller-" + Guid.NewGuid().ToString("N"));
    public readonly int Port;
    Process process;

    public Controller()
    {
        Directory.CreateDirectory(Data);
        var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        Port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
    }

    public string Host { get { return "127.0.0.1:" + Port; } }

    /// <summary>Writes the log INST_NAME.csv: count readings every 10 minutes from first.</summary>
    public void Log(int inst, string name, DateTime first, int count)
    {
        File.WriteAllLines(Path.Combine(Data, inst + "_" + name + ".csv"),
            Enumerable.Range(0, count).Select(i => first.AddMinutes(10 * i).ToString("yyyy/MM/dd HH:mm") + "," + (20 + i * 0.5).ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    public void Start()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs", "controller.py"))) dir = Path.GetDirectoryName(dir);
        process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "controller.py") + "\" --port " + Port + " --data \"" + Data + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        process.StandardOutput.ReadLine(); // it says so once it listens
    }

    public void Stop()
    {
        if (process != null && !process.HasExited) { process.Kill(); process.WaitForExit(); }
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(Data, true);
    }
}
