using System;
using System.Data.OleDb;
using System.Text;

namespace Dalritro
{
    public partial class OLEDB
    {
        /// <summary>
        /// Runs getSql() over getConnection() and sets the result to one "item" element per row, at
        /// most getCount() rows. Each column becomes an element named by the column, or by the data
        /// map's element of that name when there is one. A failed connection or query leaves the
        /// result empty.
        /// </summary>
        public void select()
        {
            if (common == null)
            {
                common = new Common();
            }
            StringBuilder sb = new StringBuilder();
            try
            {
                OleDbConnection oleConnection = new OleDbConnection(getConnection());
                oleConnection.Open();
                try
                {
                    OleDbDataReader reader = new OleDbCommand(getSql(), oleConnection).ExecuteReader();
                    for (int row = 0; row < getCount() && reader.Read(); row++)
                    {
                        sb.Append("<item>\r\n");
                        for (int column = 0; column < reader.FieldCount; column++)
                        {
                            string name = reader.GetName(column);
                            string mapped = common.getElementByTagName(getDataMap(), name, "", "");
                            if (mapped != "")
                            {
                                name = mapped;
                            }

                            // Ampersand first, as Sharepoint escapes its values.
                            string value = Convert.ToString(reader.GetValue(column));
                            value = value.Replace("&", "&amp;");
                            value = value.Replace("\"", "&quot;");
                            value = value.Replace("'", "&apos;");
                            value = value.Replace(">", "&gt;");
                            value = value.Replace("<", "&lt;");

                            sb.Append("<" + name + ">" + common.toUTF8(value) + "</" + name + ">\r\n");
                        }
                        sb.Append("</item>\r\n");
                    }
                    reader.Close();
                }
                finally
                {
                    oleConnection.Close();
                }
                setResult(sb.ToString());
            }
            catch (Exception)
            {
                setResult("");
            }
        }
    }
}
