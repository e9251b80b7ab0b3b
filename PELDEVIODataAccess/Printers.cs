/*
 * Keeps the printer table in step with the printers the caller reports, through the connection and
 * command inherited from Settings. When a name lookup finds no row, ExecuteScalar returns null and
 * ToString throws NullReferenceException, which AddPrinter and CheckForPrinterStatus catch in
 * order to insert the printer instead. UpdateAllPrinters clears every active flag and
 * UpdatePrinter sets one, so calling the first and then the second for each present printer leaves
 * only those printers marked active.
 */
using System;
using System.Data;
using System.Data.OleDb;
using GarleNor;
using PrinterLogging;

namespace PELDEVIODataAccess
{
	public class Printers : Settings
	{
		/// <summary>
		/// Upsert by name: a lookup that finds no printer ID means the printer is missing, and the
		/// catch inserts it instead.
		/// </summary>
		public void AddPrinter(string printername, int status)
		{
			this.l.WriteLog("Adding/updating printer details for " + printername);
			this.cmd.Parameters.Clear();
			this.cmd.CommandText = "SELECT f_PrinterID FROM tbPrinters WHERE f_PrinterName = @1";
			this.cmd.Parameters.AddWithValue("@1", printername);
			this.con.Open();
			try
			{
				int printerid = int.Parse(cmd.ExecuteScalar().ToString());
				this.cmd.Parameters.Clear();
				this.l.WriteLog("Printer exists so updating status to " + status.ToString());
				this.cmd.CommandText = "UPDATE tbPrinters SET f_PrinterActive = @2 WHERE f_PrinterName = @1";
				// Parameters bind in the order of the placeholders, so @2 goes first.
				this.cmd.Parameters.AddWithValue("@2", status);
				this.cmd.Parameters.AddWithValue("@1", printername);
				this.cmd.ExecuteNonQuery();
				this.con.Close();
			}
			catch (NullReferenceException)
			{
				// Only a missing printer comes here; a failure of the lookup or the UPDATE is passed
				// to the caller.
				this.l.WriteLog("Printer doesnt exist, so adding new one");
				// The connection opened before the lookup is still open here, so the insert runs
				// without reopening it.
				this.cmd.CommandText = "INSERT INTO tbPrinters (f_PrinterName, f_PrinterActive) VALUES (@1, @2)";
				this.cmd.Parameters.Clear();
				this.cmd.Parameters.AddWithValue("@1", printername);
				this.cmd.Parameters.AddWithValue("@2", status);
				this.cmd.ExecuteNonQuery();
				this.con.Close();
			}
		}

		public DataTable GetPrinters()
		{
			// Fill opens and closes the connection itself when it is closed; only printers with
			// f_PrinterActive = 1 are returned, while GetPrintersForApp returns all of them.
			OleDbDataAdapter da = new OleDbDataAdapter("SELECT f_PrinterName, f_PrinterActive FROM tbPrinters WHERE f_PrinterActive = 1", this.con);
			DataTable dt = new DataTable();
			da.Fill(dt);
			return dt;
		}

		public DataTable GetPrintersForApp()
		{
			OleDbDataAdapter da = new OleDbDataAdapter("SELECT f_PrinterName, f_PrinterActive FROM tbPrinters", this.con);
			DataTable dt = new DataTable();
			da.Fill(dt);
			return dt;
		}

		public void CheckForPrinterStatus(string printername)
		{
			this.cmd.Parameters.Clear();
			this.cmd.CommandText = "SELECT f_PrinterID FROM tbPrinters WHERE f_PrinterName = @1";
			this.cmd.Parameters.AddWithValue("@1", printername);
			this.con.Open();
			try
			{
				int printerid = int.Parse(cmd.ExecuteScalar().ToString());
				this.con.Close();
			}
			catch (NullReferenceException)
			{
				this.cmd.Parameters.Clear();
				// A printer added this way is inactive, so it appears in GetPrintersForApp but not
				// in GetPrinters until UpdatePrinter or AddPrinter sets its flag to 1.
				this.cmd.CommandText = "INSERT INTO tbPrinters (f_PrinterName, f_PrinterActive) VALUES (@1, 0)";
				this.cmd.Parameters.AddWithValue("@1", printername);
				this.cmd.ExecuteNonQuery();
				this.con.Close();
			}
		}

		public void UpdateAllPrinters()
		{
			this.cmd.Parameters.Clear();
			this.cmd.CommandText = "UPDATE tbPrinters SET f_PrinterActive = 0";
			this.con.Open();
			this.cmd.ExecuteNonQuery();
			this.con.Close();
		}

		public void UpdatePrinter(string printername)
		{
			this.cmd.Parameters.Clear();
			// A name with no row updates nothing; no row is inserted here.
			this.cmd.CommandText = "UPDATE tbPrinters SET f_PrinterActive = 1 WHERE f_PrinterName = @1";
			this.cmd.Parameters.AddWithValue("@1", printername);
			this.con.Open();
			this.cmd.ExecuteNonQuery();
			this.con.Close();
		}
	}
}
