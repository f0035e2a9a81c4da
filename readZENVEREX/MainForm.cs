/*
 * Shows the main window of a recorder that fetches trend log text over HTTP from a configured list
 * of hosts, displays it and keeps copies on disk. Host and instance lists from rdConfig are kept
 * in parallel with the entries of cmbLogs, so one combo index selects all three. A one-second
 * timer counts down and then walks every log through the same selection handler the user triggers,
 * with Recording set so that readTrendlog stores instead of displays. After each run the logs
 * named in GroupConfig.xml are gathered into per-group CSV and xlsx files, split by day or month.
 * History mode instead lists dated folders on disk and reads the saved CSV for the chosen date.
 */
using readZENVEREX.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using OfficeOpenXml;

namespace readZENVEREX
{
    public class MainForm : System.Windows.Forms.Form
    {
        #region Designer
        private ComboBox cmbLogs;
        private TextBox txtData;
        private Label label1;
        private NumericUpDown numStart;
        private Button btnReload;
        private WebBrowser webBrowser1;
        private ToolStrip toolStrip1;
        private ToolStripComboBox tcbtype;
        private ToolStripButton tsbConfig;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton 說明LToolStripButton;
        private Panel pnlStart;
        private ComboBox cmbDate;
        private System.Windows.Forms.Timer tmrSec;
        private ToolStripLabel tslRecordTime;
        private ToolStripSeparator toolStripSeparator1;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer3;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip cmsNotify;
        private ToolStripMenuItem 開啟WCRBRECODERToolStripMenuItem;
        private ToolStripMenuItem 關閉cToolStripMenuItem;
        private ToolStripButton tsbClearLog;
        private ToolStripButton tsbViewLog;
        private ToolStripButton btn_export;
        private ToolStripButton tsbGroupConfig;
        private System.ComponentModel.IContainer components = null;
        #endregion

        public MainForm()
        {
            InitializeComponent();
            
            // Runs after InitializeComponent because it writes localized text into controls that
            // must already exist, and it must come before Load, which reads rm.
            ReadResource();
        }

        #region Property
        /// <summary>
        /// Host strings, one per cmbLogs entry in the same order; filled only by reloadConfig.
        /// </summary>
        ArrayList Httpd = new ArrayList();
        /// <summary>
        /// Trend log instances, parallel to Httpd; btn_export unboxes entries with an int cast, so
        /// they must be stored as boxed ints.
        /// </summary>
        ArrayList TrendlogInst = new ArrayList();
        /// <summary>
        /// Seconds left until the next recording run, lowered once per tick; the first run comes 30
        /// ticks after MainForm_Load enables the timer, and later runs come every 3600 ticks.
        /// </summary>
        int Timer = 30;
        /// <summary>
        /// True only while loadTrendlog runs; cmbLogs_SelectedIndexChanged passes its inverse to
        /// readTrendlog, so a run records rather than displays.
        /// </summary>
        bool Recording = false;
        /// <summary>
        /// Taken from the configuration: true splits saved group rows by day, false by month, and
        /// it is also handed to makeXml.
        /// </summary>
        bool dayMode = true;
        bool HoldLoadHistrory = false;
        /// <summary>
        /// Set before Close when no log is configured, so MainForm_FormClosing skips its
        /// confirmation and the window really closes.
        /// </summary>
        bool LoadFault = false;
        #endregion

        /// <summary>
        /// Replaces the log list, hosts and instances with those of rdcfg and returns the number of
        /// logs. The rdcfg lists are read by the same index, so Httpd and TrendlogInst need at
        /// least as many entries as Names. A return of 0 tells callers that nothing can be
        /// recorded.
        /// </summary>
        int reloadConfig(rdConfig rdcfg)
        {
            cmbLogs.Items.Clear();
            Httpd.Clear();
            TrendlogInst.Clear();
            if (rdcfg.Names.Count != 0)
            {
                for (int i = 0; i < rdcfg.Names.Count; i++)
                {
                    cmbLogs.Items.Add(rdcfg.Names[i]);
                    Httpd.Add(rdcfg.Httpd[i]);
                    TrendlogInst.Add(rdcfg.TrendlogInst[i]);
                }
            }
            dayMode = rdcfg.dayMode;
            return rdcfg.Names.Count;
        }

        /// <summary>
        /// Appends one line per call to record.txt in the startup folder: the id in brackets, the
        /// local time to the second, then the message; the file is created when missing. Ids mark
        /// the source, e.g. 0 for a recorded read, 1 and 2 for read failures, 9 for app events.
        /// </summary>
        void recordMsg(string msg, int id)
        {
            using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(
                System.Windows.Forms.Application.StartupPath + "//record.txt", true))
            {
                outfile.WriteLine("[" + id.ToString() + "] " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + msg);
            }
        }

        /// <summary>
        /// Downloads theUrl as UTF-8 text, with timeout in milliseconds. Any failure, a timeout
        /// included, is written to record.txt with id 1 and becomes an empty string, which
        /// readTrendlog shows as "error".
        /// </summary>
        string ReadHttp(string theUrl, int timeout)
        {
            string returnString;
            var req = System.Net.WebRequest.Create(theUrl);
            req.Timeout = timeout;
            try
            {
                System.Net.WebResponse response = req.GetResponse();
                System.IO.Stream resStream = response.GetResponseStream();
                System.IO.StreamReader reader = new System.IO.StreamReader(resStream, Encoding.GetEncoding("UTF-8"));
                returnString = reader.ReadToEnd();
                // Closed so that its connection is free for the next read; Mono holds it until then.
                response.Close();
            }
            catch (Exception e)
            {
                recordMsg(e.Message, 1);
                returnString = "";
            }
            return returnString;
        }

        /// <summary>
        /// Strips trailing dots (for example "log.." becomes "log"), rejects null, an empty result
        /// such as the one from "..." and names over 245 characters, then replaces each character
        /// listed by Path.GetInvalidFileNameChars with an underscore.
        /// </summary>
        static string MakeFilenameValid(string filename)
        {
            if (filename == null) throw new ArgumentNullException();

            if (filename.EndsWith("."))
                filename = Regex.Replace(filename, @"\.+$", "");

            if (filename.Length == 0)
                throw new ArgumentException();

            if (filename.Length > 245)
                throw new PathTooLongException();


            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (char c in invalidChars)
            {
                filename = filename.Replace(c, '_');
            }
            return filename;
        }

        /// <summary>
        /// Same steps as MakeFilenameValid, but only characters from Path.GetInvalidPathChars are
        /// replaced, so directory separators survive and a full path can be passed in.
        /// </summary>
        static string MakeFoldernameValid(string foldername)
        {
            if (foldername == null) throw new ArgumentNullException();

            if (foldername.EndsWith("."))
                foldername = Regex.Replace(foldername, @"\.+$", "");

            if (foldername.Length == 0)
                throw new ArgumentException();

            if (foldername.Length > 245)
                throw new PathTooLongException();


            char[] invalidChars = Path.GetInvalidPathChars();
            foreach (char c in invalidChars)
            {
                foldername = foldername.Replace(c, '_');
            }
            return foldername;
        }

        /// <summary>
        /// Fetches log Index from its host, asking for records from numStart.Value on, and shows
        /// the text in txtData with each &lt;br&gt; turned into a line break and each comma into
        /// spaces. When makeXml reports a Count above zero, forDisp true points webBrowser1 at
        /// xmlswf/sample.html under the startup folder, and false only writes a "Record" line to
        /// record.txt. An empty reply or any exception puts "error" in txtData.
        /// </summary>
        void readTrendlog(int Index, bool forDisp)
        {
            string http = Httpd[Index].ToString();
            string inst = TrendlogInst[Index].ToString();
            string url = "http://" + http + "/cgi-bin/php/php/trendlogtext.php?ID=" + inst + "&start=" + numStart.Value.ToString();
            try
            {
                string ret = ReadHttp(url, 10000);

                if (ret != "")
                {
                    
                    ret = ret.Replace("<br>", "\r\n");
                    ret = ret.Replace(",", "       ");
                    txtData.Text = ret.Replace("<br>", "\r\n");
                    string path = MakeFoldernameValid(System.Windows.Forms.Application.StartupPath + "\\" + http);

                    // The name comes from cmbLogs.Text, so it belongs to log Index only while
                    // Index is the current selection, as it is when cmbLogs_SelectedIndexChanged
                    // calls in.
                    var l = new GroupConfig.Log() { name = cmbLogs.Text, http = http, inst = inst };
                    var m = new makeXml(txtData.Text, l, System.Windows.Forms.Application.StartupPath, forDisp, dayMode);
                    if (m.Count > 0)
                    {
                        if (forDisp)
                            webBrowser1.Url = new System.Uri(System.Windows.Forms.Application.StartupPath + "/xmlswf/sample.html");
                        else
                            recordMsg("Record:" + http + ",trnedlog Inst-" + inst, 0);
                    }
                }
                else
                {
                    txtData.Text = "error";
                }
            }
            catch (Exception e)
            {
                recordMsg(e.Message, 2);
                txtData.Text = "error";
            }
        }

        private void cmbLogs_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtData.Text = "";
            // Refresh paints the cleared text box before the blocking network read starts.
            this.Refresh();
            // Index 1 is real-time because ReadResource fills tcbtype as history first, real-time
            // second; history mode rebuilds the date list instead of reading the host.
            if (tcbtype.SelectedIndex == 1) //實時資料
            {
                if(cmbLogs.SelectedItem != null)
                    readTrendlog(cmbLogs.SelectedIndex, !Recording);
            }
            else
            {
                loadHistrory();
            }
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            // Reuses the selection handler so a reload follows the same mode rules; that handler
            // never reads the null sender and args.
            cmbLogs_SelectedIndexChanged(null, null);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Selecting real-time first runs tcbtype_SelectedIndexChanged, which shows the start
            // panel.
            tcbtype.SelectedIndex = 1;
            rdConfig rdcfg = new rdConfig(System.Windows.Forms.Application.StartupPath);
            rdcfg.rm = rm; //多國語言
            // The config dialog opens at start only when no host is stored; if there is still none
            // afterwards, the form closes without a prompt, otherwise the lists load and the
            // countdown starts.
            if (rdcfg.Httpd.Count == 0)
                rdcfg.ShowDialog();

            if (rdcfg.Httpd.Count == 0)
            {
                MessageBox.Show(null, rm.GetString("NoData_ShoutDown"), "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                //強制關閉
                LoadFault = true;
                Close();
            }
            else
            {
                reloadConfig(rdcfg);
                tmrSec.Enabled = true;
            }
            recordMsg("App start", 9);
            
        }

        private void tsbConfig_Click(object sender, EventArgs e)
        {
            rdConfig rdcfg = new rdConfig(System.Windows.Forms.Application.StartupPath);
            rdcfg.rm = rm;
            // The timer is off while the dialog is open, so no recording run starts mid-edit; only
            // a Yes result reloads the lists, and a reload that leaves no log closes the form
            // without a prompt.
            tmrSec.Enabled = false;
            if (rdcfg.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
            {
                if (reloadConfig(rdcfg) == 0)
                {
                    MessageBox.Show(null, rm.GetString("NoData_ShoutDown"), "Error", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    //強制關閉
                    LoadFault = true;
                    Close();
                }
                else
                    recordMsg("Configure modified ", 9);
            }
            tmrSec.Enabled = true;
        }

        void loadHistrory()
        {
            txtData.Text = "";
            if (cmbLogs.SelectedIndex < 0) { HoldLoadHistrory = false; return; }
            // HoldLoadHistrory stops cmbDate_SelectedIndexChanged from loading data while the date
            // list is being refilled; selecting its first entry afterwards loads that date.
            HoldLoadHistrory = true;
            cmbDate.Items.Clear();
            if (cmbLogs.SelectedIndex >= Httpd.Count) return;
            // Each date folder under StartupPath/host that holds inst_name.csv adds its name as a
            // date entry, in name order. cmbDate_SelectedIndexChanged then reads
            // StartupPath/host/date/inst_name.csv.
            string path = System.Windows.Forms.Application.StartupPath + "/" + Httpd[cmbLogs.SelectedIndex];
            DirectoryInfo Folder = new DirectoryInfo(path);
            if (Folder.Exists)
            {
                DirectoryInfo[] Info = Folder.GetDirectories();
                // Ordinal comparison gives a culture-independent order of folder names, since
                // GetDirectories itself promises no order.
                Array.Sort(Info, (a, b) => string.CompareOrdinal(a.Name, b.Name));
                for (int i = 0; i < Info.Length; i++)
                {
                    if (File.Exists(Info[i].FullName + "/" + TrendlogInst[cmbLogs.SelectedIndex] + "_" + cmbLogs.Text + ".csv"))
                        cmbDate.Items.Add(Info[i].Name);
                }
            }
            HoldLoadHistrory = false;
            if (cmbDate.Items.Count > 0)
            {
                cmbDate.SelectedIndex = 0;
            }
        }

        private void tcbtype_SelectedIndexChanged(object sender, EventArgs e)
        {
            // History shows the date list, hides the start controls and sets numStart to -1 before
            // listing dates; real-time only swaps the controls back and leaves numStart as it is.
            if (tcbtype.SelectedIndex == 0) //歷史資料
            {
                cmbDate.Visible = true;
                pnlStart.Visible = false;
                numStart.Value = -1;
                loadHistrory();
            }
            else //實時資料
            {
                cmbDate.Visible = false;
                pnlStart.Visible = true;
            }
        }

        void loadTrendlog()
        {
            // A run prepares group state from GroupConfig.xml, reads each log with Recording true,
            // then SaveGroupData writes the group files. Switching tcbtype to real-time first
            // makes the selection handler read from the host instead of loading history.
            InitGroup();
            Recording = true;
            tcbtype.SelectedIndex = 1; //即時資料
            // Cleared first, so that selecting log i always changes the selection, also for the
            // log that was selected before the run.
            cmbLogs.SelectedIndex = -1;
            for (int i = 0; i < cmbLogs.Items.Count; i++)
            {
                // Changing the selection raises cmbLogs_SelectedIndexChanged, which performs the
                // actual read for log i.
                cmbLogs.SelectedIndex = i;
                // Shows progress after the localized text, e.g. "3/5" while the third of five logs
                // is read.
                tslRecordTime.Text = rm.GetString("Trendlog_Loading") + (i + 1) + "/" + cmbLogs.Items.Count;
                Refresh();
                // Pauses two seconds between logs on the UI thread, so with n logs a run blocks
                // the window for at least 2n seconds.
                Thread.Sleep(2000);
            }
            SaveGroupData();

            Recording = false;
        }

        //錄製TrendLog
        private void tmrSec_Tick(object sender, EventArgs e)
        {
            // Runs once a second, the interval set on tmrSec. At zero the selection controls are
            // disabled so the user cannot switch logs mid-run, a run is made and the count
            // restarts at 3600; on every tick the label shows the localized countdown with its N
            // replaced by the seconds left.
            Timer--;
            if (Timer == 0)
            {
                tcbtype.Enabled = false;
                cmbLogs.Enabled = false;
                cmbDate.Enabled = false;
                btnReload.Enabled = false;
                notifyIcon1.Text = "WC-RB Recording...";

                loadTrendlog();
                Timer = 3600;
                tcbtype.Enabled = true;
                cmbLogs.Enabled = true;
                cmbDate.Enabled = true;
                btnReload.Enabled = true;
            }
            tslRecordTime.Text = rm.GetString("ReadTrendlog_After").Replace("N", Timer.ToString());
            notifyIcon1.Text = "WC-RB " + tslRecordTime.Text;
        }

        //switch dir of date
        private void cmbDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped while loadHistrory refills the list, and while no date is selected.
            if (HoldLoadHistrory) return;
            if (cmbDate.SelectedIndex < 0) return;
            GroupConfig.Log l = new GroupConfig.Log()
            {
                name = cmbLogs.Text,
                http = (string)Httpd[cmbLogs.SelectedIndex],
                inst = TrendlogInst[cmbLogs.SelectedIndex].ToString()
            };
            // Rebuilds the file path that loadHistrory checked:
            // StartupPath/host/date/inst_name.csv.
            string fullpath = System.Windows.Forms.Application.StartupPath + "/" + l.http + "/" + cmbDate.SelectedItem;
            string fullfilename = fullpath + "/" + l.inst + "_" + l.name + ".csv";
            FileInfo Info = new FileInfo(fullfilename);
            if (Info.Exists)
            {
                System.IO.StreamReader dtFile = new System.IO.StreamReader(fullfilename, Encoding.GetEncoding("UTF-8"));
                string data = dtFile.ReadToEnd();
                dtFile.Close();
                // The saved CSV is shown with each comma replaced by spaces and passed to makeXml
                // for display; a Count above zero points the browser at sample.html.
                txtData.Text = data.Replace(",", "     ");
                var m = new makeXml(txtData.Text, l, System.Windows.Forms.Application.StartupPath, true, dayMode);
                if (m.Count > 0)
                {
                    webBrowser1.Url = new System.Uri(System.Windows.Forms.Application.StartupPath + "/xmlswf/sample.html");
                }
            }
        }

        //關閉程序與隱藏時最小化
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The tray icon is hidden first; any answer but Yes puts it back and cancels the
            // close, and only Yes writes "App close". A LoadFault close skips the question.
            notifyIcon1.Visible = false;
           

            if (!LoadFault)
            {
                if (MessageBox.Show(null, rm.GetString("SureCloseProgram"), rm.GetString("Close"),
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    notifyIcon1.Visible = true;
                    e.Cancel = true;
                }
                else
                    recordMsg("App close", 9);
            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the window so only the tray icon remains; a double-click on the
            // icon or its open menu entry shows it again in normal state.
            if (System.Windows.Forms.FormWindowState.Minimized == this.WindowState)
                this.Hide();
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void 說明LToolStripButton_Click(object sender, EventArgs e)
        {
            AboutForm form = new AboutForm();
            form.ShowDialog();
        }

        private void 開啟WCRBRECODERToolStripMenuItem_Click(object sender, EventArgs e)
        {
            notifyIcon1_DoubleClick(null, null);
        }

        private void 關閉cToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close(); //關閉程序
        }

        private void tsbClearLog_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(null, rm.GetString("SureClear"), rm.GetString("ClearTrendlog"),
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                FileInfo Info = new FileInfo(System.Windows.Forms.Application.StartupPath + "//record.txt");
                // After Yes the file is deleted and "Log purged" is written at once, so the new
                // record.txt starts with that line.
                if (Info.Exists) Info.Delete();
                recordMsg("Log purged", 9);
            }
        }

        private void tsbViewLog_Click(object sender, EventArgs e)
        {
            logForm form = new logForm(System.Windows.Forms.Application.StartupPath + "//record.txt");
            form.ShowDialog();
            
        }

        #region Multilanguage

        /// <summary>
        /// Set by ReadResource during construction and used for every localized string in this
        /// form.
        /// </summary>
        ResourceManager rm = null;
        /// <summary>Read the resource file</summary>
        private void ReadResource()
        {
            rm = Lang.Rm;
            btnReload.Text = rm.GetString("Reload");
            // The mode list is rebuilt as history, then real-time, so indexes 0 and 1 keep the
            // meaning the handlers test for.
            tcbtype.Items.Clear();
            tcbtype.Items.Add(rm.GetString("HistoryData"));
            tcbtype.Items.Add(rm.GetString("RealTimeData"));
        }
        #endregion

        private void btn_export_Click(object sender, EventArgs e)
        {
            if (this.cmbLogs.SelectedIndex < 0) return;

            // The recording timer stops while the modal export dialog is open and starts again
            // after it is closed and disposed.
            this.tmrSec.Stop();
            int i = this.cmbLogs.SelectedIndex;
            string name = this.cmbLogs.SelectedItem.ToString();
            string http = (string)this.Httpd[i];
            int inst = (int)this.TrendlogInst[i];

            Export_Form form = new Export_Form(name, http, inst);
            form.ShowDialog(this);
            form.Dispose();
            this.tmrSec.Start();
        }

        private void tsbGroupConfig_Click(object sender, EventArgs e)
        {
            // The timer stops while the group dialog is open, so a run cannot read GroupConfig.xml
            // during editing.
            this.tmrSec.Stop();
            using (var frm = new readZENVEREX.Dialog.frmGroupConfig())
            {
                frm.ShowDialog();
            }
            this.tmrSec.Start();
        }

        /// <summary>初始化群組功能</summary>
        private void InitGroup()
        {
            // Reads ./GroupConfig.xml relative to the current directory, not StartupPath, and does
            // nothing when it is missing. Every Log of every Group is parsed and added once,
            // duplicates being dropped through Contains, before Initialize gets the whole list.
            if (!System.IO.File.Exists(@"./GroupConfig.xml")) return;

            // Drops the state of any earlier run before the new list is loaded.
            GroupConfig.Group.Dispose();
            System.Xml.XmlDocument xd = new XmlDocument(); xd.Load(@"./GroupConfig.xml");
            System.Collections.Generic.List<GroupConfig.Log> logs = new List<GroupConfig.Log>();
            //載入各群組
            foreach (XmlElement xeGroup in xd.DocumentElement.SelectNodes("Group"))
            {
                string gtname = xeGroup.GetAttribute("Name");
                //載入各Log設定
                foreach (XmlElement xeLog in xeGroup.SelectNodes("Log"))
                {
                    GroupConfig.Log l = GroupConfig.Log.Parse(xeLog);
                    if (!logs.Contains(l)) logs.Add(l);
                }
            }
            //初始化
            GroupConfig.Group.Initialize(logs.ToArray());
        }

        /// <summary>寫入檔案(採用List法)</summary>
        /// <param name="theDate">日期</param>
        /// <param name="gpName">群組名稱</param>
        /// <param name="heads">表頭資料</param>
        /// <param name="rows">內文</param>
        private void WriteGroupFile(string theDate, string gpName, List<string[]> heads, List<string[]> rows)
        {
            // A null or empty date writes nothing, which makes SaveGroupData's first flush a
            // no-op. FileMode.Create overwrites an existing file for that group and period, so
            // each call writes the whole period, headers first, then an xlsx copy.
            if (theDate == null || theDate == "") return;
            if (!Directory.Exists(@"./Groups/" + theDate)) Directory.CreateDirectory(@"./Groups/" + theDate);
            string filename = @"./Groups/" + theDate + "/" + gpName + ".csv";
            using (FileStream fsW = new FileStream(filename, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fsW, Encoding.UTF8))
                {
                    foreach (var p in heads) sw.WriteLine(string.Join(@",", p));
                    foreach (var p in rows) sw.WriteLine(string.Join(@",", p));
                }

            }
            WriteGroupFile_xlsx(theDate, gpName, heads, rows);
        }


        /// <summary>寫入檔案(採用List法)</summary>
        /// <param name="theDate">日期</param>
        /// <param name="gpName">群組名稱</param>
        /// <param name="heads">表頭資料</param>
        /// <param name="rows">內文</param>
        private void WriteGroupFile_xlsx(string theDate, string gpName, List<string[]> heads, List<string[]> rows)
        {
            // Builds a fresh workbook with a sheet named after the group, loads the header rows
            // then the data rows from the top-left cell, and fits each used column with a medium
            // right border.
            if (theDate == null || theDate == "") return;

            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                //建立Sheet
                var wb = excelPackage.Workbook;
                var ws = wb.Worksheets[gpName];
                if (ws == null)
                {
                    //新增sheet
                    ws = wb.Worksheets.Add(gpName); 
                }
                ws.Cells.Clear(); //清除舊有資料
                
                var l_data = new List<string[]>();
                l_data.AddRange(heads);
                l_data.AddRange(rows);
                ws.Cells.LoadFromArrays(l_data);
                
                //提格式化目的範圍快取數值
                int c_Start = ws.Dimension.Start.Column;
                int c_End = ws.Dimension.End.Column;

                //欄寬-自動調整&右邊框線
                for (int c = c_Start; c <= c_End ; c++)
                {
                    var col = ws.Column(c);
                    col.AutoFit(); //自動調整
                    col.Style.Border.Right
                        .Style = OfficeOpenXml.Style.ExcelBorderStyle.Medium;
                }
                //表頭下邊框線
                ws.Cells[3, c_Start, 3, c_End].Style.Border.Bottom
                    .Style = OfficeOpenXml.Style.ExcelBorderStyle.Medium;

                //存檔
                if (!Directory.Exists(@"./Groups/" + theDate)) Directory.CreateDirectory(@"./Groups/" + theDate);
                string s_filename = @"./Groups/" + theDate + "/" + gpName + ".xlsx";
                excelPackage.SaveAs(new FileInfo(s_filename)); //存檔
            }
        }

        /// <summary>取得各欄位ROW記錄</summary>
        /// <param name="logs">日誌清單</param>
        /// <param name="para">欄位內容(0:http, 1:inst, 2:name)</param>
        /// <returns>輸出指定欄位字串陣列</returns>
        private string[] GetHeadRow(List<GroupConfig.Log> logs, uint para)
        {
            // Gives one header row holding the host (0), instance (1) or name (2) of each log in
            // list order; any other para gives an empty row.
            List<string> strs = new List<string>();
            switch (para)
            {
                case 0:
                    foreach (var l in logs) strs.Add(l.http);
                    break;
                case 1:
                    foreach (var l in logs) strs.Add(l.inst);
                    break;
                case 2:
                    foreach (var l in logs) strs.Add(l.name);
                    break;
            }
            return strs.ToArray();
        }

        private void SaveGroupData()
        {
            // For each group, column 0 is the time entry followed by the group's logs without
            // duplicates, and three header rows hold their hosts, instances and names.
            if (!System.IO.File.Exists(@"./GroupConfig.xml")) return;
            if (!System.IO.Directory.Exists(@"./Groups")) System.IO.Directory.CreateDirectory(@"./Groups");
            string pDate = "";
            System.Xml.XmlDocument xd = new XmlDocument(); xd.Load(@"./GroupConfig.xml");
            //讀取各群組
            foreach (XmlElement xeGroup in xd.DocumentElement.SelectNodes("Group"))
            {
                string gtname = xeGroup.GetAttribute("Name");
                System.Collections.Generic.List<GroupConfig.Log> logs = new List<GroupConfig.Log>();
                //清單最前端加上時間
                logs.Add(GroupConfig.Log.TimeLog);
                //載入各Log設定
                foreach (XmlElement xeLog in xeGroup.SelectNodes("Log"))
                {
                    GroupConfig.Log l = GroupConfig.Log.Parse(xeLog);
                    if (!logs.Contains(l)) logs.Add(l);
                }
                //建立各FIDD
                List<string[]> heads = new List<string[]>();
                for (uint i = 0; i < 3; i++) heads.Add(GetHeadRow(logs, i)); //增加表頭
                List<string[]> rows = new List<string[]>();
                // GetData gives one string array per time with the timestamp first; rows gather
                // while their period key stays the same, are flushed to a file when it changes,
                // and the last period is flushed after the loop.
                List<string[]> datas = GroupConfig.Group.GetData(logs.ToArray());
                foreach (var data in datas)
                {
                    string pD = data[0];
                    // Keeps the part before the first space, so data[0] must contain one. A
                    // timestamp shaped "yyyy/MM/dd HH:mm" gives "yyyy_MM_dd" in day mode, while
                    // month mode cuts at the last slash to give "yyyy_MM"; the key names the
                    // folder under ./Groups.
                    pD = pD.Substring(0, pD.IndexOf(' ')); //保留年月日
                    if (!dayMode)
                        pD = pD.Substring(0, pD.LastIndexOf('/'));
                    pD = pD.Replace('/', '_');
                    if (pD != pDate)
                    {
                        WriteGroupFile(pDate, gtname, heads, rows);
                        rows.Clear();
                        pDate = pD;
                    }
                    rows.Add(data);
                }
                WriteGroupFile(pDate, gtname, heads, rows);
            }
            // Releases the group state once all groups are written, matching InitGroup at the
            // start of the run.
            GroupConfig.Group.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events; tmrSec's 1000 ms interval set here is what
        /// makes Timer count seconds.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.cmbLogs = new System.Windows.Forms.ComboBox();
            this.txtData = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numStart = new System.Windows.Forms.NumericUpDown();
            this.btnReload = new System.Windows.Forms.Button();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tcbtype = new System.Windows.Forms.ToolStripComboBox();
            this.tsbConfig = new System.Windows.Forms.ToolStripButton();
            this.tsbGroupConfig = new System.Windows.Forms.ToolStripButton();
            this.tsbViewLog = new System.Windows.Forms.ToolStripButton();
            this.tsbClearLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tslRecordTime = new System.Windows.Forms.ToolStripLabel();
            this.說明LToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btn_export = new System.Windows.Forms.ToolStripButton();
            this.pnlStart = new System.Windows.Forms.Panel();
            this.cmbDate = new System.Windows.Forms.ComboBox();
            this.tmrSec = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.開啟WCRBRECODERToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.關閉cToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.numStart)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.pnlStart.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.cmsNotify.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbLogs
            // 
            this.cmbLogs.FormattingEnabled = true;
            this.cmbLogs.Location = new System.Drawing.Point(4, 4);
            this.cmbLogs.Margin = new System.Windows.Forms.Padding(4);
            this.cmbLogs.Name = "cmbLogs";
            this.cmbLogs.Size = new System.Drawing.Size(285, 23);
            this.cmbLogs.TabIndex = 2;
            this.cmbLogs.SelectedIndexChanged += new System.EventHandler(this.cmbLogs_SelectedIndexChanged);
            // 
            // txtData
            // 
            this.txtData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtData.Location = new System.Drawing.Point(0, 0);
            this.txtData.Margin = new System.Windows.Forms.Padding(4);
            this.txtData.Multiline = true;
            this.txtData.Name = "txtData";
            this.txtData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtData.Size = new System.Drawing.Size(350, 610);
            this.txtData.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 15);
            this.label1.TabIndex = 4;
            this.label1.Text = "Start";
            // 
            // numStart
            // 
            this.numStart.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numStart.Location = new System.Drawing.Point(59, 4);
            this.numStart.Margin = new System.Windows.Forms.Padding(4);
            this.numStart.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numStart.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            this.numStart.Name = "numStart";
            this.numStart.Size = new System.Drawing.Size(120, 25);
            this.numStart.TabIndex = 5;
            this.numStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            // 
            // btnReload
            // 
            this.btnReload.Location = new System.Drawing.Point(200, 6);
            this.btnReload.Margin = new System.Windows.Forms.Padding(4);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(63, 25);
            this.btnReload.TabIndex = 6;
            this.btnReload.Text = "重讀";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.Margin = new System.Windows.Forms.Padding(4);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(27, 25);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(870, 715);
            this.webBrowser1.TabIndex = 7;
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tcbtype,
            this.tsbConfig,
            this.tsbGroupConfig,
            this.tsbViewLog,
            this.tsbClearLog,
            this.toolStripSeparator3,
            this.tslRecordTime,
            this.說明LToolStripButton,
            this.toolStripSeparator1,
            this.btn_export});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1225, 27);
            this.toolStrip1.TabIndex = 8;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tcbtype
            // 
            this.tcbtype.AutoSize = false;
            this.tcbtype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tcbtype.Items.AddRange(new object[] {
            "歷史資料",
            "即時資料"});
            this.tcbtype.Name = "tcbtype";
            this.tcbtype.Size = new System.Drawing.Size(132, 27);
            this.tcbtype.SelectedIndexChanged += new System.EventHandler(this.tcbtype_SelectedIndexChanged);
            // 
            // tsbConfig
            // 
            this.tsbConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbConfig.Image")));
            this.tsbConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbConfig.Name = "tsbConfig";
            this.tsbConfig.Size = new System.Drawing.Size(24, 24);
            this.tsbConfig.Text = "Configure";
            this.tsbConfig.ToolTipText = "Configure";
            this.tsbConfig.Click += new System.EventHandler(this.tsbConfig_Click);
            // 
            // tsbGroupConfig
            // 
            this.tsbGroupConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGroupConfig.Image = ((System.Drawing.Image)(resources.GetObject("tsbGroupConfig.Image")));
            this.tsbGroupConfig.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbGroupConfig.Name = "tsbGroupConfig";
            this.tsbGroupConfig.Size = new System.Drawing.Size(24, 24);
            this.tsbGroupConfig.Text = "Group Config";
            this.tsbGroupConfig.ToolTipText = "Group Config";
            this.tsbGroupConfig.Click += new System.EventHandler(this.tsbGroupConfig_Click);
            // 
            // tsbViewLog
            // 
            this.tsbViewLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbViewLog.Image = ((System.Drawing.Image)(resources.GetObject("tsbViewLog.Image")));
            this.tsbViewLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbViewLog.Name = "tsbViewLog";
            this.tsbViewLog.Size = new System.Drawing.Size(24, 24);
            this.tsbViewLog.Text = "View log";
            this.tsbViewLog.Click += new System.EventHandler(this.tsbViewLog_Click);
            // 
            // tsbClearLog
            // 
            this.tsbClearLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearLog.Image = ((System.Drawing.Image)(resources.GetObject("tsbClearLog.Image")));
            this.tsbClearLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbClearLog.Name = "tsbClearLog";
            this.tsbClearLog.Size = new System.Drawing.Size(24, 24);
            this.tsbClearLog.Text = "Clear log";
            this.tsbClearLog.Click += new System.EventHandler(this.tsbClearLog_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
            // 
            // tslRecordTime
            // 
            this.tslRecordTime.Name = "tslRecordTime";
            this.tslRecordTime.Size = new System.Drawing.Size(130, 24);
            this.tslRecordTime.Text = "100 秒後讀取記錄";
            // 
            // 說明LToolStripButton
            // 
            this.說明LToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.說明LToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("說明LToolStripButton.Image")));
            this.說明LToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.說明LToolStripButton.Name = "說明LToolStripButton";
            this.說明LToolStripButton.Size = new System.Drawing.Size(24, 24);
            this.說明LToolStripButton.Text = "說明(&L)";
            this.說明LToolStripButton.Click += new System.EventHandler(this.說明LToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // btn_export
            // 
            this.btn_export.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btn_export.Image = global::readZENVEREX.Properties.Resources.CSV_export;
            this.btn_export.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btn_export.Name = "btn_export";
            this.btn_export.Size = new System.Drawing.Size(24, 24);
            this.btn_export.Text = "export";
            this.btn_export.Click += new System.EventHandler(this.btn_export_Click);
            // 
            // pnlStart
            // 
            this.pnlStart.Controls.Add(this.label1);
            this.pnlStart.Controls.Add(this.numStart);
            this.pnlStart.Controls.Add(this.btnReload);
            this.pnlStart.Location = new System.Drawing.Point(4, 35);
            this.pnlStart.Margin = new System.Windows.Forms.Padding(4);
            this.pnlStart.Name = "pnlStart";
            this.pnlStart.Size = new System.Drawing.Size(281, 38);
            this.pnlStart.TabIndex = 10;
            // 
            // cmbDate
            // 
            this.cmbDate.FormattingEnabled = true;
            this.cmbDate.Location = new System.Drawing.Point(4, 36);
            this.cmbDate.Margin = new System.Windows.Forms.Padding(4);
            this.cmbDate.Name = "cmbDate";
            this.cmbDate.Size = new System.Drawing.Size(285, 23);
            this.cmbDate.TabIndex = 11;
            this.cmbDate.Visible = false;
            this.cmbDate.SelectedIndexChanged += new System.EventHandler(this.cmbDate_SelectedIndexChanged);
            // 
            // tmrSec
            // 
            this.tmrSec.Interval = 1000;
            this.tmrSec.Tick += new System.EventHandler(this.tmrSec_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 27);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer3);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.webBrowser1);
            this.splitContainer1.Size = new System.Drawing.Size(1225, 715);
            this.splitContainer1.SplitterDistance = 350;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 12;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.cmbLogs);
            this.splitContainer3.Panel1.Controls.Add(this.cmbDate);
            this.splitContainer3.Panel1.Controls.Add(this.pnlStart);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.txtData);
            this.splitContainer3.Size = new System.Drawing.Size(350, 715);
            this.splitContainer3.SplitterDistance = 100;
            this.splitContainer3.SplitterWidth = 5;
            this.splitContainer3.TabIndex = 8;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.cmsNotify;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "WC-RB Recoder";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // cmsNotify
            // 
            this.cmsNotify.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cmsNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.開啟WCRBRECODERToolStripMenuItem,
            this.關閉cToolStripMenuItem});
            this.cmsNotify.Name = "cmsNotify";
            this.cmsNotify.Size = new System.Drawing.Size(128, 52);
            // 
            // 開啟WCRBRECODERToolStripMenuItem
            // 
            this.開啟WCRBRECODERToolStripMenuItem.Name = "開啟WCRBRECODERToolStripMenuItem";
            this.開啟WCRBRECODERToolStripMenuItem.Size = new System.Drawing.Size(127, 24);
            this.開啟WCRBRECODERToolStripMenuItem.Text = "開啟(&o)";
            this.開啟WCRBRECODERToolStripMenuItem.Click += new System.EventHandler(this.開啟WCRBRECODERToolStripMenuItem_Click);
            // 
            // 關閉cToolStripMenuItem
            // 
            this.關閉cToolStripMenuItem.Name = "關閉cToolStripMenuItem";
            this.關閉cToolStripMenuItem.Size = new System.Drawing.Size(127, 24);
            this.關閉cToolStripMenuItem.Text = "關閉(&c)";
            this.關閉cToolStripMenuItem.Click += new System.EventHandler(this.關閉cToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1225, 742);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "MainForm";
            this.Text = "WC-RB Recorder";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.numStart)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlStart.ResumeLayout(false);
            this.pnlStart.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            this.splitContainer3.ResumeLayout(false);
            this.cmsNotify.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
