using System;
using GarleNor;
using PrinterLogging;

namespace PELDEVIODataAccess
{
	public class Jobs : Settings
	{
		/// <summary>
		/// Returns -1 when the job is a duplicate or cannot be recorded, and 1 otherwise; the return
		/// value is never 0.
		/// </summary>
		public int NewJob(string printer, string doc, string owner, string mac, int pages, int size)
		{
			int jobVettingStatus, newJobID, existingjobid, duplimitsec, correctedlength;
			DateTime timesubmitted, existingjobtime, computedtime;
			TimeSpan duplimitts;

			// A job reported with 0 pages is stored and compared as 1 page.
			if (pages == 0) pages = 1;

			if (doc.Length > 255)
			{
				this.l.WriteLog("Document name larger than 255 characters, trimming");
				correctedlength = doc.Length - 255;
				// Keeps the first 255 characters; e.g. a 300-character name loses the last 45.
				doc = doc.Remove(255, correctedlength);
			}

			this.con.Open();
			this.cmd.Parameters.Clear();
			this.cmd.CommandText = "INSERT INTO tbJobs (f_Printer, f_DocName, f_DocOwner, f_MachineName, f_TotalPages, f_JobSize)  VALUES (@1, @2, @3, @4, @5, @6)";
			this.cmd.Parameters.AddWithValue("@1", printer);
			this.cmd.Parameters.AddWithValue("@2", doc);
			this.cmd.Parameters.AddWithValue("@3", owner);
			this.cmd.Parameters.AddWithValue("@4", mac);
			this.cmd.Parameters.AddWithValue("@5", pages);
			this.cmd.Parameters.AddWithValue("@6", size);
			try
			{
				this.cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				// A job that cannot be recorded is reported as -1, so the caller deletes it, and no
				// other job's record is touched.
				this.l.WriteLog("EXCEPTION: " + e.Message + " " + e.InnerException + " " + e.Source);
				this.con.Close();
				return -1;
			}

			// Takes the new job to be the highest ID; a job inserted in between by another writer
			// would be picked up instead.
			this.cmd.CommandText = "SELECT MAX(f_JobID) FROM tbJobs";
			newJobID = int.Parse(cmd.ExecuteScalar().ToString());

			this.cmd.Parameters.Clear();
			// A match needs every field to be the same, and only jobs marked 'OK' count, so a
			// duplicate is measured from the last accepted job and never from an earlier
			// duplicate.
			this.cmd.CommandText = "SELECT MAX(f_JobID) FROM tbJobs WHERE f_Printer = @1 AND f_DocName = @2 AND f_DocOwner = @3 AND f_MachineName = @4 AND f_Vet = 'OK' AND f_TotalPages = @5 AND f_JobID <> @6 AND f_JobSize = @7";
			this.cmd.Parameters.AddWithValue("@1", printer);
			this.cmd.Parameters.AddWithValue("@2", doc);
			this.cmd.Parameters.AddWithValue("@3", owner);
			this.cmd.Parameters.AddWithValue("@4", mac);
			this.cmd.Parameters.AddWithValue("@5", pages);
			this.cmd.Parameters.AddWithValue("@6", newJobID);
			this.cmd.Parameters.AddWithValue("@7", size);
			
			try
			{
				//This will return null if it doesnt find a double entry, and cause this to crash.
				//So put it in a try/catch instead.
				existingjobid = int.Parse(cmd.ExecuteScalar().ToString());
				timesubmitted = DateTime.Now; //The time the job was started.
				this.cmd.Parameters.Clear();

				//Get the time the original job was submitted
				this.cmd.CommandText = "SELECT f_TimeSubmitted FROM tbJobs WHERE f_JobID = @1";
				this.cmd.Parameters.AddWithValue("@1", existingjobid);
				existingjobtime = (DateTime)cmd.ExecuteScalar();
				this.cmd.Parameters.Clear();

				//Get the time in seconds the User is allowed to print the same document
				//between the duplication tolerance (in seconds).
				this.cmd.CommandText = "SELECT f_DuplicateLimit FROM tbSettings";
				duplimitsec = int.Parse(this.cmd.ExecuteScalar().ToString());
				// The limit is in seconds; e.g. 300 allows a reprint of the same job after 5
				// minutes.
				duplimitts = new TimeSpan(0, 0, duplimitsec);

				//Add the tolerance to the job submission time which gives the last possible date
				//when a new job can be counted as a NOT duplicate.
				computedtime = existingjobtime.Add(duplimitts);

				//If the time now is equal or earlier than the computed time of the existing job
				//it will return -1, otherwise it will return 0.
				jobVettingStatus = (timesubmitted <= computedtime) ? -1 : 0;
				
				//If it is a duplicate job update the existing record
				if (jobVettingStatus == -1)
				{
					this.cmd.Parameters.Clear();
					this.cmd.CommandText = "UPDATE tbJobs SET f_Vet = 'Duplicate' WHERE f_JobID = @1";
					this.cmd.Parameters.AddWithValue("@1", newJobID);
					this.cmd.ExecuteNonQuery();
					this.con.Close();
					return jobVettingStatus;
				}

				//IF the new job is no a duplicate update the new record status as OK
				this.cmd.Parameters.Clear();
				this.cmd.CommandText = "UPDATE tbJobs SET f_Vet = 'OK' WHERE f_JobID = @1";
				this.cmd.Parameters.AddWithValue("@1", newJobID);
				this.cmd.ExecuteNonQuery();
				this.con.Close();
				return 1;

			}
			catch
			{
				// Reached when no earlier matching job exists, and also for any other failure in
				// the block, so the new job is marked 'OK'.
				this.cmd.Parameters.Clear();
				this.cmd.CommandText = "UPDATE tbJobs SET f_Vet = 'OK' WHERE f_JobID = @1";
				this.cmd.Parameters.AddWithValue("@1", newJobID);
				this.cmd.ExecuteNonQuery();
				this.con.Close();
				return 1;
			}
		}
	}
}
