-- The database behind the data classes, for SQLite: sqlite3 <file> < schema.sql
CREATE TABLE tbSettings (f_MonitorStatus INTEGER, f_PrintCost INTEGER, f_DuplicateLimit INTEGER, f_EnableManageQueue INTEGER);
INSERT INTO tbSettings VALUES (0, 0, 300, 0);

CREATE TABLE tbPrinters (f_PrinterID INTEGER PRIMARY KEY AUTOINCREMENT, f_PrinterName TEXT, f_PrinterActive INTEGER);

-- f_TimeSubmitted is the local time of the insert; DATETIME makes it read back as a DateTime.
CREATE TABLE tbJobs (f_JobID INTEGER PRIMARY KEY AUTOINCREMENT, f_Printer TEXT, f_DocName TEXT, f_DocOwner TEXT,
	f_MachineName TEXT, f_TotalPages INTEGER, f_JobSize INTEGER, f_Vet TEXT,
	f_TimeSubmitted DATETIME DEFAULT (datetime('now', 'localtime')));
