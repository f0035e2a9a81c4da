/*
 * Reads config.xml from the working directory and, for each Log entry in document order, moves the
 * folder named by its position and name into the folder given by its httpd attribute.
 */
using System;
using System.IO;
using System.Xml;

namespace PackOldVersion
{
    class Program
    {
        static void Main(string[] args)
        {
            string fullPath = Path.GetFullPath(@"./");

            Console.WriteLine("Read config.xml...");
            fullPath += @"/config.xml";

            // Without the config file nothing is moved; the program waits for a key and exits.
            if (File.Exists(fullPath) == false)
            {
                Console.WriteLine("config.xml not found !!");
                Console.ReadKey();
                return;
            }

            XmlDocument xDocument = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xDocument.XmlResolver = null;
            xDocument.Load(fullPath);
            XmlElement root = xDocument.DocumentElement;
            // Only Log elements that are direct children of the root are matched.
            XmlNodeList nodes = root.SelectNodes("Log");

            int idx = 0;
            foreach (XmlNode node in nodes)
            {
                XmlElement element = (XmlElement)node;

                string httpd = element.GetAttribute("httpd");
                string cur_path = element.GetAttribute("name");
                // For example, the third Log with name "web" and httpd "srv" moves "2_web" to
                // "srv/web".
                string old_path = idx.ToString() + "_" + cur_path;
                // The index advances for every Log element, even when its folder is missing, so
                // numbering follows document order.
                idx++;
                string to_path = httpd + "/" + cur_path;
                Console.WriteLine("[" + old_path + "] To [" + to_path + "]");

                if (Directory.Exists(old_path) == true)
                {
                    // The httpd folder must exist before the move, because Directory.Move does not
                    // create missing parent folders.
                    if (Directory.Exists(httpd) == false)
                        Directory.CreateDirectory(httpd);
                    // If the destination already exists, Move throws; that exception is not
                    // caught, so the run ends and earlier moves stay done.
                    Directory.Move(old_path, to_path);
                }
                else
                {
                    Console.WriteLine(old_path + " not found !!");
                }
            }

            Console.WriteLine("Finish");
            Console.WriteLine("Press Any Key...");
            Console.ReadKey();
        }
    }
}
