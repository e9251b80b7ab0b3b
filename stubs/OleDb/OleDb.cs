// Stand-in for System.Data.OleDb, which Mono does not implement: the members that the data
// classes call, handing on to SQLite through Mono.Data.Sqlite. As OleDb does, parameters bind by
// position whatever their names: the first in the collection fills the first placeholder (@1, @2 ...)
// in the text, and so on. The connection string is SQLite's.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection sqlite = new SqliteConnection();

		public string ConnectionString
		{
			set { sqlite.ConnectionString = value; }
		}

		public ConnectionState State
		{
			get { return sqlite.State; }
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
		private SqliteCommand sqlite = new SqliteCommand();
		private string text;

		public OleDbConnection Connection
		{
			set { sqlite.Connection = value.sqlite; }
		}

		public string CommandText
		{
			set { text = value; }
		}

		public SqliteParameterCollection Parameters
		{
			get { return sqlite.Parameters; }
		}

		public object ExecuteScalar()
		{
			Bind();
			return sqlite.ExecuteScalar();
		}

		public int ExecuteNonQuery()
		{
			Bind();
			return sqlite.ExecuteNonQuery();
		}

		// Names the placeholders and the parameters @p0, @p1 ... in the order of each.
		private void Bind()
		{
			int placeholder = 0;
			sqlite.CommandText = Regex.Replace(text, @"@\w+", m => "@p" + placeholder++);
			for (int i = 0; i < sqlite.Parameters.Count; i++) sqlite.Parameters[i].ParameterName = "@p" + i;
		}
	}

	public class OleDbDataAdapter
	{
		private SqliteDataAdapter sqlite;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			sqlite = new SqliteDataAdapter(selectCommandText, selectConnection.sqlite);
		}

		public int Fill(DataSet dataSet, string srcTable)
		{
			return sqlite.Fill(dataSet, srcTable);
		}

		public int Fill(DataTable dataTable)
		{
			return sqlite.Fill(dataTable);
		}
	}
}
