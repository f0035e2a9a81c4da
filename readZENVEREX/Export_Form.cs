/*
 * Downloads a span of time-stamped trend records from a device's web page and shows them as
 * comma-separated lines, which can then be saved as a CSV file. Get Data starts a
 * BackgroundWorker. Its DoWork uses getIndex to binary-search record numbers for a position near
 * the start time, then walks forward one record at a time until the end time. Both go through
 * getItem, which keeps one fetched page in itemsHolder and holder_start, and calls ReadHttp and
 * getTimeValue only when an index falls outside that page. The worker talks to the UI through
 * ProgressChanged codes: 0 carries the final list, 1 a log line, and any other code a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;

namespace readZENVEREX
{
    public partial class Export_Form : Form
    {
        /// <summary>
        /// Written on the UI thread before RunWorkerAsync and read by the worker thread while it
        /// runs.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;

        private string url;
        /// <summary>
        /// Sent as the ID query parameter of every page request.
        /// </summary>
        private int inst;

        private System.Windows.Forms.DateTimePicker picker_start;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btn_getData;
        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.Label lb_url;
        private System.Windows.Forms.Label lb_name;
        private System.Windows.Forms.Button btn_save;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        /// <summary>
        /// Created on each Get Data run and set back to null in RunWorkerCompleted, so handlers are
        /// attached to a fresh instance each time.
        /// </summary>
        private System.ComponentModel.BackgroundWorker backgroundWorker = null;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker picker_end;

        /// <summary>
        /// Cached page of parsed records; record number holder_start maps to element 0, so record n
        /// is itemsHolder[n - holder_start].
        /// </summary>
        private List<DataItem> itemsHolder = new List<DataItem>();
        private int holder_start = 0;

        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Export_Form(String name, String url,int inst)
        {
            InitializeComponent();
            lb_url.Text = url;
            lb_name.Text = name;
            this.url = url;
            this.inst = inst;
        }

        //msg
        private void recordMsg(string msg, int id)
        {
            // Produces "[id] yyyy-MM-dd HH:mm:ss : msg"; only valid while backgroundWorker is
            // non-null.
            string m = "[" + id.ToString() + "] " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + msg;
            // Called from the worker thread, so the line goes to the box through its progress event.
            backgroundWorker.ReportProgress(1, m);
        }

        private void Export_Form_Load(object sender, EventArgs e)
        {
            startTime = DateTime.Now;
            // 2500 seconds is 41 min 40 s, so the default start lies that far in the past and
            // MaxDate then forbids any later start.
            startTime = startTime.AddSeconds(-2500);
            picker_start.Value = startTime;
            picker_start.MaxDate = startTime;
        }

        private void picker_start_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the end at least one minute after the start; this also runs when Load assigns
            // picker_start.Value.
            picker_end.MinDate = picker_start.Value.AddMinutes(1);
        }

        private void btn_getData_Click(object sender, EventArgs e)
        {
            //if busy, stop the thread and return
            bool isBussy = false;
            // A second click during a run acts as Stop: cancellation is only requested, and the
            // worker still reports the records gathered so far.
            if(backgroundWorker != null) if(backgroundWorker.IsBusy) isBussy = true;
            if (isBussy)
            {
                btn_getData.Text = "Get Data";
                btn_save.Enabled = true;
                backgroundWorker.CancelAsync();
                return;
            }

            startTime = picker_start.Value;
            endTime = picker_end.Value;

            btn_getData.Text = "Stop";
            btn_save.Enabled = false;
            richTextBox.Clear();
            if (backgroundWorker == null) backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;

            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            // Saves whatever the box holds, which after a run is the record list that replaced the
            // progress log.
            if (richTextBox.Text == "") return;
            saveFileDialog.InitialDirectory = Application.StartupPath;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = saveFileDialog.FileName;
                FileStream fs = File.Create(fileName);
                StreamWriter sr = new StreamWriter(fs);
                sr.Write(richTextBox.Text);
                sr.Flush();
                sr.Close();
                fs.Close();
            }
        }

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("back work start");
            // Record 1's time marks data exhaustion: when a later index returns this same time,
            // there is no more data.
            DataItem lastItem = getItem(1);
            int index = getIndex(startTime);
            
            int cur_index = index;
            List<DataItem> items = new List<DataItem>();

            DataItem cur_item = getItem(cur_index);
            
            int lastIndex = cur_index;
            DateTime lastTime = cur_item.dt;
            
            int err_count = 0;

            Console.WriteLine("Tag:" + cur_item.dt.CompareTo(endTime));
            while (cur_item.dt.CompareTo(endTime) <= 0 && !backgroundWorker.CancellationPending)
            {
                if (cur_item.dt == lastItem.dt && index != 1)
                {
                    backgroundWorker.ReportProgress(2, "Data not enough after " + lastTime);
                    break;
                }
                // A time that does not increase over the last accepted one is logged and skipped;
                // the first record read from index is always accepted.
                if (cur_item.dt <= lastTime && cur_index != index)
                {
                    string err = "start:" + holder_start + "=================\nError on [" + lastIndex + "] :" + lastTime + "\nError on [" + cur_index + "] :" + cur_item.dt + "\n========================================";
                    Console.WriteLine(err);
                    backgroundWorker.ReportProgress(1, err);
                    err_count++;
                }
                else{
                    err_count = 0;
                    string msg = holder_start + "/" + itemsHolder.Count + " [" + cur_index + "]:" + cur_item.dt;
                    Console.WriteLine(msg);
                    backgroundWorker.ReportProgress(1, msg);
                    // The search may stop a few records before the start time; those are not listed.
                    if (cur_item.dt >= startTime) items.Add(cur_item);
                    lastIndex = cur_index;
                    lastTime = cur_item.dt;
                }
                
                // err_count is reset by every accepted record, so only 500 bad records in a row
                // stop the loop.
                if (err_count >= 500)
                {
                    backgroundWorker.ReportProgress(2, "time error order");
                    break;
                }
                cur_index++;
                cur_item = getItem(cur_index);
            }

            // Also sent after a cancel or early break, so the box shows a partial list.
            backgroundWorker.ReportProgress(0, items);
            Console.WriteLine("back work end");
        }
        
        private Int32 getIndex(DateTime search)
        {
            // Despite the names, end is the lower bound and start the upper bound of the record
            // numbers searched.
            Int32 end = 1; Int32 start = int.MaxValue - 1;

            DataItem initialItem = getItem(1);
            if (initialItem.dt.CompareTo(search) >= 0) return 1;

            // Stops once fewer than six records remain, so the returned lower bound may sit a few
            // records before search; DoWork drops those. Example: bounds 1 and 2147483646 give cur
            // 1073741823 on the first pass.
            while (end <= start && start - end >= 6 && !backgroundWorker.CancellationPending)
            {
                Int32 cur = (start + end) / 2;

                Console.WriteLine(end + ", " + cur + ", " + start);
                backgroundWorker.ReportProgress(1, end + ", " + cur + ", " + start);
                DataItem curItem = getItem(cur);
                Int32 result = curItem.dt.CompareTo(search);
                // A midpoint whose time equals record 1's time is taken to lie past the data, so
                // the upper bound is pulled down.
                if (initialItem.dt == curItem.dt)
                {
                    start = cur - 1;
                    continue;
                }

                if (result == 0)
                {
                    return cur;
                }
                else if (result < 0)
                {
                    end = cur + 1;
                }
                else if (result > 0)
                {
                    start = cur - 1;
                }
            }
            // Also returned when cancellation ends the loop early.
            return end;
        }

        private DataItem getItem(int index) {
            // holder_start starts at 0 with an empty list, so the first call always fetches. A
            // fetch requests a page starting at index and makes index the new window start.
            if (index < holder_start || (index >= holder_start + itemsHolder.Count)){
                String returnValue = ReadHttp(index, 10000);
                itemsHolder = getTimeValue(returnValue);
                holder_start = index;
                // An empty page, from a failed read or with no time,value line, ends the download.
                if (itemsHolder.Count == 0) throw new InvalidDataException("No data from record " + index);
                return itemsHolder[0];
            }
            else if (index == holder_start) return itemsHolder[0];
            else return itemsHolder[index - holder_start];
        }

        /// <summary>
        /// Splits on "&lt;br&gt;" or CRLF and returns one DataItem per "time,value" line; a parse
        /// failure in ParseExact throws out of the worker.
        /// </summary>
        private List<DataItem> getTimeValue(string data)
        {
            data = data.Replace("<br>","\r\n");
            List<DataItem> timeValume = new List<DataItem>();
            while (data != "")
            {
                // Trimming and appending CRLF ensures the last line also ends in a terminator, so
                // nlPt is found.
                data = data.Trim() + "\r\n";
                Int32 spPt = data.IndexOf(",");
                Int32 nlPt = data.IndexOf("\r\n");
                // The loop ends at the first point with no comma left, a comma at position 0, or
                // empty text.
                if (spPt > 0 && nlPt > 0)
                {
                    string line = data.Substring(0, nlPt);
                    data = data.Substring(nlPt + 2);
                    // Lines with ';', and lines whose first comma lies further on, are passed over.
                    if (line.IndexOf(';') >= 0 || spPt > nlPt) continue;
                    string datetime = line.Substring(0, spPt);
                    string dtFormat = "yyyy/MM/dd HH:mm";
                    // Two colons in the time text means seconds are present, so the HH:mm:ss
                    // format is used; one colon means HH:mm.
                    if (datetime.IndexOf(':') != datetime.LastIndexOf(':')) dtFormat = "yyyy/MM/dd HH:mm:ss";
                    
                    DateTime a = DateTime.ParseExact(datetime, dtFormat, CultureInfo.InvariantCulture);
                    // Everything after the first comma is kept as the value string, unparsed.
                    string value = line.Substring(spPt + 1);
                    timeValume.Add(new DataItem(a, value));
                }
                else
                {
                    break;
                }
            }
            return timeValume;
        }

        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)
            {
                List<DataItem> timeSet = (List<DataItem>)e.UserState;
                string msg = "";
                foreach (DataItem data in timeSet)
                {
                    // Seconds are dropped from the shown and saved times.
                    msg += data.dt.ToString("yyyy/MM/dd HH:mm") + " , " + data.v + "\n";
                }
                richTextBox.Clear();
                richTextBox.Text = msg;
            }
            else if (e.ProgressPercentage == 1) richTextBox.AppendText((string)e.UserState + "\n");
            else MessageBox.Show((string)e.UserState);
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btn_getData.Text = "Get Data";
            btn_save.Enabled = true;
            // Clears the worker so the next click builds a new one instead of adding handlers
            // again.
            backgroundWorker = null;
            // An exception from DoWork, such as the empty-page InvalidDataException or a time
            // parse error, arrives here.
            if (e.Error != null) MessageBox.Show(e.Error.Message);
        }

        private string ReadHttp(Int32 start,Int32 timeout)
        {
            // Each call asks for a page beginning at record number start; how many records the
            // page holds is up to the server.
            String url = "http://" + this.url + "/cgi-bin/php/php/trendlogtext.php?ID=" + inst + "&start=" + start;
            
            WebRequest myWebRequest = WebRequest.Create(url);
            myWebRequest.Timeout = timeout;
            WebResponse myWebResponse;
            Stream myStream;
            StreamReader myStreamReader;
            String returnValue;
            try
            {
                myWebResponse = myWebRequest.GetResponse();
                myStream = myWebResponse.GetResponseStream();

                myStreamReader = new StreamReader(myStream, System.Text.Encoding.GetEncoding("UTF-8"));
                returnValue = myStreamReader.ReadToEnd();
                // Closed so that its connection is free for the next read; Mono holds it until then.
                myWebResponse.Close();

            }
            catch (Exception e)
            {
                // Any request failure is logged and turned into an empty string, which getItem
                // then rejects.
                recordMsg(e.Message, 1);
                returnValue = "";
            }
            return returnValue;
        }

        private void Export_Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only requests cancellation; the form closes without waiting for the worker to stop.
            if(backgroundWorker != null) if(backgroundWorker.IsBusy) backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// One parsed record: the parsed time and the raw text after the comma.
        /// </summary>
        private class DataItem
        {
            public DateTime dt;
            public string v;

            public DataItem(DateTime dt,string v){
                this.dt = dt;
                this.v = v;
            }

            public DataItem(DataItem item)
            {
                this.dt = item.dt;
                this.v = item.v;
            }
        }
    }
}
