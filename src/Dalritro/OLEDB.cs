/*
 * Holds a connection string, SQL text, a data map and a row count as mutable fields that the
 * select overloads set before calling the parameterless select, which leaves its outcome in
 * result. The two-argument select returns that result text as is. The three-argument select splits
 * it into "item" elements through common. The private getters return an empty string for any null
 * text field, and disposal releases common when it implements IDisposable.
 */
using System;
using System.Collections;

using System.Security;
using System.Security.Cryptography;

using Microsoft.Win32;

namespace Dalritro
{
    public partial class OLEDB : IDisposable
	{
        string connection;
        string sql;
        string result;

        string map;
        Common common;
        int count;

        public OLEDB()
        {
            count = 0;
        }

        public OLEDB(string _connection, string _sql)
        {
            connection = _connection;
            sql = _sql;
            count = 0;
        }

        void disposeCommon()
        {
            if (common is IDisposable)
            {
                ((IDisposable)common).Dispose();
            }
        }

        public void setConnectionString(string _connection)
        {
            connection = _connection;
        }

        public void setSql(string _sql)
        {
            sql = _sql;
        }

        /// <summary>
        /// A null result reads as an empty string, so callers can test for "" before any select has
        /// run.
        /// </summary>
        public string getResult()
        {
            return result != null ? result : "";
        }

        public void setDataMap(string _map)
        {
            map = _map;
        }

        public void setCount(int _count)
        {
            count = _count;
        }

        /// <summary>
        /// The returned list holds the "item" elements of the result text; a null result is treated
        /// as empty text before splitting.
        /// </summary>
        public ArrayList select(string _connection, string _sql, int _count)
        {
            connection = _connection;
            sql = _sql;
            // Both select overloads clear map, so a map set earlier through setDataMap does not
            // carry into these calls.
            map = "";
            count = _count;

            select();

            string s = result != null ? result : "";
            return common.getElementsByTagName(s, "item", "", "");
        }

        public string select(string _connection, string _sql)
        {
            connection = _connection;
            sql = _sql;
            map = "";
            // The row count is fixed at 10000 here, while the three-argument overload lets the
            // caller choose it.
            count = 10000;
            
            select();

            string s = result != null ? result : "";
            return s;
        }

        private void setResult(string _result)
        {
            result = _result;
        }

        private string getSql()
        {
            return sql != null ? sql : "";
        }

        private string getConnection()
        {
            return connection != null ? connection : "";
        }

        private string getDataMap()
        {
            return map != null ? map : "";
        }

        private int getCount()
        {
            return count;
        }

		/// <summary>
		/// Only the disposing path releases common; a false argument leaves it untouched.
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				if (common is IDisposable)
				{
					((IDisposable)common).Dispose();
				}
			}
		}
        
        public void Dispose()
        {
            Dispose(true);
            // The disposing path has already run, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
    }
		
}
