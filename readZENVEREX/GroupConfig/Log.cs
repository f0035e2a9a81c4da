using System.Xml;

namespace readZENVEREX.GroupConfig
{
    /// <summary>
    /// One trend log of a group: its controller host, trendlog instance and name. Two logs are the
    /// same log when host and instance match; the name is only the label.
    /// </summary>
    public class Log
    {
        public string name;
        public string http;
        public string inst;

        /// <summary>
        /// The time column that leads every group file; its fields are that column's cells in the
        /// three header rows (host, instance, name).
        /// </summary>
        public static readonly Log TimeLog = new Log() { http = "Http", inst = "Inst", name = "Time" };

        /// <summary>Reads a &lt;Log name http inst&gt; element of GroupConfig.xml.</summary>
        public static Log Parse(XmlElement xeLog)
        {
            return new Log()
            {
                name = xeLog.GetAttribute("name"),
                http = xeLog.GetAttribute("http"),
                inst = xeLog.GetAttribute("inst")
            };
        }

        public override bool Equals(object obj)
        {
            Log l = obj as Log;
            return l != null && l.http == http && l.inst == inst;
        }

        public override int GetHashCode()
        {
            return (http + "/" + inst).GetHashCode();
        }
    }
}
