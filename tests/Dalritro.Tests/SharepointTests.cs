using System;
using System.Collections;
using System.IO;
using Xunit;

namespace Dalritro.Tests
{
    public class SharepointTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid().ToString("N"));
        readonly StandIn portal;
        readonly string site;
        readonly Common common = new Common();

        public SharepointTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "quarterly.txt"), "The budget for winter is approved.");
            File.WriteAllText(Path.Combine(folder, "budget-plan.txt"), "Numbers for next year.");
            File.WriteAllText(Path.Combine(folder, "holiday.txt"), "Beach and sun.");
            portal = new StandIn("SharePoint", "\"" + folder + "\"");
            site = "http://127.0.0.1:" + portal.Port + "/";
        }

        public void Dispose()
        {
            portal.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SearchReturnsTheFilesHoldingThePhrase()
        {
            string results = new Sharepoint().searchSharepoint("", "", site, "<phrase>budget winter</phrase><title></title>");

            ArrayList hits = common.getElementsByTagName(results, "result", "", "");
            Assert.Equal(2, hits.Count);
            // Ordinal sorting puts budget-plan before quarterly, and holiday is excluded.
            Assert.Equal("budget-plan", common.getElementByTagName((string)hits[0], "SYSTEM.ITEMNAME", "", ""));
            Assert.Equal("quarterly", common.getElementByTagName((string)hits[1], "SYSTEM.ITEMNAME", "", ""));
            string quarterly = (string)hits[1];
            Assert.Equal(site + "quarterly.txt", common.getElementByTagName(quarterly, "SYSTEM.ITEMURL", "", ""));
            Assert.Equal(site + "quarterly.txt", common.getElementByTagName(quarterly, "SYSTEM.ITEMPATHDISPLAY", "", ""));
            // 34 is the byte length of "The budget for winter is approved." as WriteAllText writes
            // it: UTF-8 with no BOM and all ASCII.
            Assert.Equal("34", common.getElementByTagName(quarterly, "SYSTEM.SIZE", "", ""));
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), common.getElementByTagName(quarterly, "SYSTEM.DATEMODIFIED", "", ""));
        }

        [Fact]
        public void TitleNarrowsTheSearch()
        {
            // The title condition drops quarterly, whose title lacks "plan", and leaves
            // budget-plan alone.
            string results = new Sharepoint().searchSharepoint("", "", site, "<phrase>budget</phrase><title>plan</title>");

            ArrayList hits = common.getElementsByTagName(results, "result", "", "");
            Assert.Single(hits);
            Assert.Equal("budget-plan", common.getElementByTagName((string)hits[0], "SYSTEM.ITEMNAME", "", ""));
        }

        [Fact]
        public void BlankUriGivesNoResults()
        {
            Assert.Equal("", new Sharepoint().searchSharepoint("", "", "", "<phrase>budget</phrase>"));
        }

        [Fact]
        public void DownloadWritesTheFileIntoTheDataFolder()
        {
            string path = new Sharepoint().getSharePointFile(site + "budget-plan.txt", "", "");

            Assert.EndsWith("budget-plan.txt", path);
            Assert.Equal("Numbers for next year.", File.ReadAllText(Path.Combine(StandIn.DataFolder, "budget-plan.txt")));
            Assert.Equal("", new Sharepoint().getSharePointFile(site, "", ""));
        }
    }
}
