/*
 * Confirms one timed run and stores it as a row of TimeEntries. The caller sets the public fields
 * before showing the dialog. Load shows the names and the elapsed hours, and pre-fills Actual
 * Hours with the same value, which can be edited only when AllowActualTimeModification is true.
 * Save parses the actual hours, inserts ProjectID, TaskID, today's date, ElapsedTime and that
 * value, then closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace TimeTrackerNet {
	public class frmTimeEntry : System.Windows.Forms.Form {
		public string ProjectName = string.Empty;
		/// <summary>
		/// -1 until the caller sets it; the insert stores whatever value this field holds.
		/// </summary>
		public int ProjectID = -1;
		public string TaskName = string.Empty;
		public int TaskID = -1;
		public float ElapsedTime = 0;
		public bool AllowActualTimeModification = false;
		public string ConnectionString = string.Empty;

		private System.Windows.Forms.Label lblProject;
		private System.Windows.Forms.Label lblProjectName;
		private System.Windows.Forms.Label lblTask;
		private System.Windows.Forms.Label lblTaskName;
		private System.Windows.Forms.Label lblElapsed;
		private System.Windows.Forms.Label lblElapsedTime;
		private System.Windows.Forms.Label lblActual;
		private System.Windows.Forms.TextBox txtActualTime;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;

		public frmTimeEntry() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.lblProject = new System.Windows.Forms.Label();
			this.lblProjectName = new System.Windows.Forms.Label();
			this.lblTask = new System.Windows.Forms.Label();
			this.lblTaskName = new System.Windows.Forms.Label();
			this.lblElapsed = new System.Windows.Forms.Label();
			this.lblElapsedTime = new System.Windows.Forms.Label();
			this.lblActual = new System.Windows.Forms.Label();
			this.txtActualTime = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProject
			// 
			this.lblProject.Location = new System.Drawing.Point(8, 8);
			this.lblProject.Name = "lblProject";
			this.lblProject.Size = new System.Drawing.Size(88, 20);
			this.lblProject.Text = "Project:";
			// 
			// lblProjectName
			// 
			this.lblProjectName.Location = new System.Drawing.Point(96, 8);
			this.lblProjectName.Name = "lblProjectName";
			this.lblProjectName.Size = new System.Drawing.Size(160, 20);
			// 
			// lblTask
			// 
			this.lblTask.Location = new System.Drawing.Point(8, 32);
			this.lblTask.Name = "lblTask";
			this.lblTask.Size = new System.Drawing.Size(88, 20);
			this.lblTask.Text = "Task:";
			// 
			// lblTaskName
			// 
			this.lblTaskName.Location = new System.Drawing.Point(96, 32);
			this.lblTaskName.Name = "lblTaskName";
			this.lblTaskName.Size = new System.Drawing.Size(160, 20);
			// 
			// lblElapsed
			// 
			this.lblElapsed.Location = new System.Drawing.Point(8, 56);
			this.lblElapsed.Name = "lblElapsed";
			this.lblElapsed.Size = new System.Drawing.Size(88, 20);
			this.lblElapsed.Text = "Elapsed Hours:";
			// 
			// lblElapsedTime
			// 
			this.lblElapsedTime.Location = new System.Drawing.Point(96, 56);
			this.lblElapsedTime.Name = "lblElapsedTime";
			this.lblElapsedTime.Size = new System.Drawing.Size(160, 20);
			// 
			// lblActual
			// 
			this.lblActual.Location = new System.Drawing.Point(8, 80);
			this.lblActual.Name = "lblActual";
			this.lblActual.Size = new System.Drawing.Size(88, 20);
			this.lblActual.Text = "Actual Hours:";
			// 
			// txtActualTime
			// 
			this.txtActualTime.Location = new System.Drawing.Point(96, 78);
			this.txtActualTime.Name = "txtActualTime";
			this.txtActualTime.Size = new System.Drawing.Size(72, 20);
			this.txtActualTime.TabIndex = 0;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(96, 112);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 1;
			this.btnSave.Text = "&Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(180, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			// 
			// frmTimeEntry
			// 
			this.AcceptButton = this.btnSave;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(264, 144);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnSave,
																		  this.txtActualTime,
																		  this.lblActual,
																		  this.lblElapsedTime,
																		  this.lblElapsed,
																		  this.lblTaskName,
																		  this.lblTask,
																		  this.lblProjectName,
																		  this.lblProject});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTimeEntry";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Time Entry";
			this.Load += new System.EventHandler(this.frmTimeEntry_Load);
			this.ResumeLayout(false);
		}

		private void frmTimeEntry_Load(object sender, System.EventArgs e) {
			this.lblProjectName.Text = this.ProjectName;
			this.lblTaskName.Text = this.TaskName;
			// Four decimals, as the bar shows them.
			this.lblElapsedTime.Text = this.ElapsedTime.ToString("0.0000");
			// The pre-filled text is the rounded four-decimal string, so an unedited save stores
			// the rounded value: 0.20004 becomes 0.2000. The ElapsedTime column still gets the
			// unrounded float.
			this.txtActualTime.Text = this.lblElapsedTime.Text;
			this.txtActualTime.ReadOnly = !this.AllowActualTimeModification;
		}

		private void btnSave_Click(object sender, System.EventArgs e) {
			double ActualTime;
			// Text such as "x" shows the warning and returns with the dialog still open, so the
			// user can correct it and save again.
			if (!double.TryParse(this.txtActualTime.Text, out ActualTime)) {
				MessageBox.Show("Actual Hours must be a number.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			// The "?" parameters bind by position, in the order of the columns.
			string strSQL = @"INSERT INTO TimeEntries (ProjectID, TaskID, EntryDate, ElapsedTime, ActualTime) VALUES(?, ?, ?, ?, ?)";
			OleDbConnection cn = new OleDbConnection(this.ConnectionString);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand(strSQL, cn);
			// The finally block closes and disposes the connection and command even if the insert
			// throws. In that case DialogResult is not set.
			try {
				cmd.Parameters.AddWithValue("@ProjectID", this.ProjectID);
				cmd.Parameters.AddWithValue("@TaskID", this.TaskID);
				// DateTime.Today is midnight of the current day, so each entry carries the date
				// but no time of day.
				cmd.Parameters.AddWithValue("@EntryDate", DateTime.Today);
				cmd.Parameters.AddWithValue("@ElapsedTime", this.ElapsedTime);
				cmd.Parameters.AddWithValue("@ActualTime", ActualTime);
				cmd.ExecuteNonQuery();
			}
			finally {
				cn.Close();
				cmd.Dispose();
				cn.Dispose();
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
