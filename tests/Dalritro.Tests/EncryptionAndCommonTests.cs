/*
 * Pins down the behaviour of the Encryption and Common helpers. It covers round trips of file and
 * name encryption and the message returned for text that has no passphrase. It also covers how the
 * string-based XML readers pick elements, attributes and nested content, and how toUTF8 writes
 * characters as numeric entities.
 */
using System.Collections;
using System.IO;
using Xunit;

namespace Dalritro.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void FileEncryptedInPlaceDecryptsToTheSameText()
        {
            string path = Path.GetTempFileName();
            string text = "<Dalritro>\r\n\t<searchyourdesktop>\r\n\t\t<pin>1234</pin>\r\n\t</searchyourdesktop>\r\n</Dalritro>";
            File.WriteAllText(path, text);
            Encryption encryption = new Encryption();

            // With true, the argument is a file path. The file is rewritten with the cipher text,
            // and the same text is returned.
            string cipherText = encryption.encrypt(path, true);

            Assert.Equal(cipherText, File.ReadAllText(path));
            Assert.DoesNotContain("1234", cipherText);
            Assert.Equal(text, encryption.decrypt(path, true));
            File.Delete(path);
        }

        [Fact]
        public void NameRoundTrips()
        {
            Encryption encryption = new Encryption();
            string cipherName = encryption.encryptname("WORKSTATION-7");

            Assert.NotEqual("WORKSTATION-7", cipherName);
            Assert.Equal("WORKSTATION-7", encryption.decryptname(cipherName));
        }

        [Fact]
        public void TextWithoutPassphraseIsNotDecrypted()
        {
            // With false, the argument is the text itself. Text without the passphrase comes back
            // as this message rather than as an exception.
            Assert.Equal("Passphrase cannot be located. String has not been decrypted",
                new Encryption().decrypt("<Dalritro><pin>1234</pin></Dalritro>", false));
        }
    }

    public class CommonTests
    {
        readonly Common common = new Common();

        [Fact]
        public void GetElementByTagNameGivesTheFirstValueOrEmpty()
        {
            // A search for item must not match <items>, and the first of the two item elements
            // wins.
            string xml = "<results><count>2</count><item>one</item><items>no</items><item>two</item></results>";

            Assert.Equal("one", common.getElementByTagName(xml, "item", "", ""));
            Assert.Equal("", common.getElementByTagName(xml, "title", "", ""));
        }

        [Fact]
        public void GetElementsByTagNameReturnsEachOfNeighbouringElements()
        {
            ArrayList values = common.getElementsByTagName("<doc><file id=\"1\" /><file id=\"2\" /><file id='3'>x</file></doc>", "file", "", "");

            // For a self-closing element, the value runs from after the name and its space up to
            // "/>", attributes included. For an element with content, it runs up to the closing
            // tag, so the ">" after the attributes stays in.
            Assert.Equal(new object[] { "id=\"1\" ", "id=\"2\" ", "id='3'>x" }, values.ToArray());
        }

        [Fact]
        public void AttributeFilterKeepsNestedChildElements()
        {
            string xml = "<doc><row id=\"4\">no</row><row id=\"5\"><b>x</b> and <br/>y</row></doc>";

            // With an attribute name and value, only the row carrying that value matches, and its
            // inner markup is kept whole, including the self-closing <br/>. With an empty value,
            // every row matches.
            Assert.Equal("<b>x</b> and <br/>y", common.getElementByTagName(xml, "row", "id", "5"));
            Assert.Equal(new object[] { "no", "<b>x</b> and <br/>y" }, common.getElementsByTagName(xml, "row", "id", "").ToArray());
        }

        [Fact]
        public void GetAttributeValuesReadsEachElementsAttribute()
        {
            ArrayList values = common.getAttributeValues("<doc><file id=\"5\" /><file id='7'>x</file></doc>", "file", "id");

            Assert.Equal(new object[] { "5", "7" }, values.ToArray());
        }

        [Fact]
        public void ToUTF8WritesListedCharactersAsEntities()
        {
            // Non-ASCII characters become decimal entities (233 for é, 8364 for €), while an
            // existing &amp; and markup pass through unchanged.
            Assert.Equal("caf&#233; &#8364;5 &amp; <b>", common.toUTF8("café €5 &amp; <b>"));
        }
    }
}
