using System;
using System.Collections.Generic;

namespace readZENVEREX.GroupConfig
{
    /// <summary>
    /// Holds the readings of the grouped logs during one recording run: InitGroup names the logs,
    /// makeXml hands on every row it writes, and SaveGroupData lays them out one row per time.
    /// </summary>
    public static class Group
    {
        static Dictionary<Log, Dictionary<string, string>> datas = new Dictionary<Log, Dictionary<string, string>>();

        public static void Initialize(Log[] logs)
        {
            datas.Clear();
            foreach (Log l in logs) datas[l] = new Dictionary<string, string>();
        }

        /// <summary>Readings of a log that was not initialized are ignored.</summary>
        public static void SetAll(Log log, string time, string value)
        {
            Dictionary<string, string> data;
            if (datas.TryGetValue(log, out data)) data[time] = value;
        }

        /// <summary>
        /// One row per time held for any of the logs, oldest first ("yyyy/MM/dd HH:mm" sorts in
        /// time order). row[0] is the time, the place of TimeLog in logs; row[k] is the value of
        /// logs[k] at that time, or "" where it has none.
        /// </summary>
        public static List<string[]> GetData(Log[] logs)
        {
            SortedSet<string> times = new SortedSet<string>(StringComparer.Ordinal);
            Dictionary<string, string> data;
            foreach (Log l in logs)
                if (datas.TryGetValue(l, out data)) times.UnionWith(data.Keys);
            List<string[]> rows = new List<string[]>();
            foreach (string time in times)
            {
                string[] row = new string[logs.Length];
                row[0] = time;
                for (int k = 1; k < logs.Length; k++)
                {
                    string value;
                    row[k] = datas.TryGetValue(logs[k], out data) && data.TryGetValue(time, out value) ? value : "";
                }
                rows.Add(row);
            }
            return rows;
        }

        public static void Dispose()
        {
            datas.Clear();
        }
    }
}
