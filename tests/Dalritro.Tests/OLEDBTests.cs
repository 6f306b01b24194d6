using System.Collections;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace Dalritro.Tests
{
    public class OLEDBTests
    {
        readonly string connection;
        const string Sql = "SELECT name, note FROM parts ORDER BY rowid";

        public OLEDBTests()
        {
            string file = Path.GetTempFileName();
            connection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file;
            using (SqliteConnection sqlite = new SqliteConnection("Data Source=" + file))
            {
                sqlite.Open();
                new SqliteCommand("CREATE TABLE parts (name TEXT, note TEXT)", sqlite).ExecuteNonQuery();
                // The first note holds <, & and double quotes, which select escapes. The second
                // holds a non-ASCII character for toUTF8, and the third is empty.
                string[,] rows = { { "bolt", "a < b & \"c\"" }, { "nut", "café" }, { "gear", "" } };
                for (int i = 0; i < rows.GetLength(0); i++)
                {
                    SqliteCommand insert = new SqliteCommand("INSERT INTO parts (name, note) VALUES (@name, @note)", sqlite);
                    insert.Parameters.AddWithValue("@name", rows[i, 0]);
                    insert.Parameters.AddWithValue("@note", rows[i, 1]);
                    insert.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void SelectReturnsAtMostCountItemsEscaped()
        {
            // A count of 2 against 3 rows, so the gear row must be cut off.
            ArrayList items = new OLEDB().select(connection, Sql, 2);

            Assert.Equal(2, items.Count);
            Assert.Contains("<name>bolt</name>", (string)items[0]);
            Assert.Contains("<note>a &lt; b &amp; &quot;c&quot;</note>", (string)items[0]);
            Assert.Contains("<name>nut</name>", (string)items[1]);
            Assert.Contains("<note>caf&#233;</note>", (string)items[1]);
        }

        [Fact]
        public void DataMapRenamesAColumn()
        {
            OLEDB oledb = new OLEDB(connection, Sql);
            oledb.setCount(10);
            // Each map element's name is a column and its text is the new element name, so the
            // name column comes out as <part>.
            oledb.setDataMap("<name>part</name>");

            oledb.select();

            Assert.Equal(3, new Common().getElementsByTagName(oledb.getResult(), "item", "", "").Count);
            Assert.Contains("<part>gear</part>", oledb.getResult());
            Assert.DoesNotContain("<name>", oledb.getResult());
        }

        [Fact]
        public void FailedQueryGivesAnEmptyResult()
        {
            Assert.Empty(new OLEDB().select(connection, "SELECT name FROM missing", 5));
            // Both forms swallow the error from the missing table, since select catches any
            // exception and sets an empty result.
            Assert.Equal("", new OLEDB().select(connection, "SELECT name FROM missing"));
        }
    }
}
