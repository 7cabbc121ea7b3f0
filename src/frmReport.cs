/*
 * Lists the total hours logged per project and task. The caller must set ConnectionString before
 * showing the window. Load then fills a DataSet through OleDbDataAdapter and turns each row of its
 * first table into a three-column list item.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace TimeTrackerNet {
	public class frmReport : System.Windows.Forms.Form {
		/// <summary>
		/// Empty until the caller sets it; Load opens the database with whatever value it holds.
		/// </summary>
		public string ConnectionString = string.Empty;

		private System.Windows.Forms.ListView lvwReport;
		private System.Windows.Forms.ColumnHeader colProject;
		private System.Windows.Forms.ColumnHeader colTask;
		private System.Windows.Forms.ColumnHeader colHours;

		public frmReport() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.lvwReport = new System.Windows.Forms.ListView();
			this.colProject = new System.Windows.Forms.ColumnHeader();
			this.colTask = new System.Windows.Forms.ColumnHeader();
			this.colHours = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvwReport
			// 
			this.lvwReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.colProject,
																						this.colTask,
																						this.colHours});
			this.lvwReport.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwReport.FullRowSelect = true;
			this.lvwReport.Name = "lvwReport";
			this.lvwReport.TabIndex = 0;
			this.lvwReport.View = System.Windows.Forms.View.Details;
			// 
			// colProject
			// 
			this.colProject.Text = "Project";
			this.colProject.Width = 140;
			// 
			// colTask
			// 
			this.colTask.Text = "Task";
			this.colTask.Width = 140;
			// 
			// colHours
			// 
			this.colHours.Text = "Hours";
			this.colHours.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.colHours.Width = 72;
			// 
			// frmReport
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 240);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lvwReport});
			this.MinimizeBox = false;
			this.Name = "frmReport";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Report";
			this.Load += new System.EventHandler(this.frmReport_Load);
			this.ResumeLayout(false);
		}

		private void frmReport_Load(object sender, System.EventArgs e) {
			// The hours of every project and task with entries, those made inactive too.
			string strSQL = @"SELECT Projects.ProjectName AS Project, Tasks.TaskName AS Task, SUM(TimeEntries.ActualTime) AS Hours FROM (TimeEntries INNER JOIN Projects ON TimeEntries.ProjectID = Projects.ProjectID) INNER JOIN Tasks ON TimeEntries.TaskID = Tasks.TaskID GROUP BY Projects.ProjectName, Tasks.TaskName ORDER BY Projects.ProjectName, Tasks.TaskName";
			OleDbDataAdapter da = new OleDbDataAdapter(strSQL, this.ConnectionString);
			DataSet ReportDataSet = new DataSet("Report");
			da.Fill(ReportDataSet);
			da.Dispose();
			// Tables[0] is the single table that Fill adds. A database with no entries gives no
			// rows and an empty list.
			foreach (DataRow dr in ReportDataSet.Tables[0].Rows) {
				// Four decimals, as the bar shows them.
				this.lvwReport.Items.Add(new ListViewItem(new string[] {dr["Project"].ToString(), dr["Task"].ToString(), Convert.ToDouble(dr["Hours"]).ToString("0.0000")}));
			}
		}
	}
}
