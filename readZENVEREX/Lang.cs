/*
 * Supplies the UI language code and its matching resource set, plus a small display/value pair
 * type. GetLang reads the lang attribute of the root element of config.xml in the current
 * directory once, caches it, and falls back to "en-US". Rm builds its ResourceManager from that
 * code on first use, so the language cannot change after the first access.
 */
using System.IO;
using System.Resources;
using System.Xml;

namespace readZENVEREX
{
    public class Lang
    {
        static ResourceManager rm = null;
        static string lang = null;

        public static ResourceManager Rm
        {
            get
            {
                // The base name is built from the language code, e.g. "readZENVEREX.Resources.en-US",
                // so each language needs a matching resource set.
                if (rm == null)
                    rm = new ResourceManager("readZENVEREX.Resources." + GetLang, typeof(Lang).Assembly);
                return rm;
            }
        }

        public static string GetLang
        {
            get
            {
                // Load sits outside the try, so an unreadable or malformed config.xml throws to
                // the caller instead of falling back to "en-US".
                if (lang == null) {
                    if (File.Exists("./config.xml")) {
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.Load("./config.xml");
                        try {
                            XmlElement xmlelem = xmldoc.DocumentElement;
                            if ( xmlelem.HasAttribute("lang"))
                                lang=xmlelem.GetAttribute("lang");
                            else
                                lang="en-US";
                        } catch {
                            lang = "en-US";
                        }
                    } else {
                        lang = "en-US";
                    }

                }
                return lang ;
            }
        
        }

        public string Display { get; set; }
        public string Value { get; set; }

        public Lang(string display, string value)
        {
            Display = display;
            Value = value;
        }

        /// <summary>
        /// Anything that renders a Lang as text shows Display, not Value.
        /// </summary>
        public override string ToString()
        {
            return Display;
        }
    }
}
