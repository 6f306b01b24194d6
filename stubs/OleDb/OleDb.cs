// Stand-in for OLE DB: Mono has no OLE DB providers, so these types hand every query on to SQLite
// through Mono.Data.Sqlite. The connection string's Provider part is dropped and its Data Source
// names the SQLite file, e.g. "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/tmp/parts.db".
// Only the members that Dalritro.OLEDB calls are here.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            List<string> parts = new List<string>();
            foreach (string part in connectionString.Split(';'))
            {
                if (part.Trim() != "" && !part.Trim().StartsWith("Provider", StringComparison.OrdinalIgnoreCase))
                {
                    parts.Add(part);
                }
            }
            sqlite = new SqliteConnection(string.Join(";", parts));
        }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }
    }

    public class OleDbCommand
    {
        private readonly SqliteCommand command;

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            command = new SqliteCommand(commandText, connection.sqlite);
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(command.ExecuteReader());
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public int FieldCount
        {
            get { return reader.FieldCount; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public string GetName(int ordinal)
        {
            return reader.GetName(ordinal);
        }

        public object GetValue(int ordinal)
        {
            return reader.GetValue(ordinal);
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
