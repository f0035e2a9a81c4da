/*
 * Turns text lines, each a timestamp and a value separated by at least two spaces, into either
 * chart XML or per-period CSV files. The constructor first calls getTimeValue, which fills the
 * parallel lists TimeValue and Value and the counter count. It then calls printfXml for display or
 * saveTrendlog for storage. printfXml appends to the chart header held in v, so html returns a
 * complete chart only after a display-mode construction. Failures that printfXml and saveData
 * catch are appended to record.txt under the application path and are not thrown.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace readZENVEREX
{
    public class makeXml
    {
        /// <summary>
        /// Folder that recordMsg writes record.txt into. It is set before parsing so that logging
        /// works in every later step.
        /// </summary>
        private string AppPath;
        // --- show chart html mode
        private string v = "<chart>\n\r<chart_guide vertical='true' thickness='1' color='8080ff' alpha='50' type='dashed' radius='4' />\n\r<axis_value size='14' color='ffffff' alpha='50' />\n\r<chart_type>line</chart_type>\n\r<chart_pref line_thickness='1' point_size='0' fill_shape='true' />\n\r<context_menu print='true' full_screen='true' quality='false'/>\n\r<axis_ticks value_ticks='true'\n\r category_ticks='true'\n\r major_thickness='1'\n\r major_color='404040'\n\r minor_thickness='1' \n\r minor_color='ffffff'\n\r minor_count='4'\n\r />\n\r <legend font='system' />\n\r <chart_data >\n\r <row>\n\r <null/>";

        /// <summary>
        /// Starts far above any expected reading so that the first value printfXml parses replaces
        /// it. It ends as the smallest parsed value.
        /// </summary>
        private double MinValue = 9999999999999.0;
        /// <summary>
        /// TimeValue and Value are parallel lists: entry i of each comes from the same input line,
        /// and count holds their shared length.
        /// </summary>
        private ArrayList TimeValue = new ArrayList();
        private ArrayList Value = new ArrayList();
        private int count = 0;
        /// <summary>
        /// dLst and vLst are parallel lists used by checkAndSave. Each vLst entry keeps its leading
        /// comma, so getTVData can join them straight into "time,value" lines.
        /// </summary>
        private ArrayList dLst = new ArrayList();
        private ArrayList vLst = new ArrayList();

        public string html
        {
            get { return v; }
        }
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Parsing has to come first because both output paths read TimeValue, Value and count. In
        /// display mode the chart series is named inst_name from logInfo.
        /// </summary>
        public makeXml(string data, GroupConfig.Log logInfo, string ApplicationPath, bool forDisplay, bool dayMode)
        {
            AppPath = ApplicationPath;
            getTimeValue(data);
            if (forDisplay)
                printfXml(logInfo.inst + "_" + logInfo.name, ApplicationPath);
            else
                saveTrendlog(logInfo, dayMode);
        }


        /// <summary>
        /// Splits each line at its first double space. For example, "2010/03/01 10:10  23.5" gives
        /// the time "2010/03/01 10:10" and the value "23.5". Earlier results are cleared, so only
        /// the newest data is kept.
        /// </summary>
        private void getTimeValue(string data)
        {
            count = 0;
            TimeValue.Clear();
            Value.Clear();
            // Each pass takes one line. It stops once no double space is left after the start of
            // the line.
            while (data != "")
            {
                // Trimming removes leading blank lines and spaces, so Lpos is either positive or
                // -1. Appending "\r\n" gives even the last line a terminator. Input that is only
                // whitespace becomes "\r\n" and ends the loop.
                data = data.Trim() + "\r\n";
                int Lpos = data.IndexOf("  ");
                int Rpos = data.IndexOf("\r\n");
                if ((Lpos > 0) && (Rpos > 0))
                {
                    string buf = data.Substring(0, Rpos);
                    data = data.Substring(Rpos + 2);
                    // Lines containing ';', and lines whose double space lies further on, are
                    // skipped without being counted.
                    if (buf.IndexOf(';') < 0 && Lpos < Rpos)
                    {
                        string t = buf.Substring(0, Lpos);
                        string s = buf.Substring(Lpos);
                        TimeValue.Add(t.Trim());
                        Value.Add(s.Trim());
                        count++;
                    }
                }
                else
                    return;
            }
        }
        /// <summary>
        /// printf xml chart format to xmlswf\sample.xml
        /// </summary>
        /// <param name="TrendlogName">Trendlog name</param>
        private void printfXml(string TrendlogName, string ApplicationPath)
        {
            // --- dislpay the chart
            for (int i = 0; i < count; i++)
            {
                // Up to 39 rows are labelled with their timestamps. At 40 or more rows the labels
                // become the indexes 0, 1, 2 and so on.
                string data = (string)TimeValue[i];
                if (count < 40)
                    v += "\n\r<string>" + data + "</string>";
                else
                    v += "\n\r<string>" + i + "</string>";

            }
            v += "\n\r</row>" + "\n\r<row>" + "\n\r<string>" + TrendlogName + "</string>";
            // --- display value
            for (int i = 0; i < count; i++)
            {
                string data = (string)TimeValue[i];
                string val = (string)Value[i];
                // Below 30 rows the tooltip holds only the value. From 30 rows on it holds the
                // time and the value, separated by "\r".
                if (count < 30)
                    v += "\n\r<number tooltip='" + val + "'>" + val + "</number>";
                else
                    v += "\n\r<number tooltip='" + data + "\r" + val + "'>" + val + "</number>";
                try
                {
                    double k = Convert.ToDouble(val);
                    if (MinValue > k)
                        MinValue = k;
                }
                catch (Exception e)
                {
                    recordMsg(e.Message, 3);
                }
            }
            v += "\n\r</row>";
            // --- min value
            string buff;
            // Worked example: the values 23.5 and 25 give MinValue 23.5, then 22.5, which is
            // floored to an axis minimum of 22. When the result is 0 or below, no min attribute is
            // written.
            MinValue -= 1;
            if (MinValue > 0.0)
            {
                MinValue = Math.Floor(MinValue);
                buff = "<axis_value min='" + MinValue + "' color='ff8800' size='12' />";
            }
            else
                buff = "<axis_value color='ff8800' size='12' />";
            // --- big files
            string dateValue = "";
            // Above 30 rows the first and last timestamps are drawn as one range label at a fixed
            // position.
            if (count > 30)
            {
                dateValue = TimeValue[0] + " ~ " + TimeValue[count - 1];
                dateValue =
                    "\n\r<draw>" +
                    "\n\r<text\n\r x='200'" + "\n\r y='435'" + "\n\r width='300'" + "\n\r height='100'" + "\n\r h_align='center' " + "\n\r color='ffffff'" + "\n\r size='12'" + "\n\r>" + dateValue + "</text>" +
                    "\n\r</draw>";
            }
            v += "\n\r</chart_data>";
            // Above 30 rows the category labels are shrunk to size 1. Otherwise they are drawn
            // diagonally.
            if (count > 30)
                v += "\n\r<axis_category color='757575' size='1'/>";
            else
                v += "\n\r<axis_category color='ff8080' size='9'  alpha='75' orientation='diagonal_down' />";
            v += dateValue + "\n\r" + buff + "\n\r</chart>";
            // sample.xml is overwritten on every display. A write failure is logged with id 4, and
            // html still returns the built text.
            string FileName = ApplicationPath + "/xmlswf/sample.xml";
            try
            {
                FileInfo fi = new FileInfo(FileName);
                StreamWriter sw = fi.CreateText();
                sw.Write(v);
                sw.Close();
            }
            catch (Exception err)
            {
                recordMsg(err.Message, 4);
            }
        }
        /// <summary>
        /// save time val to file
        /// </summary>
        private void saveData(string FileName, string FileData)
        {
            // CreateText truncates the file, so FileData must already hold every old row that
            // should stay. Failures are logged with id 5.
            try
            {
                FileInfo fi = new FileInfo(FileName);
                StreamWriter sw = fi.CreateText();
                sw.Write(FileData);
                sw.Close();
            }
            catch (Exception err)
            {
                recordMsg(err.Message, 5);
            }
        }

        /// <summary>
        /// record a message to file
        /// </summary>
        /// <param name="msg">record message</param>
        /// <param name="id">error id<br>
        /// 3 : data error<br>
        /// 4 : save html file error<br>
        /// 5 : save tl file error</param>
        private void recordMsg(string msg, int id)
        {
            // The writer opens in append mode, so each call adds one line in the form "[id] time :
            // message".
            using (StreamWriter writer = new StreamWriter(AppPath + "//record.txt", true))
            {
                writer.WriteLine("[" + id.ToString() + "] " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + msg);
            }
        }

        /// <summary>
        /// Rebuilds the whole file text from dLst and vLst in list order, one line per pair.
        /// </summary>
        private string getTVData()
        {
            string buff = "";
            for (int i = 0; i < dLst.Count; i++)
            {
                buff += (string)dLst[i] + (string)vLst[i] + "\r\n";
            }
            return buff;
        }
        /// <summary>
        /// get datafile and sum with newdata then save
        /// </summary>
        /// <param name="fileName">TV CSV file path</param>
        /// <param name="Index">Now Time Value's index</param>
        /// <param name="dayMode">StorageByDay or notBy</param>
        /// <returns>index to continue from</returns>
        private int checkAndSave(string fileName, int Index, bool dayMode)
        {
            // DateTimePre holds the period key of the first row handled in this call. Only rows
            // that share that key are merged here.
            string DateTimePre = "";
            string dataSource = "";
            string dataSourceSaveCheck;
            // A missing file counts as empty, so a new period starts with no stored rows.
            FileInfo fi = new FileInfo(fileName);
            if (fi.Exists)
            {
                StreamReader reader = new StreamReader(fileName, System.Text.Encoding.GetEncoding("UTF-8"));
                // --- get old datafile
                dataSource = reader.ReadToEnd();
                reader.Close();
            }
            dataSourceSaveCheck = dataSource;
            // --- parse data source
            dLst.Clear();
            vLst.Clear();
            // Each stored line is split at its first comma into a time and ",value". Parsing stops
            // at the first line with no comma after its first character, and later lines are not
            // loaded.
            string dataLine = dataSource;
            while (dataLine != "")
            {
                int Rpos = dataLine.IndexOf("\r\n");
                if (Rpos < 0)
                    Rpos = dataLine.IndexOf("\n\r");
                if (Rpos < 0)
                    Rpos = dataLine.IndexOf("\n");
                if (Rpos < 0)
                    Rpos = dataLine.IndexOf("\r");
                if (Rpos > 0)
                {
                    string data = dataLine.Substring(0, Rpos);
                    dataLine = dataLine.Substring(Rpos + 2);
                    Rpos = data.IndexOf(',');
                    if (Rpos > 0)
                    {
                        dLst.Add(data.Substring(0, Rpos));
                        vLst.Add(data.Substring(Rpos));
                    }
                    else
                        break;
                }
                else
                    break;
            }
            bool FileData = false;
            // --- sum data to file
            for (int i = Index; i < count; i++)
            {
                string DateTimeNow = (string)TimeValue[i];
                // The key is the text before the first space, cut at the last '/' outside day
                // mode. For example, "2010/03/01 10:10" gives "2010/03/01" in day mode and
                // "2010/03" otherwise.
                DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.IndexOf(' '));
                if (!dayMode)
                { // cut dateTime like 2010/03/01 10:10 as 2010/03/01 10:xx otherwish on Day Mode
                    DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.LastIndexOf('/'));
                }

                if (DateTimePre == "")
                    DateTimePre = DateTimeNow;
                if (DateTimeNow == DateTimePre)
                {
                    // compare TimeValue with last time.
                    // if more then last time then sum,otherwish guss its a old data, so skip
                    bool chk = true;
                    // A row is kept only if it parses as later than the last stored row. With no
                    // stored rows it is always kept. A parse failure drops it.
                    if (dLst.Count > 0)
                    {
                        try
                        {
                            DateTime dt, ldt;
                            dt = DateTime.Parse((string)TimeValue[i]);
                            ldt = DateTime.Parse((string)dLst[dLst.Count - 1]);
                            chk = (dt > ldt);
                        }
                        catch
                        {
                            chk = false;
                        }
                    }
                    if (chk)
                    {
                        // getNewestData
                        string strTemp = (string)Value[i];
                        dLst.Add((string)TimeValue[i]);
                        vLst.Add("," + strTemp);
                        FileData = true;
                    }
                }
                else
                {
                    if (FileData)
                    {
                        saveData(fileName, getTVData());
                    }
                    // Returning i - 1 makes the caller's loop increment land on i, the first row
                    // of the next period.
                    return i - 1;
                }
            }

            // --- if jus save it 
            if (FileData)
            {
                saveData(fileName, getTVData());
            }
            // Reaching the end means every remaining row was handled, so returning count ends the
            // caller's loop.
            return count;
        }

        /// <summary>
        /// Writes one CSV per period key directly under Foldername, for example 2010_03.csv. Each
        /// run of rows with the same key is handed to checkAndSave.
        /// </summary>
        private void saveTrendlog(string Foldername, bool dayMode)
        {
            string fname = "";
            // --- is directory exists?
            DirectoryInfo mydir = new DirectoryInfo(Foldername);
            if (!mydir.Exists) { mydir.Create(); }

            // --- sum data with old data and save to file
            for (int i = 0; i < count; i++)
            {
                string DateTimeNow = (string)TimeValue[i];
                DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.IndexOf(' '));
                if (!dayMode)
                { // cut dateTime like 2010/03/01 10:10 as 2010/03/01 10:xx otherwish on Day Mode
                    DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.LastIndexOf('/'));
                }
                DateTimeNow = DateTimeNow.Replace('/', '_');
                if (fname != DateTimeNow)
                {
                    fname = DateTimeNow;
                    // fname tracks the current key, so checkAndSave runs once per change of key
                    // and resumes from the index it returns.
                    i = checkAndSave(Foldername + "//" + fname + ".csv", i, dayMode);
                }
            }
        }

        /// <summary>
        /// Reads stored pairs. A missing or empty file gives an empty list, and any line that does
        /// not split into exactly two comma-separated fields is dropped.
        /// </summary>
        private List<String[]> ReadFileTV(string path)
        {
            List<String[]> lst = new List<string[]>();
            if (!File.Exists(path))
                return lst;
            string[] TVs = System.IO.File.ReadAllLines(path);
            if (TVs.Length == 0)
                return lst;
            foreach (string TV in TVs)
            {
                string[] TVPare = TV.Split(new char[] { ',' });
                if (TVPare.Length == 2)
                    lst.Add(TVPare);
            }
            return lst;
        }

        /// <summary>
        /// Normalises a timestamp to minute precision in the yyyy/MM/dd HH:mm pattern. It returns
        /// null when the text cannot be parsed, and saveTrendlog then skips that row.
        /// </summary>
        private string dtToShortString(string dateTime)
        {
            try
            {
                DateTime dt = DateTime.Parse(dateTime);
                return dt.ToString("yyyy/MM/dd HH:mm");
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns true only when both strings parse and date1 is strictly later. A parse failure
        /// counts as not later.
        /// </summary>
        private bool DateTimeCompare(string date1, string date2)
        {
            try
            {
                DateTime dt = DateTime.Parse(date1), dt2 = DateTime.Parse(date2);
                return dt > dt2;
            }
            catch
            {
                return false;
            }
        }

        private void WriteFileTV(string path, List<String[]> lst, string date, GroupConfig.Log logInfo)
        {
            // An empty path means no file has been loaded yet, so nothing is written.
            if (path == null || path == "")
                return;
            // FileMode.Create truncates the file, so lst must hold both the old rows and the new
            // ones.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    // "\r\n" on every system: the history view hands these lines to getTimeValue,
                    // which splits on it.
                    sw.NewLine = "\r\n";
                    foreach (String[] i in lst)
                        sw.WriteLine(i[0] + "," + i[1]);
                }
            }
            // --- set last record
            foreach (String[] i in lst)
                GroupConfig.Group.SetAll(logInfo, i[0], i[1]);

        }

        /// <summary>
        /// Merges the parsed rows into CSV files under logInfo.http, with one folder per period key
        /// and one file named inst_name, where '/' and '\' become '_'. Rows are collected in
        /// memory. Each file is rewritten when the target changes and once more at the end.
        /// </summary>
        private void saveTrendlog(GroupConfig.Log logInfo, bool dayMode)
        {
            string path = "";
            string unsaveData = "";
            List<String[]> lst = new List<string[]>();
            bool fileData = false;
            // --- sum data with old data and save to file
            for (int i = 0; i < count; i++)
            {
                string DateTimeNow = (string)TimeValue[i];
                DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.IndexOf(' '));
                if (!dayMode) // cut dateTime like 2010/03/01 10:10 as 2010/03/01 10:xx otherwish on Day Mode
                    DateTimeNow = DateTimeNow.Substring(0, DateTimeNow.LastIndexOf('/'));
                DateTimeNow = DateTimeNow.Replace('/', '_');
                // --- get save name
                string savePath = Path.GetFullPath("./" + logInfo.http);
                if (!Directory.Exists(savePath + "/" + DateTimeNow))
                    Directory.CreateDirectory(savePath + "/" + DateTimeNow);
                string fname = logInfo.inst + "_" + logInfo.name;
                fname = fname.Replace('/', '_');
                fname = fname.Replace('\\', '_');
                string savedPath = savePath + "/" + DateTimeNow + "/" + fname + ".csv";
                // When the target file changes, the pending rows of the previous file are written
                // before the new file's stored rows are loaded. Without this step those rows would
                // be replaced and lost.
                if (savedPath != path)
                {
                    if (fileData)
                        WriteFileTV(path, lst, unsaveData, logInfo);
                    fileData = false;
                    path = savedPath;
                    unsaveData = DateTimeNow;
                    lst = ReadFileTV(savedPath);
                }
                // The fallback year 1000 lets any parseable time be added to an empty file.
                // lastTime is read again on each pass, so times must also rise within one batch. A
                // duplicate or older time is dropped.
                string lastTime = lst.Count > 0 ? lst[lst.Count - 1][0] : "1000/01/01 00:00";
                string time = dtToShortString((string)TimeValue[i]);
                if (time == null)
                    continue;
                if (DateTimeCompare(time, lastTime))
                {
                    lst.Add(new string[] { time, (string)Value[i] });
                    fileData = true;
                }
            }
            // Writes the last batch, which the loop flushes only on a change of target.
            if (fileData)
                WriteFileTV(path, lst, unsaveData, logInfo);
        }
    }
}
