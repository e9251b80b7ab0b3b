/*
 * Base class that gives each data-access object its own connection and command, with the
 * connection string read from the registry value "Database" when the object is built, and that
 * reads or sets the monitor status in the settings table.
 */
using System.Data.OleDb;
using GarleNor;
using PrinterLogging;

namespace PELDEVIODataAccess
{
	public class Settings
	{
		protected OleDbCommand cmd = new OleDbCommand();
		protected OleDbConnection con = new OleDbConnection();
		protected WriteRegistry wr = new WriteRegistry();
		protected ReadRegistry rr = new ReadRegistry();
		protected Logging l = new Logging();

		public Settings()
		{
			con.ConnectionString = rr.ReadRegValue("Database");
			cmd.Connection = this.con;
			cmd.Parameters.Clear();
		}

		public int AppStatus()
		{
			cmd.CommandText = "SELECT f_MonitorStatus FROM tbSettings";
			con.Open();
			int status = int.Parse(cmd.ExecuteScalar().ToString());
			con.Close();
			return status;
		}

		public int AppStatus(int status)
		{
			// There is no WHERE clause, so every settings row changes; the method always returns
			// 0.
			this.cmd.CommandText = "UPDATE tbSettings SET f_MonitorStatus = @1";
			this.cmd.Parameters.Clear();
			this.cmd.Parameters.AddWithValue("@1", status);
			con.Open();
			this.cmd.ExecuteNonQuery();
			this.con.Close();
			return 0;
		}
	}
}
