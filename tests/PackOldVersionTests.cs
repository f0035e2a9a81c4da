/*
 * Runs the PackOldVersion program under mono in a fresh temporary folder, as a user would start it
 * there, and checks what it leaves on disk and what it prints. The constructor creates the folder
 * and Dispose deletes it with everything in it. Run starts the process in that folder, closes its
 * standard input so any read gets end of input rather than blocking, and returns all it printed.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>PackOldVersion run as a user runs it: from a folder, with no input.</summary>
public class PackOldVersionTests : System.IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps runs from sharing or reusing a folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "pack-" + System.Guid.NewGuid().ToString("N"));

    public PackOldVersionTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { Directory.Delete(dir, true); }

    string Run()
    {
        var p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PackOldVersion.exe") + "\"")
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        });
        p.StandardInput.Close();
        // Output is read to the end before WaitForExit, because waiting first could hang once the
        // program fills the pipe buffer.
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    [Fact]
    public void MovesEachOldFolderToItsHostAndReportsTheMissing()
    {
        // Old folders are named inst minus one, then the name: v1 with inst 1 is 0_v1 and v3 with
        // inst 3 is 2_v3, so v2's folder 1_v2 is the one reported missing.
        File.WriteAllText(Path.Combine(dir, "config.xml"),
            "<ZENVEREX_RECORDER><Log name=\"v1\" httpd=\"h1\" inst=\"1\"/><Log name=\"v2\" httpd=\"h1\" inst=\"2\"/><Log name=\"v3\" httpd=\"h2\" inst=\"3\"/></ZENVEREX_RECORDER>");
        Directory.CreateDirectory(Path.Combine(dir, "0_v1"));
        File.WriteAllText(Path.Combine(dir, "0_v1", "2026_12_01.csv"), "x");
        Directory.CreateDirectory(Path.Combine(dir, "2_v3"));

        string output = Run();

        // The CSV inside the old folder arrives under host h1 and name v1, so the folder's
        // contents move with it.
        Assert.True(File.Exists(Path.Combine(dir, "h1", "v1", "2026_12_01.csv")));
        Assert.True(Directory.Exists(Path.Combine(dir, "h2", "v3")));
        Assert.False(Directory.Exists(Path.Combine(dir, "0_v1")));
        Assert.Contains("1_v2 not found !!", output);
        Assert.Contains("Finish", output);
    }

    [Fact]
    public void WithoutConfigSaysSo()
    {
        Assert.Contains("config.xml not found !!", Run());
    }
}
