-- The tables of TimeTrackerNet.mdb, in SQLite's SQL for the Jet stand-in in stubs/.
-- Text compares and sorts without regard to case, as in Jet.
CREATE TABLE Projects (ProjectID INTEGER PRIMARY KEY AUTOINCREMENT, ProjectName TEXT COLLATE NOCASE, Active BIT);
CREATE TABLE Tasks (TaskID INTEGER PRIMARY KEY AUTOINCREMENT, ProjectID INT, TaskName TEXT COLLATE NOCASE, Active BIT);
CREATE TABLE TimeEntries (EntryID INTEGER PRIMARY KEY AUTOINCREMENT, ProjectID INT, TaskID INT, EntryDate DATETIME, ElapsedTime DOUBLE, ActualTime DOUBLE);
