/*
 * Reads and updates the application settings and reports on jobs marked 'Duplicate', using the
 * connection and command inherited from Settings. Each method opens the shared connection, runs
 * one statement and closes it. The command's text and parameters are replaced on each call, so
 * calls on one instance must not overlap.
 */
using System;
using System.Data;
using System.Data.OleDb;
using GarleNor;
using PrinterLogging;

namespace PELDEVIODataAccess
{
	public class ApplicationSettings : Settings
	{
		public int GetDuplicatesTotal()
		{
			cmd.CommandText = "SELECT COUNT(*) FROM tbJobs WHERE f_Vet = 'Duplicate'";
			con.Open();
			int index = int.Parse(cmd.ExecuteScalar().ToString());
			con.Close();
			return index;
		}

		public int GetPaperCosts()
		{
			cmd.CommandText = "SELECT f_PrintCost FROM tbSettings";
			con.Open();
			int cost = int.Parse(cmd.ExecuteScalar().ToString());
			con.Close();
			return cost;
		}

		public int Run_Report(DateTime from, DateTime to)
		{
			cmd.Parameters.Clear();
			cmd.CommandText = "SELECT SUM(f_TotalPages) FROM tbJobs WHERE f_Vet = 'Duplicate' AND f_TimeSubmitted >= @1 AND f_TimeSubmitted <= @2";
			cmd.Parameters.AddWithValue("@1", from);
			cmd.Parameters.AddWithValue("@2", to);
			con.Open();
			try
			{
				// With no matching rows SUM yields DBNull, whose ToString is empty, so int.Parse
				// throws and the catch reports 0; both dates are inclusive bounds.
				int result = int.Parse(cmd.ExecuteScalar().ToString());
				con.Close();
				return result;
			}
			catch
			{
				con.Close();
				return 0;
			}
		}

		public DataSet GET_SETTINGS()
		{
			OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM tbSettings", this.con);
			DataSet ds = new DataSet();
			da.Fill(ds, "tbSettings");
			return ds;
		}

		public void CHANGE_SETTINGS(int duplimit, int defaultCost, Boolean bQueue)
		{
			int nQueue;

			// Opening an already open OleDbConnection throws, so a connection left open by an
			// earlier failure is closed first.
			if (this.con.State == ConnectionState.Open) this.con.Close();

			if (bQueue == true)
				nQueue = 1;
			else
				nQueue = 0;

			// There is no WHERE clause, so every settings row is updated; OleDb binds parameters
			// by position, which the order of the Add calls matches.
			this.cmd.CommandText = "UPDATE tbSettings SET f_DuplicateLimit = @2, f_PrintCost = @3, f_EnableManageQueue = @4";
			this.cmd.Parameters.Clear();
			this.cmd.Parameters.AddWithValue("@2", duplimit);
			this.cmd.Parameters.AddWithValue("@3", defaultCost);
			this.cmd.Parameters.AddWithValue("@4", nQueue);
			this.con.Open();
			this.cmd.ExecuteNonQuery();
			this.con.Close();
		}

		public int QueueStatusReturn()
		{
			if (this.con.State == ConnectionState.Open) this.con.Close();
			this.cmd.CommandText = "SELECT f_EnableManageQueue FROM tbSettings";
			this.con.Open();
			int result = int.Parse(this.cmd.ExecuteScalar().ToString());
			this.con.Close();
			return result;
		}
	}
}
