// Stand-in for the Jet OLE DB provider, which Mono lacks (its System.Data.OleDb throws
// NotImplementedException). It holds only the OleDb members that TimeTrackerNet calls and hands
// the work on to SQLite through Mono's Mono.Data.Sqlite. TimeTrackerNet.csproj compiles it in
// only where the real provider is missing.
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb {
	public class OleDbConnection : IDisposable {
		internal SqliteConnection Connection;

		public OleDbConnection(string connectionString) {
			DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
			csb.ConnectionString = connectionString;
			SqliteConnectionStringBuilder scsb = new SqliteConnectionStringBuilder();
			// The program joins paths with "\\", which SQLite does not take.
			scsb.DataSource = csb["Data Source"].ToString().Replace('\\', '/');
			this.Connection = new SqliteConnection(scsb.ConnectionString);
		}

		public void Open() {
			this.Connection.Open();
		}

		public void Close() {
			this.Connection.Close();
		}

		public void Dispose() {
			this.Connection.Dispose();
		}
	}

	public class OleDbCommand : IDisposable {
		internal SqliteCommand Command;
		public OleDbParameterCollection Parameters;

		public OleDbCommand(string cmdText, OleDbConnection connection) {
			// Jet's Yes and No are SQLite's 1 and 0.
			cmdText = Regex.Replace(cmdText, @"\bYes\b", "1", RegexOptions.IgnoreCase);
			cmdText = Regex.Replace(cmdText, @"\bNo\b", "0", RegexOptions.IgnoreCase);
			this.Command = new SqliteCommand(cmdText, connection.Connection);
			this.Parameters = new OleDbParameterCollection(this.Command);
		}

		public int ExecuteNonQuery() {
			return this.Command.ExecuteNonQuery();
		}

		public void Dispose() {
			this.Command.Dispose();
		}
	}

	public class OleDbParameterCollection {
		private SqliteCommand Command;

		internal OleDbParameterCollection(SqliteCommand command) {
			this.Command = command;
		}

		// As in Jet, "?" binds by position, so the name is not handed on.
		public void AddWithValue(string parameterName, object value) {
			SqliteParameter p = new SqliteParameter();
			p.Value = value;
			this.Command.Parameters.Add(p);
		}
	}

	public class OleDbDataAdapter : IDisposable {
		private string SelectCommandText;
		private string SelectConnectionString;

		public OleDbDataAdapter(string selectCommandText, string selectConnectionString) {
			this.SelectCommandText = selectCommandText;
			this.SelectConnectionString = selectConnectionString;
		}

		// Fills a new table named "Table", with SQLite's Int64 ids as Jet's Int32.
		public int Fill(DataSet dataSet) {
			DataTable dt = dataSet.Tables.Add("Table");
			OleDbConnection cn = new OleDbConnection(this.SelectConnectionString);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand(this.SelectCommandText, cn);
			SqliteDataReader rd = cmd.Command.ExecuteReader();
			for (int i = 0; i < rd.FieldCount; i++) {
				Type t = rd.GetFieldType(i);
				dt.Columns.Add(rd.GetName(i), t == typeof(long) ? typeof(int) : t);
			}
			object[] values = new object[rd.FieldCount];
			while (rd.Read()) {
				rd.GetValues(values);
				dt.Rows.Add(values);
			}
			rd.Close();
			dt.AcceptChanges();
			cmd.Dispose();
			cn.Dispose();
			return dt.Rows.Count;
		}

		public void Dispose() {
		}
	}
}
