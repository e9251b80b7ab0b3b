// Stand-in for System.Data.OleDb, which Mono does not implement: the members that the data
// classes call, handing on to SQLite through Mono.Data.Sqlite. Parameters keep their names
// (@1, @2 ...), so SQLite binds them by name. The connection string is SQLite's.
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

		public OleDbConnection Connection
		{
			set { sqlite.Connection = value.sqlite; }
		}

		public string CommandText
		{
			set { sqlite.CommandText = value; }
		}

		public SqliteParameterCollection Parameters
		{
			get { return sqlite.Parameters; }
		}

		public object ExecuteScalar()
		{
			return sqlite.ExecuteScalar();
		}

		public int ExecuteNonQuery()
		{
			return sqlite.ExecuteNonQuery();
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
