// Stand-in for Outlook (Microsoft.Office.Interop.Outlook): there is no COM under Mono and the real
// interop package is not to be had, so these types read a mail store folder instead of Outlook.
// Only the types and members that Dalritro.OutlookConnector calls are here.
//
// Layout of the store, the folder named by the environment variable OUTLOOK_STORE:
//   Inbox/               the Inbox (GetDefaultFolder(olFolderInbox))
//   Public Folders/      all public folders (GetDefaultFolder(olPublicFoldersAllPublicFolders))
//   any subfolder of these is a mail folder, and so on down.
// A message is a text file ending in .msg inside a mail folder:
//   Subject: Quarterly report
//   Received: 2026-12-01 10:00:00
//   Attachment: budget.csv          (one line for each attachment, a file beside the message)
//   (a blank line, then the body)
// With OUTLOOK_STORE unset or not a folder, new Application() throws, as it does without Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Mimics the Outlook object model over a folder tree: Application opens the store folder,
    /// NameSpace and MAPIFolder map Outlook folders to directories, and Items, MailItem and
    /// Attachments read the .msg text files found in them.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderInbox = 6,
        olPublicFoldersAllPublicFolders = 18
    }

    public enum OlSaveAsType
    {
        olHTML = 5
    }

    public class Application
    {
        private readonly NameSpace session;

        public Application()
        {
            string store = Environment.GetEnvironmentVariable("OUTLOOK_STORE");
            if (string.IsNullOrEmpty(store) || !Directory.Exists(store))
            {
                throw new COMException("Outlook is not available: OUTLOOK_STORE names no mail store folder.");
            }
            session = new NameSpace(new MAPIFolder(store));
        }

        /// <summary>
        /// The type argument is ignored here, while Outlook accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string type)
        {
            return session;
        }

        public Explorer ActiveExplorer()
        {
            return new Explorer(session);
        }
    }

    public class Explorer
    {
        internal Explorer(NameSpace session)
        {
            Session = session;
        }

        public NameSpace Session { get; private set; }
    }

    public class NameSpace
    {
        private readonly MAPIFolder store;

        internal NameSpace(MAPIFolder store)
        {
            this.store = store;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Outlook logs on to the given or default profile.
        /// </summary>
        public void Logon(object profile, object password, object showDialog, object newSession)
        {
        }

        /// <summary>The stores of the session: here the one store folder.</summary>
        public Folders Folders
        {
            get { return new Folders(new List<MAPIFolder> { store }); }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            return store.Folders[folder == OlDefaultFolders.olFolderInbox ? "Inbox" : "Public Folders"];
        }
    }

    public class MAPIFolder
    {
        private readonly string path;

        internal MAPIFolder(string path)
        {
            this.path = path;
        }

        public Folders Folders
        {
            get
            {
                List<MAPIFolder> folders = new List<MAPIFolder>();
                foreach (string folder in Directory.GetDirectories(path))
                {
                    folders.Add(new MAPIFolder(folder));
                }
                return new Folders(folders);
            }
        }

        public Items Items
        {
            get
            {
                string[] files = Directory.GetFiles(path, "*.msg");
                Array.Sort(files, string.CompareOrdinal);
                List<MailItem> items = new List<MailItem>();
                foreach (string file in files)
                {
                    items.Add(new MailItem(file));
                }
                return new Items(items);
            }
        }

        internal string Name
        {
            get { return Path.GetFileName(path); }
        }
    }

    public class Folders
    {
        private readonly List<MAPIFolder> folders;

        internal Folders(List<MAPIFolder> folders)
        {
            this.folders = folders;
        }

        public MAPIFolder this[object name]
        {
            // Only names are matched here, while Outlook also takes a 1-based number, which this
            // stub compares as text against folder names.
            get
            {
                foreach (MAPIFolder folder in folders)
                {
                    if (string.Equals(folder.Name, Convert.ToString(name), StringComparison.OrdinalIgnoreCase))
                    {
                        return folder;
                    }
                }
                throw new COMException("The attempted operation failed. An object could not be found.");
            }
        }

        public MAPIFolder GetFirst()
        {
            return folders.Count > 0 ? folders[0] : null;
        }
    }

    public class Items : IEnumerable
    {
        private readonly List<MailItem> items;
        private string subject;
        private int position;

        internal Items(List<MailItem> items)
        {
            this.items = items;
        }

        /// <summary>Takes a filter of the form [Subject] = 'text', with single quotes doubled.</summary>
        public object Find(string filter)
        {
            Match match = Regex.Match(filter, @"^\s*\[Subject\]\s*=\s*'(.*)'\s*$");
            if (!match.Success)
            {
                throw new COMException("Cannot parse condition: " + filter);
            }
            subject = match.Groups[1].Value.Replace("''", "'");
            position = -1;
            return FindNext();
        }

        public object FindNext()
        {
            while (subject != null && ++position < items.Count)
            {
                if (items[position].Subject == subject)
                {
                    return items[position];
                }
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class MailItem
    {
        private readonly string body = "";

        internal MailItem(string file)
        {
            List<Attachment> attachments = new List<Attachment>();
            string[] lines = File.ReadAllLines(file);
            int line = 0;
            for (; line < lines.Length && lines[line] != ""; line++)
            {
                int colon = lines[line].IndexOf(':');
                string name = colon > 0 ? lines[line].Substring(0, colon).Trim() : "";
                string value = colon > 0 ? lines[line].Substring(colon + 1).Trim() : "";
                if (name == "Subject")
                {
                    Subject = value;
                }
                else if (name == "Received")
                {
                    ReceivedTime = DateTime.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (name == "Attachment")
                {
                    attachments.Add(new Attachment(Path.Combine(Path.GetDirectoryName(file), value)));
                }
            }
            if (line < lines.Length)
            {
                body = string.Join(Environment.NewLine, lines, line + 1, lines.Length - line - 1);
            }
            Attachments = new Attachments(attachments);
        }

        public string Subject { get; private set; }

        public DateTime ReceivedTime { get; private set; }

        public Attachments Attachments { get; private set; }

        /// <summary>Writes the message as an HTML page: subject, received time and body.</summary>
        public void SaveAs(string path, OlSaveAsType type)
        {
            // The type argument is ignored, so every call writes HTML, while Outlook also saves in
            // other formats such as plain text or .msg.
            File.WriteAllText(path, "<html><head><title>" + Escape(Subject) + "</title></head><body>\r\n" +
                "<h1>" + Escape(Subject) + "</h1>\r\n" +
                "<p>Received: " + Escape(Convert.ToString(ReceivedTime)) + "</p>\r\n" +
                "<pre>" + Escape(body) + "</pre>\r\n</body></html>\r\n");
        }

        private static string Escape(string text)
        {
            return (text ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }

    public class Attachments
    {
        private readonly List<Attachment> attachments;

        internal Attachments(List<Attachment> attachments)
        {
            this.attachments = attachments;
        }

        public int Count
        {
            get { return attachments.Count; }
        }

        /// <summary>Outlook's collections are 1-based.</summary>
        public Attachment this[object index]
        {
            get { return attachments[Convert.ToInt32(index) - 1]; }
        }
    }

    public class Attachment
    {
        private readonly string file;

        internal Attachment(string file)
        {
            this.file = file;
        }

        public string FileName
        {
            get { return Path.GetFileName(file); }
        }

        public void SaveAsFile(string path)
        {
            File.Copy(file, path, true);
        }
    }
}
