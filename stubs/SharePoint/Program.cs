// Stand-in for a SharePoint portal, which is not rebuilt here. It serves one folder of documents on
// 127.0.0.1, on the port given on its command line:
//   GET  /<file name>             the file's bytes, or 404 when it is absent
//   POST /_vti_bin/search.asmx    the search service's Query (SOAP 1.1, urn:Microsoft.Search): the
//                                 QueryText's conditions are evaluated on each file of the folder.
//     CONTAINS (title, '...')                holds when the title (the file name less its extension)
//                                            contains the text
//     FREETEXT(DEFAULTPROPERTIES,'"..."')    holds when every word of the text occurs in the title or
//                                            in the file's text
//   Case is ignored, doubled quotes are undone, AND binds before OR.
// Usage: mono SharePoint.exe PORT FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace SharePoint
{
    static class Program
    {
        static string folder;
        static string site;

        static void Main(string[] args)
        {
            folder = args[1];
            site = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(site);
            listener.Start();
            Console.WriteLine("SharePoint stand-in serving " + Path.GetFullPath(folder) + " on " + site);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        static void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            byte[] body;
            if (context.Request.HttpMethod == "POST")
            {
                XmlDocument envelope = new XmlDocument();
                envelope.Load(context.Request.InputStream);
                string packet = Query(envelope.GetElementsByTagName("queryXml", "urn:Microsoft.Search")[0].InnerText);
                body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<QueryResponse xmlns=\"urn:Microsoft.Search\"><QueryResult>" + SecurityElement.Escape(packet) +
                    "</QueryResult></QueryResponse></soap:Body></soap:Envelope>");
                response.ContentType = "text/xml; charset=utf-8";
            }
            else
            {
                // Only the last segment of the path is used, so every URL maps into the one flat
                // folder and any directories in it are dropped, whereas a real portal resolves the
                // full site and library path.
                string file = Path.Combine(folder, Path.GetFileName(Uri.UnescapeDataString(context.Request.Url.AbsolutePath)));
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                    return;
                }
                body = File.ReadAllBytes(file);
            }
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>Answers a query packet with a response packet.</summary>
        static string Query(string queryPacket)
        {
            XmlDocument packet = new XmlDocument();
            packet.LoadXml(queryPacket);
            string text = packet.GetElementsByTagName("QueryText")[0].InnerText;
            int startAt = int.Parse(packet.GetElementsByTagName("StartAt")[0].InnerText);
            int count = int.Parse(packet.GetElementsByTagName("Count")[0].InnerText);

            // Each inner list is a run of conditions joined by AND; the lists are joined by OR.
            List<List<Match>> alternatives = new List<List<Match>> { new List<Match>() };
            int where = text.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase);
            foreach (Match token in Regex.Matches(where < 0 ? "" : text.Substring(where),
                @"(CONTAINS|FREETEXT)\s*\(\s*(\w+)\s*,\s*'((?:[^']|'')*)'\s*\)|\b(AND|OR)\b", RegexOptions.IgnoreCase))
            {
                if (token.Groups[4].Value.ToUpper() == "OR")
                {
                    alternatives.Add(new List<Match>());
                }
                else if (token.Groups[1].Success)
                {
                    alternatives[alternatives.Count - 1].Add(token);
                }
            }
            if (alternatives.TrueForAll(conditions => conditions.Count == 0))
            {
                return "<ResponsePacket xmlns=\"urn:Microsoft.Search.Response\"><Response>" +
                    "<Status>ERROR_BAD_QUERY</Status></Response></ResponsePacket>";
            }

            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, string.CompareOrdinal);
            List<string> hits = new List<string>();
            foreach (string file in files)
            {
                if (alternatives.Exists(conditions => conditions.Count > 0 && conditions.TrueForAll(condition => Holds(condition, file))))
                {
                    hits.Add(file);
                }
            }

            StringBuilder results = new StringBuilder();
            int returned = 0;
            for (int i = startAt - 1; i >= 0 && i < hits.Count && returned < count; i++, returned++)
            {
                FileInfo info = new FileInfo(hits[i]);
                // Whatever columns the query's SELECT names, the stub always returns these same
                // four properties, in ordinal file-name order. A real portal returns the columns
                // the query selects.
                results.Append("<Document><Properties>" +
                    Property("Title", "string", Path.GetFileNameWithoutExtension(info.Name)) +
                    Property("Path", "string", site + Uri.EscapeDataString(info.Name)) +
                    Property("Write", "dateTime", info.LastWriteTime.ToString("s")) +
                    Property("Size", "int64", info.Length.ToString()) +
                    "</Properties></Document>");
            }
            return "<ResponsePacket xmlns=\"urn:Microsoft.Search.Response\"><Response><Range>" +
                "<StartAt>" + startAt + "</StartAt><Count>" + returned + "</Count>" +
                "<TotalAvailable>" + hits.Count + "</TotalAvailable><Results>" + results +
                "</Results></Range><Status>SUCCESS</Status></Response></ResponsePacket>";
        }

        static bool Holds(Match condition, string file)
        {
            string title = Path.GetFileNameWithoutExtension(file).ToLower();
            string value = condition.Groups[3].Value.Replace("''", "'").ToLower();
            if (condition.Groups[1].Value.ToUpper() == "CONTAINS")
            {
                return title.Contains(value);
            }
            string content = File.ReadAllText(file).ToLower();
            foreach (string word in value.Trim('"').Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!title.Contains(word) && !content.Contains(word))
                {
                    return false;
                }
            }
            return true;
        }

        static string Property(string name, string type, string value)
        {
            return "<Property><Name>" + name + "</Name><Type>" + type + "</Type><Value>" +
                SecurityElement.Escape(value) + "</Value></Property>";
        }
    }
}
