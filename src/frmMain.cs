/*
 * Runs a small always-on-top Windows Forms timer that records time against a chosen project and
 * task in an Access database reached through OLE DB. At startup it copies a config file and
 * database from the install folder into the user's data folder if either is missing, reads
 * settings from the XML file (repairing it once if a node or attribute is missing), then binds the
 * project and task lists. Both lists begin with a placeholder row whose ID is 0, so index 0 means
 * "nothing chosen" throughout. Starting the timer captures the current project and task; stopping
 * it opens a time-entry dialog once enough time has built up. On close, the window position and
 * minimised state are written back to the config file.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Threading;
using System.Data;
using System.Data.OleDb;

namespace TimeTrackerNet {
	public class frmMain : System.Windows.Forms.Form {
		private string UserAppDataPath = string.Empty;
		private string CommonAppDataPath = string.Empty;
		private string ApplicationDirectory = string.Empty;
		/// <summary>
		/// Index 0 holds the config file name and index 1 the database file name; both are looked
		/// up in the user data folder and, when missing, copied there from the application folder.
		/// </summary>
		private string[] UserFilesArray = new string[2];

		private int FormOpacity = 100;
		private string DatabaseFilename = "TimeTrackerNet.mdb";
		/// <summary>
		/// The {0} placeholder is replaced once in PerformStartup with the full database path;
		/// every later query uses the result.
		/// </summary>
		private string DatabaseConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Persist Security Info=False";
		/// <summary>
		/// Hours; a run shorter than this is dropped when the timer stops, with no dialog shown.
		/// </summary>
		private float MinElapseTime = 0.15F;
		/// <summary>
		/// Minutes per tick. PerformStartup derives both the tick interval and
		/// TimerDisplayIncrement from this value.
		/// </summary>
		private int TimerIncrement = 3;
		/// <summary>
		/// Hours added to ElapseTime on each tick, recomputed as TimerIncrement / 60.
		/// </summary>
		private float TimerDisplayIncrement = 0.05F;

		private bool TimerEnabled = false;
		private bool TimerPaused = false;
		/// <summary>
		/// Hours counted so far in the current run; it grows only in whole ticks, so a partial tick
		/// never adds to it.
		/// </summary>
		private float ElapseTime = 0;
		private XmlDocument ConfigXML;
		/// <summary>
		/// Set when user files were copied in, or the config file was replaced; LoadConfiguration
		/// then places the window instead of reading the saved settings.
		/// </summary>
		private bool NewUser = false;
		private int StartupXPosition = 0;
		private int StartupYPosition = 0;
		private bool StartupMinimized = false;
		private bool blnAllowActualTimeModification = false;
		private bool AutoStartTimer = false;

		private DataSet ProjectsDataSet;
		/// <summary>
		/// Stays -1 until PerformStartup reads the selected project; after that, 0 means the
		/// placeholder row.
		/// </summary>
		private int CurrentProjectID = -1;
		private DataSet TasksDataSet;
		private int CurrentTaskID = -1;
		/// <summary>
		/// Copies of the project and task taken by StartTimer, so StopTimer records the run against
		/// what was timed even after the lists have changed.
		/// </summary>
		private string TimedProjectName;
		private int TimedProjectID;
		private string TimedTaskName;
		private int TimedTaskID;
		private System.Windows.Forms.ComboBox cboProjects;
		private System.Windows.Forms.ComboBox cboTasks;
		private System.Windows.Forms.Button btnStartStop;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnuConfig;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuReport;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem mnuStart;
		private System.Windows.Forms.MenuItem mnuPause;
		private System.Windows.Forms.MenuItem mnuStop;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.ImageList ilButtonIcons;
		private System.Windows.Forms.Button btnPause;
		private System.Windows.Forms.Label lblElapseTime;
		private System.Windows.Forms.ContextMenu cmEdit;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cmiEdit;
		private System.Windows.Forms.MenuItem cmiDelete;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem cmiRefresh;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Timer timer1;

		/// <summary>
		/// Pixels left between the window's right edge and the right of the working area when a new
		/// user's window is first placed.
		/// </summary>
		private const int DEFAULT_RIGHT_OFFSET = 50;

		#region " Windows Form Designer generated code "

		/// <summary>
		/// The paths are read before InitializeComponent and PerformStartup because the startup
		/// code builds every file path from them.
		/// </summary>
		public frmMain() {
			this.UserAppDataPath = Application.UserAppDataPath;
			this.CommonAppDataPath = Application.CommonAppDataPath;
			this.ApplicationDirectory = Application.StartupPath;

			this.UserFilesArray[0] = "config.xml";
			this.UserFilesArray[1] = "TimeTrackerNet.mdb";

			InitializeComponent();

			this.PerformStartup();
		}
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main() {
			// Application.Run keeps the message loop alive until the main form closes or
			// Application.Exit is called.
			Application.Run(new frmMain());
		}
		#endregion

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.cboProjects = new System.Windows.Forms.ComboBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuConfig = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuReport = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.mnuStart = new System.Windows.Forms.MenuItem();
			this.mnuPause = new System.Windows.Forms.MenuItem();
			this.mnuStop = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			this.cboTasks = new System.Windows.Forms.ComboBox();
			this.btnStartStop = new System.Windows.Forms.Button();
			this.ilButtonIcons = new System.Windows.Forms.ImageList(this.components);
			this.btnPause = new System.Windows.Forms.Button();
			this.lblElapseTime = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.cmEdit = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.cmiEdit = new System.Windows.Forms.MenuItem();
			this.cmiDelete = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.cmiRefresh = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// cboProjects
			// 
			this.cboProjects.ContextMenu = this.cmEdit;
			this.cboProjects.Location = new System.Drawing.Point(2, 0);
			this.cboProjects.Name = "cboProjects";
			this.cboProjects.Size = new System.Drawing.Size(121, 21);
			this.cboProjects.TabIndex = 0;
			this.cboProjects.Text = "Select a project";
			this.toolTip1.SetToolTip(this.cboProjects, "Select a project or enter a new Project Name");
			this.cboProjects.Validating += new System.ComponentModel.CancelEventHandler(this.cboProjects_Validating);
			this.cboProjects.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cboProjects_KeyUp);
			this.cboProjects.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cboProjects_MouseUp);
			this.cboProjects.SelectionChangeCommitted += new System.EventHandler(this.cboProjects_SelectionChangeCommitted);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuConfig,
																						 this.menuItem2,
																						 this.mnuReport,
																						 this.menuItem4,
																						 this.mnuStart,
																						 this.mnuPause,
																						 this.mnuStop,
																						 this.menuItem8,
																						 this.mnuExit});
			// 
			// mnuConfig
			// 
			this.mnuConfig.Index = 0;
			this.mnuConfig.Text = "&Config";
			this.mnuConfig.Click += new System.EventHandler(this.mnuConfig_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// mnuReport
			// 
			this.mnuReport.Index = 2;
			this.mnuReport.Text = "&Report";
			this.mnuReport.Click += new System.EventHandler(this.mnuReport_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "-";
			// 
			// mnuStart
			// 
			this.mnuStart.Index = 4;
			this.mnuStart.Text = "&Start";
			this.mnuStart.Click += new System.EventHandler(this.mnuStart_Click);
			// 
			// mnuPause
			// 
			this.mnuPause.Enabled = false;
			this.mnuPause.Index = 5;
			this.mnuPause.Text = "&Pause";
			this.mnuPause.Click += new System.EventHandler(this.mnuPause_Click);
			// 
			// mnuStop
			// 
			this.mnuStop.Enabled = false;
			this.mnuStop.Index = 6;
			this.mnuStop.Text = "Sto&p";
			this.mnuStop.Click += new System.EventHandler(this.mnuStop_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 7;
			this.menuItem8.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 8;
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// cboTasks
			// 
			this.cboTasks.ContextMenu = this.cmEdit;
			this.cboTasks.Enabled = false;
			this.cboTasks.Location = new System.Drawing.Point(128, 0);
			this.cboTasks.Name = "cboTasks";
			this.cboTasks.Size = new System.Drawing.Size(121, 21);
			this.cboTasks.TabIndex = 1;
			this.cboTasks.Text = "Select a Task";
			this.toolTip1.SetToolTip(this.cboTasks, "Select a task or enter a new task name");
			this.cboTasks.Validating += new System.ComponentModel.CancelEventHandler(this.cboTasks_Validating);
			this.cboTasks.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cboTasks_KeyUp);
			this.cboTasks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cboTasks_MouseUp);
			this.cboTasks.SelectionChangeCommitted += new System.EventHandler(this.cboTasks_SelectionChangeCommitted);
			// 
			// btnStartStop
			// 
			this.btnStartStop.AccessibleDescription = "Start Timer";
			this.btnStartStop.AccessibleName = "Start Timer";
			this.btnStartStop.ContextMenu = this.contextMenu1;
			this.btnStartStop.Enabled = false;
			this.btnStartStop.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnStartStop.Image")));
			this.btnStartStop.ImageIndex = 4;
			this.btnStartStop.ImageList = this.ilButtonIcons;
			this.btnStartStop.Location = new System.Drawing.Point(256, 0);
			this.btnStartStop.Name = "btnStartStop";
			this.btnStartStop.Size = new System.Drawing.Size(24, 24);
			this.btnStartStop.TabIndex = 2;
			this.toolTip1.SetToolTip(this.btnStartStop, "Start Timer");
			this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
			// 
			// ilButtonIcons
			// 
			this.ilButtonIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.ilButtonIcons.ImageSize = new System.Drawing.Size(16, 16);
			this.ilButtonIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilButtonIcons.ImageStream")));
			this.ilButtonIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnPause
			// 
			this.btnPause.ContextMenu = this.contextMenu1;
			this.btnPause.Enabled = false;
			this.btnPause.Image = ((System.Drawing.Bitmap)(resources.GetObject("btnPause.Image")));
			this.btnPause.ImageIndex = 6;
			this.btnPause.ImageList = this.ilButtonIcons;
			this.btnPause.Location = new System.Drawing.Point(288, 0);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(24, 24);
			this.btnPause.TabIndex = 3;
			this.toolTip1.SetToolTip(this.btnPause, "Pause Timer");
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// lblElapseTime
			// 
			this.lblElapseTime.BackColor = System.Drawing.Color.Red;
			this.lblElapseTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblElapseTime.ContextMenu = this.contextMenu1;
			this.lblElapseTime.Location = new System.Drawing.Point(320, 0);
			this.lblElapseTime.Name = "lblElapseTime";
			this.lblElapseTime.Size = new System.Drawing.Size(72, 24);
			this.lblElapseTime.TabIndex = 4;
			this.lblElapseTime.Text = "Stopped";
			this.lblElapseTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.toolTip1.SetToolTip(this.lblElapseTime, "Timer is currently stopped");
			// 
			// timer1
			// 
			this.timer1.Interval = 180000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// cmEdit
			// 
			this.cmEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.menuItem1,
																				   this.cmiEdit,
																				   this.cmiDelete,
																				   this.menuItem6,
																				   this.cmiRefresh,
																				   this.menuItem9});
			this.cmEdit.Popup += new System.EventHandler(this.cmEdit_Popup);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "-";
			// 
			// cmiEdit
			// 
			this.cmiEdit.Enabled = false;
			this.cmiEdit.Index = 1;
			this.cmiEdit.Text = "Edit";
			this.cmiEdit.Click += new System.EventHandler(this.cmiEdit_Click);
			// 
			// cmiDelete
			// 
			this.cmiDelete.Enabled = false;
			this.cmiDelete.Index = 2;
			this.cmiDelete.Text = "Delete";
			this.cmiDelete.Click += new System.EventHandler(this.cmiDelete_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 3;
			this.menuItem6.Text = "-";
			// 
			// cmiRefresh
			// 
			this.cmiRefresh.Index = 4;
			this.cmiRefresh.Text = "Refresh";
			this.cmiRefresh.Click += new System.EventHandler(this.cmiRefresh_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 5;
			this.menuItem9.Text = "-";
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CausesValidation = false;
			this.ClientSize = new System.Drawing.Size(392, 24);
			this.ContextMenu = this.contextMenu1;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblElapseTime,
																		  this.btnPause,
																		  this.btnStartStop,
																		  this.cboTasks,
																		  this.cboProjects});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Time Tracker.net";
			this.toolTip1.SetToolTip(this, "Right-Click for Menu");
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Disposes the timer, tooltip and image list that InitializeComponent registered in
		/// components.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// A single button both starts and stops the timer; StartStopTimer chooses by TimerEnabled.
		/// </summary>
		private void btnStartStop_Click(object sender, System.EventArgs e) {
			this.StartStopTimer();
		}

		private void btnPause_Click(object sender, System.EventArgs e) {
			this.PauseUnPauseTimer();
		}

		private void mnuExit_Click(object sender, System.EventArgs e) {
			Application.Exit();
		}

		/// <summary>
		/// The config dialog writes its own settings to the file; frmMain_Closing reloads the file
		/// before saving so that those edits are kept.
		/// </summary>
		private void mnuConfig_Click(object sender, System.EventArgs e) {
			frmConfig fc = new frmConfig();
			fc.ShowDialog(this);
		}

		private void mnuReport_Click(object sender, System.EventArgs e) {
			frmReport fr = new frmReport();
			fr.ConnectionString = this.DatabaseConnectionString;
			fr.ShowDialog(this);
		}

		/// <summary>
		/// Start and Stop share StartStopTimer, so each acts as a toggle;
		/// EnableDisableTimerRelatedItems enables only the one that fits the current state.
		/// </summary>
		private void mnuStart_Click(object sender, System.EventArgs e) {
			this.StartStopTimer();		
		}

		private void mnuPause_Click(object sender, System.EventArgs e) {
			this.PauseUnPauseTimer();
		}

		private void mnuStop_Click(object sender, System.EventArgs e) {
			this.StartStopTimer();	
		}

		/// <summary>
		/// Each tick adds one increment, so with TimerIncrement 3 every 180000 ms tick adds 0.05
		/// hr, and after four ticks the label reads "0.2000 Hr".
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e) {
			this.ElapseTime += this.TimerDisplayIncrement;
			this.lblElapseTime.Text = this.ElapseTime.ToString("0.0000") + " Hr";
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// GetProjectsDataSet calls AcceptChanges after inserting its placeholder, so this
			// warns only about edits made to the project table after that call.
			if (this.ProjectsDataSet.HasChanges()) {
				MessageBox.Show("DataSet has uncommitted changed.");
			}
			int X,Y;
			bool FormMinimised;
			bool FormChangeDetected;
			string strFilename;

			X = this.Location.X;
			Y = this.Location.Y;
			FormMinimised=false;
			FormChangeDetected=false;
			// Read the file again, so that settings saved by frmConfig are kept.
			this.ConfigXML.Load(this.UserAppDataPath + "\\" + this.UserFilesArray[0]);

			if (this.WindowState == FormWindowState.Minimized) {
				FormMinimised = true;
			}

			// The location of a minimised window is not a real screen position, so X and Y are
			// saved only when the window is not minimised.
			if (!FormMinimised) {
				if (this.StartupXPosition!=X) {
					//save the new X position
					this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("XPos").Value = X.ToString();
					FormChangeDetected = true;
				}
				if (this.StartupYPosition!=Y) {
					//save the Y position
					this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("YPos").Value = Y.ToString();
					FormChangeDetected = true;
				}
			}
			if (this.StartupMinimized!=FormMinimised){
				//save the minimised/maximised status
				this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("Minimised").Value = FormMinimised.ToString();
				FormChangeDetected = true;
			}

			// The file is written only when something differs from the values read at startup; a
			// plain open and close leaves it unchanged.
			if (FormChangeDetected) {
				strFilename = this.UserAppDataPath + "\\" + this.UserFilesArray[0];
				this.ConfigXML.Save(strFilename);
			}
		}

		private void cboProjects_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			// SelectedIndex below 0 means the typed text matches no list entry, so it is taken as
			// the name of a new project.
			if (cboProjects.SelectedIndex < 0) {
				this.ProcessNewProjectEntry();
				this.UpdateAppTitle();
			}
		}

		private void cboProjects_SelectionChangeCommitted(object sender, System.EventArgs e) {
			// Index 0 is the "Select a Project" placeholder, so tasks and the timer buttons are
			// disabled and any running timer is stopped, which records that run.
			if (cboProjects.SelectedIndex == 0) {
				this.cboTasks.Enabled = false;
				this.btnStartStop.Enabled = false;
				this.btnPause.Enabled = false;
				if (this.TimerEnabled) {
					this.StopTimer();
				}
			}
			else if (cboProjects.SelectedIndex > 0) {
				this.CurrentProjectID = Convert.ToInt32(this.cboProjects.SelectedValue);
				this.cboTasks.Enabled = true;
				// Reloading tasks resets the task list to its placeholder, so Start stays disabled
				// until a task is chosen.
				this.LoadTaskList(this.CurrentProjectID);
				this.btnStartStop.Enabled = false;
				if (this.TimerEnabled) {
					this.StopTimer();
				}
			}
			this.UpdateAppTitle();
		}

		private void cboProjects_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Return gives the same new-project handling as leaving the box, for text that matches
			// no entry.
			if (e.KeyCode == Keys.Return && cboProjects.SelectedIndex < 0) {
				this.ProcessNewProjectEntry();
				this.UpdateAppTitle();
			}
		}

		private void cboTasks_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			if (cboTasks.SelectedIndex < 0) {
				this.ProcessNewTaskEntry();
				this.UpdateAppTitle();
				// ProcessNewTaskEntry leaves index 0 on a blank name, so the timer auto-starts
				// only after a real task was added and selected.
				if (this.AutoStartTimer && cboTasks.SelectedIndex > 0) {
					this.StartTimer();
				}
			}	
		}

		private void cboTasks_SelectionChangeCommitted(object sender, System.EventArgs e) {
			if (this.cboTasks.SelectedIndex == 0) {
				this.btnStartStop.Enabled = false;
				this.btnPause.Enabled = false;
				if (this.TimerEnabled) {
					this.StopTimer();
				}
			}
			else if (this.cboTasks.SelectedIndex > 0) {
				// A real task can be timed; any run still going is stopped first, so it is
				// recorded before the next one begins.
				this.CurrentTaskID = Convert.ToInt32(this.cboTasks.SelectedValue);
				if (!this.btnStartStop.Enabled) {
					this.btnStartStop.Enabled = true;
				}
				if (this.TimerEnabled) {
					this.StopTimer();
				}
				if (this.AutoStartTimer && this.cboTasks.SelectedIndex > 0) {
					this.StartTimer();
				}
			}
			this.UpdateAppTitle();
		}

		private void cboTasks_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Return && cboTasks.SelectedIndex < 0) {
				this.ProcessNewTaskEntry();
				this.UpdateAppTitle();
				if (this.AutoStartTimer && cboTasks.SelectedIndex > 0) {
					this.StartTimer();
				}
			}
		}

		/// <summary>
		/// Edit and Delete are offered only for a real row, not for the placeholder at index 0.
		/// </summary>
		private void cboProjects_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				if (this.cboProjects.SelectedIndex > 0) {
					this.cmiEdit.Enabled = true;
					this.cmiDelete.Enabled = true;
				}
				else {
					this.cmiEdit.Enabled = false;
					this.cmiDelete.Enabled = false;
				}
			}	
		}

		private void cboTasks_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				if (this.cboTasks.SelectedIndex > 0) {
					this.cmiEdit.Enabled = true;
					this.cmiDelete.Enabled = true;
				}
				else {
					this.cmiEdit.Enabled = false;
					this.cmiDelete.Enabled = false;
				}
			}	
		}

		private void cmEdit_Popup(object sender, System.EventArgs e) {
			// Mono opens the menu before MouseUp, so Edit and Delete are set here as well.
			this.cmiEdit.Enabled = ((ComboBox)this.cmEdit.SourceControl).SelectedIndex > 0;
			this.cmiDelete.Enabled = this.cmiEdit.Enabled;
		}

		private void cmiEdit_Click(object sender, System.EventArgs e) {
			// Both lists share this menu, so the list it was opened on is the one renamed.
			ComboBox cbo = (ComboBox)this.cmEdit.SourceControl;
			// InputBox returns an empty string on Cancel, so cancelling ends in the blank-name
			// warning and nothing is changed.
			string strNewName = Microsoft.VisualBasic.Interaction.InputBox("New name:", "Edit", cbo.Text, -1, -1);
			if (strNewName.Trim() == string.Empty) {
				MessageBox.Show("New " + (cbo == this.cboProjects ? "Project" : "Task") + " Name cannot be blank.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			if (cbo == this.cboProjects) {
				// ExecuteNonQuery binds values by position, so the new name must come before the
				// ID to fill the two ? marks in order.
				this.ExecuteNonQuery(@"UPDATE Projects SET ProjectName=? WHERE ProjectID=?", strNewName, cbo.SelectedValue);
			}
			else {
				this.ExecuteNonQuery(@"UPDATE Tasks SET TaskName=? WHERE TaskID=?", strNewName, cbo.SelectedValue);
			}
			// Reloading with the current IDs keeps both selections while showing the new name.
			this.ReloadLists(Convert.ToInt32(this.cboProjects.SelectedValue), Convert.ToInt32(this.cboTasks.SelectedValue));
		}

		private void cmiDelete_Click(object sender, System.EventArgs e) {
			if (this.TimerEnabled) {
				// The timer is stopped first, so a running period is offered for recording before
				// its project or task leaves the list.
				this.StopTimer();
			}
			// A deleted row is only made inactive, so its recorded time stays.
			if (this.cmEdit.SourceControl == this.cboProjects) {
				this.ExecuteNonQuery(@"UPDATE Projects SET Active=No WHERE ProjectID=?", this.cboProjects.SelectedValue);
				// A deleted project takes its tasks out of view, so both lists go back to their
				// placeholders.
				this.ReloadLists(0, 0);
			}
			else {
				this.ExecuteNonQuery(@"UPDATE Tasks SET Active=No WHERE TaskID=?", this.cboTasks.SelectedValue);
				this.ReloadLists(Convert.ToInt32(this.cboProjects.SelectedValue), 0);
			}
		}

		private void cmiRefresh_Click(object sender, System.EventArgs e) {
			this.ReloadLists(Convert.ToInt32(this.cboProjects.SelectedValue), Convert.ToInt32(this.cboTasks.SelectedValue));
		}

		#region " Timer related routines "

		/// <summary>
		/// Pausing only stops the ticks; ElapseTime is kept, so unpausing continues from the same
		/// total.
		/// </summary>
		private void PauseUnPauseTimer() {
			if (this.TimerPaused) {
				//unpause timer here
				this.TimerPaused = false;
				this.toolTip1.SetToolTip(this.btnPause, "Pause Timer");
				this.lblElapseTime.BackColor = Color.Green;
				this.toolTip1.SetToolTip(this.lblElapseTime, "Timer is currently running.");
				this.mnuPause.Text = "Pause";
			}
			else {
				//pause timer here
				this.TimerPaused = true;
				this.toolTip1.SetToolTip(this.btnPause, "UnPause Timer");
				this.lblElapseTime.BackColor = Color.Yellow;
				this.toolTip1.SetToolTip(this.lblElapseTime, "Timer is currently paused.");
				this.mnuPause.Text = "UnPause";
			}
			this.timer1.Enabled = !this.TimerPaused;

			// Start stays disabled while paused or running; Stop remains available through the
			// shared start/stop button.
			this.mnuStart.Enabled = !this.TimerPaused & !this.TimerEnabled;
		}

		private void StartStopTimer() {
			if (this.TimerEnabled) {
				this.StopTimer();
			}
			else {
				this.StartTimer();
			}
		}

		private void StartTimer() {
			// Each run starts from zero, and the label shows "0 Hr" until the first tick.
			this.ElapseTime = 0F;
			this.btnStartStop.ImageIndex = 5;	//change image to stop button
			this.toolTip1.SetToolTip(btnStartStop, "Stop Timer");
			this.lblElapseTime.BackColor = Color.Green;
			this.toolTip1.SetToolTip(this.lblElapseTime, "Timer is currently running.");
			this.lblElapseTime.Text = this.ElapseTime.ToString() + " Hr";
			this.TimerEnabled = true;
			// This enables timer1 and clears any pause flag, so a new run always starts unpaused.
			this.EnableDisableTimerRelatedItems();
			this.TimedProjectName = this.cboProjects.Text;
			this.TimedProjectID = Convert.ToInt32(this.cboProjects.SelectedValue);
			this.TimedTaskName = this.cboTasks.Text;
			this.TimedTaskID = Convert.ToInt32(this.cboTasks.SelectedValue);
		}
		
		private void StopTimer() {
			this.btnStartStop.ImageIndex = 4;	//change image to start button
			this.lblElapseTime.BackColor = Color.Red;
			this.toolTip1.SetToolTip(btnStartStop, "Start Timer");
			this.toolTip1.SetToolTip(this.lblElapseTime, "Timer is currently stopped.");
			this.TimerEnabled = false;
			this.EnableDisableTimerRelatedItems();

			// With the defaults of 0.15 hr and 0.05 hr per tick, a run needs about three ticks
			// (nine minutes) before the entry dialog appears.
			if (ElapseTime >= this.MinElapseTime) {
				frmTimeEntry fte = new frmTimeEntry();
				fte.ProjectName = this.TimedProjectName;
				// The project and task are those that StartTimer kept, so a run stopped by
				// choosing another project or task is recorded for the one that was timed.
				fte.ProjectID = this.TimedProjectID;
				fte.TaskName = this.TimedTaskName;
				fte.TaskID = this.TimedTaskID;
				fte.ElapsedTime = this.ElapseTime;
				fte.AllowActualTimeModification = this.blnAllowActualTimeModification;
				fte.ConnectionString = this.DatabaseConnectionString;
				
				// ShowDialog blocks until the entry dialog is closed, so the caller goes on only
				// after the time has been handled.
				fte.ShowDialog(this);
				fte.Close();
				fte.Dispose();
			}
		}

		/// <summary>
		/// Shared by StartTimer and StopTimer so the timer, pause state and menus are always
		/// switched together from TimerEnabled.
		/// </summary>
		private void EnableDisableTimerRelatedItems() {
			this.timer1.Enabled = this.TimerEnabled;
			this.TimerPaused = false;
			this.btnPause.Enabled = this.TimerEnabled;
			this.mnuStart.Enabled = !this.TimerEnabled;
			this.mnuStop.Enabled = this.TimerEnabled;
			this.mnuPause.Enabled = this.TimerEnabled;
		}
		#endregion

		#region " Data Access routines "

		#region " Startup and Configuration routines "

		/// <summary>
		/// The order matters: the files must exist before the config is read, the config must be
		/// read before the interval and database path are built, and the connection string must be
		/// complete before any query runs.
		/// </summary>
		private void PerformStartup() {
			//see if it is a new user
			if (!this.UserFilesExist()) {
				this.InitializeNewUser();
			}

			//we want to load the configuration no matter what because
			//we always need to know the database name and the database connection string
			//NOTE: the try block makes sure that it is a valid User with a valid configuration
			try {
				this.LoadConfiguration();
			}
			catch (NullReferenceException) {
				//user has an incomplete config.xml file, lets rebuild that file
				this.VerifyConfigFile();
				this.LoadConfiguration();
			}

			//set windows form parameters
			this.Opacity = FormOpacity / 100.0;
			this.Location = new System.Drawing.Point(this.StartupXPosition, this.StartupYPosition);
			if (this.StartupMinimized) {
				this.WindowState = FormWindowState.Minimized;
			}

			// With TimerIncrement 3 this gives 3/60 = 0.05 hr per tick and an interval of 180000
			// ms.
			this.TimerDisplayIncrement = (float)this.TimerIncrement / 60;
			this.timer1.Interval = this.TimerIncrement * 60000; //60 sec per minute; 1000 milliseconds per second

			string strDBpath = this.UserAppDataPath + "\\" + this.DatabaseFilename;
			this.DatabaseConnectionString = this.DatabaseConnectionString.Replace("{0}", strDBpath);

			//load Projects database
			GetProjectsDataSet();
			this.cboProjects.DataSource = this.ProjectsDataSet.Tables[0].DefaultView;
			this.cboProjects.DisplayMember = "ProjectName";
			this.cboProjects.ValueMember = "ProjectID";

			// The list starts on the placeholder, so this is normally 0 and the task list holds
			// only its placeholder.
			this.CurrentProjectID = Convert.ToInt32(cboProjects.SelectedValue);
			this.LoadTaskList(CurrentProjectID);
		}

		/// <summary>
		/// Returns false at the first missing file; both files must be present for an existing
		/// user.
		/// </summary>
		private bool UserFilesExist() {
			//verify all user required files are
			//present in the user data directory
			bool FilesExists = true;
			string strFilename=string.Empty;
			foreach (string Filename in UserFilesArray) {
				strFilename = this.UserAppDataPath + "\\" + Filename;
				if (!File.Exists(strFilename)) {
					FilesExists = false;
					break;
				}
			}
			if (FilesExists) {
				return true;
			}
			else {
				return false;
			}
		}

		private void InitializeNewUser(){
			//copy necessary files from the application directory
			//to the user directory
			string strFileToPath = string.Empty;
			string strFileFromPath = string.Empty;
			foreach (string Filename in UserFilesArray) {
				strFileFromPath = this.ApplicationDirectory + "\\" + Filename;
				strFileToPath = this.UserAppDataPath + "\\" + Filename;
				// An existing user file is kept as it is.
				if (File.Exists(strFileToPath)) {
					continue;
				}
				try {
					File.Copy(strFileFromPath, strFileToPath, false);
					//set file attributes to normal
					File.SetAttributes(strFileToPath, FileAttributes.Normal);
				}
				catch (FileNotFoundException efnf) {
					//display an error and return
					MessageBox.Show("A File Not Found error has occurred while setting up Time Tracker.net for your user account.\n\nThe exact error was:\n" + efnf.Message, "File Not Found Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				}
			}
			// Set even when a copy failed; a missing config then fails in LoadConfiguration.
			this.NewUser = true;
		}

		private void LoadConfiguration() {
			string ConfigFilename = this.UserAppDataPath + "\\" + this.UserFilesArray[0];
			this.ConfigXML = new XmlDocument();
			this.ConfigXML.Load(ConfigFilename);

			// For a new user only XPos is computed and saved; the other settings keep their field
			// defaults.
			if (this.NewUser) {
				int ScreenWidth = SystemInformation.WorkingArea.Width;
				int FormWidth = this.Width;
				// Example: a working area 1280 wide and a form 400 wide give X = 1280 - 400 - 50 =
				// 830, with Y left at 0.
				this.StartupXPosition = ScreenWidth - FormWidth - DEFAULT_RIGHT_OFFSET;
				XmlNode FormNode = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form");
				FormNode.Attributes.GetNamedItem("XPos").Value = this.StartupXPosition.ToString();
				this.ConfigXML.Save(ConfigFilename);
			}
			else {
				// Each lookup throws NullReferenceException when its node or attribute is missing,
				// which PerformStartup catches to repair the file.
				this.StartupXPosition = Convert.ToInt32(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("XPos").Value);
				this.StartupYPosition = Convert.ToInt32(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("YPos").Value);
				this.StartupMinimized = Convert.ToBoolean(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("Minimised").Value);
				this.FormOpacity = Convert.ToInt32(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("Opacity").Value);
				// DatabaseFilename sets the connection path, while the file check at startup
				// always looks for the name held in UserFilesArray.
				this.DatabaseFilename = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Database").Attributes.GetNamedItem("Filename").Value;
				this.MinElapseTime = Convert.ToSingle(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("MinElapseTime").Value);
				this.TimerIncrement = Convert.ToInt32(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("TimerIncrement").Value);
				this.blnAllowActualTimeModification = Convert.ToBoolean(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("AllowActualTimeModification").Value);
				this.AutoStartTimer = Convert.ToBoolean(this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("AutoStartTimer").Value);
			}
		}
		#endregion

		#region " Project routines "

		private void GetProjectsDataSet() {
			// get the list of Projects (Active=Y) from the database
			this.ProjectsDataSet = new DataSet("ProjectList");
			string strSQL = @"SELECT ProjectID, ProjectName FROM Projects WHERE Active=Yes ORDER BY ProjectName";
			OleDbDataAdapter da = new OleDbDataAdapter(strSQL, this.DatabaseConnectionString);
			da.Fill(this.ProjectsDataSet);
			da.Dispose();
			
			//insert the first row into the dataset
			DataRow dr;
			// The placeholder is row 0 with ID 0; the selection handlers and ReloadLists rely on
			// index 0 and ID 0 meaning "none".
			dr = this.ProjectsDataSet.Tables[0].NewRow();
			dr["ProjectID"] = 0;
			dr["ProjectName"] = "Select a Project";
			this.ProjectsDataSet.Tables[0].Rows.InsertAt(dr, 0);
			// Accepting changes keeps the inserted placeholder from counting as a pending change
			// in the check on close.
			this.ProjectsDataSet.AcceptChanges();
		}

		private void AddNewProject(string ProjectName) {
			string strSQL = @"INSERT INTO Projects (ProjectName, Active) VALUES(?, Yes)";
			OleDbConnection cn = new OleDbConnection(this.DatabaseConnectionString);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand(strSQL, cn);
			try {
				// OLE DB ignores the parameter name and fills ? marks by position.
				cmd.Parameters.AddWithValue("@ProjectName", ProjectName);
				cmd.ExecuteNonQuery();
			}
			finally {
				cn.Close();
				cmd.Dispose();
				cn.Dispose();
			}
		}
		#endregion

		#region " Task routines "

		private void LoadTaskList(int ProjectID) {
			//create the task dataset
			string strSQL = @"SELECT TaskID, TaskName FROM Tasks WHERE Active=Yes AND ProjectID=" + ProjectID.ToString() + " ORDER BY TaskName";
			OleDbDataAdapter da = new OleDbDataAdapter(strSQL, this.DatabaseConnectionString); 
			this.TasksDataSet = new DataSet("TaskList");
			da.Fill(this.TasksDataSet);
			da.Dispose();
			//insert the first row into the dataset
			DataRow dr;
			dr = this.TasksDataSet.Tables[0].NewRow();
			dr["TaskID"] = 0;
			dr["TaskName"] = "Select a Task";
			this.TasksDataSet.Tables[0].Rows.InsertAt(dr, 0);
			TasksDataSet.AcceptChanges();
			//load the combobox
			cboTasks.DataSource = this.TasksDataSet.Tables[0].DefaultView;
			cboTasks.DisplayMember = "TaskName";
			cboTasks.ValueMember = "TaskID";
		}

		/// <summary>
		/// Values fill the ? marks strictly in the order given, since OLE DB binds by position and
		/// every parameter here is named "?".
		/// </summary>
		private void ExecuteNonQuery(string strSQL, params object[] Values) {
			OleDbConnection cn = new OleDbConnection(this.DatabaseConnectionString);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand(strSQL, cn);
			try {
				foreach (object Value in Values) {
					cmd.Parameters.AddWithValue("?", Value);
				}
				cmd.ExecuteNonQuery();
			}
			finally {
				cn.Close();
				cmd.Dispose();
				cn.Dispose();
			}
		}

		private void AddNewTask(int ProjectID, string TaskName) {
			string strSQL = @"INSERT INTO Tasks (ProjectID, TaskName, Active) VALUES(?, ?, Yes)";
			OleDbConnection cn = new OleDbConnection(this.DatabaseConnectionString);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand(strSQL, cn);
			try {
				cmd.Parameters.AddWithValue("@ProjectID", ProjectID);
				cmd.Parameters.AddWithValue("@TaskName", TaskName);
				cmd.ExecuteNonQuery();
			}
			finally {
				cn.Close();
				cmd.Dispose();
				cn.Dispose();
			}
		}

		#endregion

		#region " UI Utility routines "

		private void ProcessNewProjectEntry() {
			if (this.TimerEnabled) {
				this.StopTimer();
			}
			// Start is disabled because the task list is reloaded for the new project and returns
			// to its placeholder.
			this.btnStartStop.Enabled = false;
			string strNewProjectName = this.cboProjects.Text;
			if (strNewProjectName.Trim() == string.Empty) {
				MessageBox.Show("New Project Name cannot be blank.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				// On a blank name the list goes back to the placeholder and nothing is written.
				this.cboProjects.SelectedIndex = 0;
				return;
			}
			this.AddNewProject(strNewProjectName);
			this.GetProjectsDataSet();
			cboProjects.DataSource = this.ProjectsDataSet.Tables[0].DefaultView;
			// FindString selects the first entry whose text starts with the typed name, and that
			// entry's ID becomes the current project.
			cboProjects.SelectedIndex = cboProjects.FindString(strNewProjectName);
			this.CurrentProjectID = Convert.ToInt32(cboProjects.SelectedValue);
			this.cboTasks.Enabled = true;
			this.LoadTaskList(CurrentProjectID);
		}

		private void ProcessNewTaskEntry() {
			if (this.TimerEnabled) {
				this.StopTimer();
			}
			string strNewTaskName = this.cboTasks.Text;
			if (strNewTaskName.Trim() == string.Empty) {
				MessageBox.Show("New Task Name cannot be blank.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				this.cboTasks.SelectedIndex = 0;
				return;
			}
			// The new task belongs to CurrentProjectID, set the last time a project was chosen or
			// added.
			this.AddNewTask(CurrentProjectID, strNewTaskName);
			this.LoadTaskList(CurrentProjectID);
			cboTasks.DataSource = this.TasksDataSet.Tables[0].DefaultView;
			cboTasks.SelectedIndex = cboTasks.FindString(strNewTaskName);
			this.CurrentTaskID = Convert.ToInt32(cboTasks.SelectedValue);
			this.btnStartStop.Enabled = true;
		}

		/// <summary>
		/// Used after edit, delete and refresh so both lists, the current IDs, the task box, the
		/// Start button and the title stay consistent.
		/// </summary>
		private void ReloadLists(int ProjectID, int TaskID) {
			// Reads both lists again and chooses the given project and task where they are still
			// active, else the placeholder.
			this.GetProjectsDataSet();
			this.cboProjects.DataSource = this.ProjectsDataSet.Tables[0].DefaultView;
			this.cboProjects.SelectedValue = ProjectID;
			if (this.cboProjects.SelectedIndex < 0) {
				this.cboProjects.SelectedIndex = 0;
			}
			this.CurrentProjectID = Convert.ToInt32(this.cboProjects.SelectedValue);
			// Tasks are editable only when a real project is chosen, and Start only when a real
			// task is, matching the selection handlers.
			this.cboTasks.Enabled = this.CurrentProjectID > 0;
			this.LoadTaskList(this.CurrentProjectID);
			this.cboTasks.SelectedValue = TaskID;
			if (this.cboTasks.SelectedIndex < 0) {
				this.cboTasks.SelectedIndex = 0;
			}
			this.CurrentTaskID = Convert.ToInt32(this.cboTasks.SelectedValue);
			this.btnStartStop.Enabled = this.CurrentTaskID > 0;
			this.UpdateAppTitle();
		}

		private void UpdateAppTitle(){
			string strAppTitle = string.Empty;
			// Example: project "Alpha" and task "Design" give "Alpha: Design - " followed by the
			// product name; if either is the placeholder, only the product name is shown.
			if (this.cboProjects.SelectedIndex>0 && this.cboTasks.SelectedIndex>0){
				strAppTitle = this.cboProjects.Text + ": " + this.cboTasks.Text + " - " + Application.ProductName;	
			}
			else {
				strAppTitle = Application.ProductName;
			}
			this.Text = strAppTitle;
		}
		#endregion
		
		#region " Config routines "
		/// <summary>
		/// Runs only after LoadConfiguration has failed; it adds missing nodes and attributes with
		/// defaults so the second load can read every value.
		/// </summary>
		private void VerifyConfigFile() {

			string ConfigFilename = this.UserAppDataPath + "\\" + this.UserFilesArray[0];
			this.ConfigXML = new XmlDocument();
			this.ConfigXML.Load(ConfigFilename);

			//loop through the config file and check to see if all the required nodes and attributes are present
			if (ConfigXML.SelectSingleNode("/TimeTrackerNet")==null) {
				//config file is entirely corrupt, treat as new user and return
				this.NewUser=true;
				// Without the root or Startup node nothing can be patched, so the installed config
				// file overwrites the user's copy, and NewUser makes the next load place the
				// window afresh.
				File.Copy(this.ApplicationDirectory + "\\" + this.UserFilesArray[0], ConfigFilename, true);
				return;
			}
			if (ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup")==null) {
				//config file is entirely corrupt, treat as new user and return
				this.NewUser=true;
				File.Copy(this.ApplicationDirectory + "\\" + this.UserFilesArray[0], ConfigFilename, true);
				return;
			}
			XmlNode node;
			// Missing child nodes are created empty first, so the attribute checks below can add
			// their values to them.
			if (ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form")==null) {
				//create this node
				node = ConfigXML.CreateNode(XmlNodeType.Element, "Form", string.Empty);
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup").AppendChild(node);
			}
			if (ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Database")==null) {
				//create this node
				node = ConfigXML.CreateNode(XmlNodeType.Element, "Database", string.Empty);
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup").AppendChild(node);
			}
			if (ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings")==null) {
				//create this node
				node = ConfigXML.CreateNode(XmlNodeType.Element, "Settings", string.Empty);
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup").AppendChild(node);
			}

			XmlAttribute att;
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("XPos") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("XPos");
				att.Value = "0";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("YPos") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("YPos");
				att.Value = "0";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("Minimised") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("Minimised");
				att.Value = "false";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.GetNamedItem("Opacity") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("Opacity");
				att.Value = "100";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Database").Attributes.GetNamedItem("Filename") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("Filename");
				att.Value = "TimeTrackerNet.mdb";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Database").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("MinElapseTime") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("MinElapseTime");
				// This default of 0.05 hr differs from the 0.15 hr held in the field when the file
				// is not read.
				att.Value = "0.05";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("TimerIncrement") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("TimerIncrement");
				att.Value = "3";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("AllowActualTimeModification") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("AllowActualTimeModification");
				att.Value = "false";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.Append(att);
			}
			if ( ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.GetNamedItem("AutoStartTimer") == null) {
				//create the attribute
				att = ConfigXML.CreateAttribute("AutoStartTimer");
				att.Value = "false";
				ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings").Attributes.Append(att);
			}
			// The patched file is saved so the next LoadConfiguration reads it from disk with
			// every value present.
			ConfigXML.Save(ConfigFilename);
		}
		#endregion

		#endregion

	}
}
