// Replacement for the Jet/Access engine behind System.Data.OleDb, which does not exist here (and
// Mono's own OleDb throws on Open). This file is compiled into the program, so its types take
// precedence over Mono's of the same names (the compiler only warns, CS0436). The work is handed
// on to SQLite through Mono.Data.Sqlite: Tasks.mdb is a SQLite file. Only the members the
// program calls are here.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly SqliteConnection sqliteConnection;

        /// <summary>Only Data Source is used; the provider and the database password are not.</summary>
        public OleDbConnection(string connectionString)
        {
            string sDataSource = "";
            foreach (string sPart in connectionString.Split(';'))
            {
                int nEquals = sPart.IndexOf('=');
                if (nEquals > 0 && sPart.Substring(0, nEquals).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    // SQLite is native code: MONO_IOMAP does not reach it, so '\' becomes '/'.
                    sDataSource = sPart.Substring(nEquals + 1).Trim().Replace('\\', '/');
                }
            }
            sqliteConnection = new SqliteConnection("Data Source=" + sDataSource + ";FailIfMissing=True");
        }

        public void Open()
        {
            sqliteConnection.Open();
        }

        /// <summary>Closing a closed connection does nothing.</summary>
        public void Close()
        {
            sqliteConnection.Close();
        }

        public OleDbCommand CreateCommand()
        {
            return new OleDbCommand("", this);
        }
    }

    public class OleDbCommand
    {
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            this.connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(ToSqlite().ExecuteReader());
        }

        /// <summary>
        /// Jet's "Delete * from" becomes "DELETE FROM"; each '?' outside quotes becomes a named
        /// parameter, bound in order as OLE DB does (the names given are ignored).
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            string sSql = Regex.Replace(CommandText, @"^\s*delete\s+\*\s+from\b", "DELETE FROM", RegexOptions.IgnoreCase);
            StringBuilder sbSql = new StringBuilder();
            char cQuote = '\0';
            int nMark = 0;
            foreach (char c in sSql)
            {
                if (cQuote != '\0')
                {
                    if (c == cQuote) cQuote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    cQuote = c;
                }
                else if (c == '?')
                {
                    sbSql.Append("@p" + nMark++);
                    continue;
                }
                sbSql.Append(c);
            }
            SqliteCommand command = new SqliteCommand(sbSql.ToString(), connection.sqliteConnection);
            for (int i = 0; i < Parameters.values.Count; i++)
            {
                command.Parameters.AddWithValue("@p" + i, Parameters.values[i]);
            }
            return command;
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> values = new List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            values.Add(value);
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public object this[int ordinal]
        {
            get { return reader[ordinal]; }
        }

        public bool Read()
        {
            return reader.Read();
        }
    }
}
