/*
 * Builds a throwaway message store of folders and plain-text .msg files, points OUTLOOK_STORE at
 * it, and checks saveEmail. A message found by subject and received time is expected to be written
 * to the data folder as HTML, and a named attachment copied there. Further cases cover a reply, a
 * message under Public Folders and unknown items, and clearing the variable must make saveEmail
 * give an empty path. Dispose clears the variable and deletes the store, so every test gets a
 * fresh one.
 */
using System;
using System.IO;
using Xunit;

namespace Dalritro.Tests
{
    public class OutlookConnectorTests : IDisposable
    {
        readonly string store = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The received time uses the current culture's default format and is appended to the
        /// details string after the ---GALDEVEL--- separator.
        /// </summary>
        readonly string received = new DateTime(2026, 12, 1, 10, 0, 0).ToString();

        public OutlookConnectorTests()
        {
            string projects = Path.Combine(store, "Inbox", "Projects");
            Directory.CreateDirectory(projects);
            string archived = Path.Combine(store, "Public Folders", "Archives", "Projects");
            Directory.CreateDirectory(archived);
            // The archived message has its own subject, so only the Archives test can find it.
            // That test asks for Mailbox/Archives while the file sits under Public
            // Folders/Archives.
            File.WriteAllText(Path.Combine(archived, "1.msg"), "Subject: Old plan\nReceived: 2026-11-03 08:00:00\n\nArchived.\n");
            // Header lines, a blank line, then the body. The body holds <, > and & so the HTML
            // escaping can be checked.
            File.WriteAllText(Path.Combine(projects, "1.msg"),
                "Subject: Quarterly report\nReceived: 2026-12-01 10:00:00\nAttachment: budget.csv\n\nFigures <attached> & checked.\n");
            File.WriteAllText(Path.Combine(projects, "budget.csv"), "item,cost\nbolts,12\n");
            File.WriteAllText(Path.Combine(projects, "2.msg"),
                "Subject: RE: Holiday plans\nReceived: 2026-12-02 09:30:00\n\nFine by me.\n");
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", store);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", null);
            Directory.Delete(store, true);
        }

        static string Saved(string name)
        {
            return File.ReadAllText(Path.Combine(StandIn.DataFolder, name));
        }

        [Fact]
        public void MessageFoundBySubjectAndTimeIsSavedAsHtml()
        {
            string path = new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/Quarterly report---GALDEVEL---" + received);

            Assert.EndsWith("emailmessage.html", path);
            Assert.Contains("<h1>Quarterly report</h1>", Saved("emailmessage.html"));
            Assert.Contains("Figures &lt;attached&gt; &amp; checked.", Saved("emailmessage.html"));
        }

        [Fact]
        public void NamedAttachmentIsSaved()
        {
            // A " : name" suffix on the subject asks for an attachment. The name is given in other
            // case than the stored budget.csv, and the file is expected to be saved under its
            // stored name.
            string path = new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/Quarterly report : BUDGET.csv---GALDEVEL---" + received);

            Assert.EndsWith("budget.csv", path);
            // The attachment is copied byte for byte, so its \n line endings stay as written.
            Assert.Equal("item,cost\nbolts,12\n", Saved("budget.csv"));
        }

        [Fact]
        public void ReplyMissedByFindIsFoundByTheScan()
        {
            string time = new DateTime(2026, 12, 2, 9, 30, 0).ToString();
            string path = new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/RE: Holiday plans---GALDEVEL---" + time);

            Assert.EndsWith("emailmessage.html", path);
            Assert.Contains("<h1>RE: Holiday plans</h1>", Saved("emailmessage.html"));
        }

        [Fact]
        public void ArchivedMessageIsFoundInItsSubfolder()
        {
            string time = new DateTime(2026, 11, 3, 8, 0, 0).ToString();
            string path = new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Archives/Projects/?id/Old plan---GALDEVEL---" + time);

            Assert.EndsWith("emailmessage.html", path);
            Assert.Contains("<h1>Old plan</h1>", Saved("emailmessage.html"));
        }

        [Fact]
        public void UnknownMessageOrAttachmentGivesNoPath()
        {
            Assert.Equal("", new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/Minutes---GALDEVEL---" + received));
            // The first misses on subject and the second on attachment name, and both must give an
            // empty string rather than an exception.
            Assert.Equal("", new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/Quarterly report : plan.doc---GALDEVEL---" + received));
        }

        [Fact]
        public void WithoutOutlookNothingIsSaved()
        {
            // Clearing the variable inside the test stands in for a machine without the store.
            // Dispose clears it again without harm.
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", null);

            Assert.Equal("", new OutlookConnector().saveEmail("mapi://{store}/Mailbox/Inbox/Projects/?id/Quarterly report---GALDEVEL---" + received));
        }
    }
}
