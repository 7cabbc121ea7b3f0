/*
 * Drives frmMain as a user would, with xUnit. Each test gets a fresh per-user folder and seeds
 * config.xml and the database from the build folder. The form's private handlers are called by
 * reflection instead of through real input. Modal dialogs opened by those handlers are answered by
 * Answer, which queues its steps on a timer before the blocking call. Results are checked in the
 * form's controls and fields, in config.xml, and by querying the database through the program's
 * own OleDbDataAdapter. Parallel runs are turned off because every test sets the same process-wide
 * environment variable.
 */
extern alias app;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using OleDbDataAdapter = app::System.Data.OleDb.OleDbDataAdapter;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeTrackerNet.Tests {
	// Every test is a new user: Mono puts Application.UserAppDataPath under XDG_CONFIG_HOME,
	// which each test points at a fresh folder. frmMain is created and shown as Main does it,
	// and its own handlers are called as the controls call them.
	public class frmMainTests {
		/// <summary>
		/// xUnit makes a new instance for each test, so this runs before every test and points it
		/// at a folder path no earlier test used.
		/// </summary>
		public frmMainTests() {
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
		}

		[Fact]
		public void ANewUsersStartCopiesTheUserFilesAndPlacesTheBarAtTheRight() {
			// Seed fills the test host's user folder so the frmMain made here can be built. That
			// need not be the folder Run checks, which ProgramFolder derives from the executable.
			Seed();
			frmMain f = new frmMain();
			// The expected X comes from the form's width. For example, a working area 1280 wide
			// and a bar 200 wide give 1030.
			int XPos = SystemInformation.WorkingArea.Width - f.Width - 50;
			f.Dispose();
			string Folder = Run();
			Assert.True(File.Exists(Path.Combine(Folder, "TimeTrackerNet.mdb")));
			Assert.Equal(XPos.ToString(), XPosOf(Folder));
		}

		[Fact]
		public void StartRepairsAConfigThatLacksAnElementOrAnAttribute() {
			Start().Close();
			XmlDocument x = new XmlDocument();
			x.Load(UserFile("config.xml"));
			XmlNode Startup = x.SelectSingleNode("/TimeTrackerNet/Startup");
			// Removing the Database element and one Settings attribute makes the next Start
			// rebuild them. The rebuilt increment of 3 minutes gives the 180000 ms interval
			// asserted below.
			Startup.RemoveChild(Startup.SelectSingleNode("Database"));
			Startup.SelectSingleNode("Settings").Attributes.RemoveNamedItem("TimerIncrement");
			x.Save(UserFile("config.xml"));
			frmMain f = Start();
			Assert.Equal("TimeTrackerNet.mdb", ConfigNode("Database").Attributes["Filename"].Value);
			Assert.Equal("3", ConfigNode("Settings").Attributes["TimerIncrement"].Value);
			Assert.Equal(180000, ((Timer)Get(f, "timer1")).Interval);
			f.Close();
		}

		[Fact]
		public void StartKeepsAUserFileThatIsThereAndCopiesTheMissingOne() {
			string Folder = ProgramFolder();
			Directory.CreateDirectory(Folder);
			string Config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.xml"));
			// Only YPos is changed, so the assertion can tell this file from a fresh copy. The
			// database is left missing for the program to copy.
			File.WriteAllText(Path.Combine(Folder, "config.xml"), Config.Replace("YPos=\"0\"", "YPos=\"40\""));
			Run();
			Assert.True(File.Exists(Path.Combine(Folder, "TimeTrackerNet.mdb")));
			Assert.Contains("YPos=\"40\"", File.ReadAllText(Path.Combine(Folder, "config.xml")));
		}

		[Fact]
		public void ChoosingAProjectLoadsItsTasksAndThePlaceholderDisablesThem() {
			frmMain f = StartWithTasks();
			Assert.Equal("Build", Projects(f).GetItemText(Projects(f).Items[1]));
			// The asserts show a placeholder at 0 and then Build at 1 ahead of Run, so index 2
			// chooses Run.
			Choose(f, Projects(f), 2);
			Assert.True(Tasks(f).Enabled);
			Assert.Equal("Walk", Tasks(f).GetItemText(Tasks(f).Items[1]));
			// Two items: the placeholder and Walk, the one task made under Run.
			Assert.Equal(2, Tasks(f).Items.Count);
			Assert.False(((Button)Get(f, "btnStartStop")).Enabled);
			Choose(f, Projects(f), 0);
			Assert.False(Tasks(f).Enabled);
			Assert.False(((Button)Get(f, "btnPause")).Enabled);
			f.Close();
		}

		[Fact]
		public void AddingAProjectByEnterOrByLeavingTheBoxStoresAndChoosesIt() {
			frmMain f = Start();
			Enter(f, Projects(f), "Build");
			TypeIn(Projects(f), "Alpha");
			// Alpha is added through the Validating handler rather than Enter, so Build and Alpha
			// give two active rows.
			Call(f, "cboProjects_Validating", Projects(f), new CancelEventArgs());
			Assert.Equal("Alpha", Projects(f).Text);
			Assert.True(Tasks(f).Enabled);
			Assert.Equal(2, Query("SELECT ProjectID FROM Projects WHERE Active=Yes").Rows.Count);
			f.Close();
		}

		[Fact]
		public void ABlankNameWarnsAndStoresNothing() {
			frmMain f = Start();
			string Caption = null;
			// Answer must be set up before Enter, because the warning box is modal and Enter does
			// not return until it closes.
			Answer(mb => { Caption = mb.Text; mb.Close(); });
			Enter(f, Projects(f), " ");
			Assert.Equal("Data Validation Error", Caption);
			Assert.Equal(0, Projects(f).SelectedIndex);
			Assert.Equal(0, Query("SELECT ProjectID FROM Projects").Rows.Count);
			f.Close();
		}

		[Fact]
		public void AddingATaskStoresItUnderTheProjectChoosesItAndEnablesStart() {
			frmMain f = Start();
			Enter(f, Projects(f), "Build");
			Enter(f, Tasks(f), "Code");
			Assert.Equal("Code", Tasks(f).Text);
			Assert.True(((Button)Get(f, "btnStartStop")).Enabled);
			Assert.Equal("Build", Query("SELECT Projects.ProjectName FROM Tasks INNER JOIN Projects ON Tasks.ProjectID = Projects.ProjectID").Rows[0][0]);
			f.Close();
		}

		[Fact]
		public void ChoosingATaskEnablesStartTitlesTheBarAndAutoStartsTheTimer() {
			StartWithTasks().Close();
			SetConfig("Settings", "AutoStartTimer", "true");
			frmMain f = Start();
			Choose(f, Projects(f), 1);
			Choose(f, Tasks(f), 2);
			Assert.True(((Button)Get(f, "btnStartStop")).Enabled);
			// Build's tasks list as placeholder, Code, Test, so index 2 is Test.
			Assert.Equal("Build: Test - Time Tracker.net", f.Text);
			Assert.True((bool)Get(f, "TimerEnabled"));
			f.Close();
		}

		[Fact]
		public void StartTicksAndStopDropsARunShorterThanMinElapseTime() {
			frmMain f = StartWithTasks();
			Label lbl = (Label)Get(f, "lblElapseTime");
			Click(f, "btnStartStop_Click");
			Assert.Equal(Color.Green, lbl.BackColor);
			Assert.True(((MenuItem)Get(f, "mnuStop")).Enabled);
			// Two ticks read 0.1000 Hr, so each tick adds 0.05 hours, the default 3-minute
			// increment. A run that stops at 0.1 hours is short enough that nothing is stored.
			Tick(f, 2);
			Assert.Equal("0.1000 Hr", lbl.Text);
			Click(f, "mnuStop_Click");
			Assert.Equal(Color.Red, lbl.BackColor);
			Assert.False(((MenuItem)Get(f, "mnuStop")).Enabled);
			Assert.Equal(0, Query("SELECT EntryID FROM TimeEntries").Rows.Count);
			f.Close();
		}

		[Fact]
		public void PauseStopsTheTicksAndPauseAgainResumesThem() {
			frmMain f = StartWithTasks();
			Timer t = (Timer)Get(f, "timer1");
			Click(f, "mnuStart_Click");
			Click(f, "btnPause_Click");
			Assert.Equal(Color.Yellow, ((Label)Get(f, "lblElapseTime")).BackColor);
			Assert.False(t.Enabled);
			Assert.Equal("UnPause", ((MenuItem)Get(f, "mnuPause")).Text);
			Click(f, "mnuPause_Click");
			Assert.True(t.Enabled);
			f.Close();
		}

		[Fact]
		public void ARunStoppedByChoosingAnotherTaskOrProjectIsSavedForTheTimedOne() {
			frmMain f = StartWithTasks();
			Click(f, "btnStartStop_Click");
			// Four ticks make 0.2 hours, enough for the stop to open the time entry dialog.
			Tick(f, 4);
			bool ReadOnly = false;
			// The flag is read inside the dialog, while it is open. It is true because the seeded
			// config leaves AllowActualTimeModification off.
			Answer(d => { ReadOnly = ((TextBox)d.Controls.Find("txtActualTime", true)[0]).ReadOnly; Press(d, "btnSave"); });
			Choose(f, Tasks(f), 2);
			Assert.False((bool)Get(f, "TimerEnabled"));
			Assert.True(ReadOnly);
			Click(f, "btnStartStop_Click");
			Tick(f, 4);
			Answer(d => Press(d, "btnSave"));
			Choose(f, Projects(f), 2);
			// Rows come back in EntryID order: the first run was on Code, the second on Test after
			// the task change.
			DataTable dt = Query("SELECT Projects.ProjectName, Tasks.TaskName, ElapsedTime, ActualTime FROM (TimeEntries INNER JOIN Projects ON TimeEntries.ProjectID = Projects.ProjectID) INNER JOIN Tasks ON TimeEntries.TaskID = Tasks.TaskID ORDER BY EntryID");
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal("Build", dt.Rows[0][0]);
			Assert.Equal("Code", dt.Rows[0][1]);
			Assert.Equal(0.2, Convert.ToDouble(dt.Rows[0][2]), 4);
			Assert.Equal(0.2, Convert.ToDouble(dt.Rows[0][3]), 4);
			Assert.Equal("Test", dt.Rows[1][1]);
			f.Close();
		}

		[Fact]
		public void AnActualTimeThatIsNoNumberIsRefusedAndAChangedOneIsStored() {
			StartWithTasks().Close();
			SetConfig("Settings", "AllowActualTimeModification", "true");
			frmMain f = Start();
			Choose(f, Projects(f), 1);
			Choose(f, Tasks(f), 1);
			Click(f, "btnStartStop_Click");
			Tick(f, 4);
			string Caption = null;
			// Three steps, in order: type x and save, close the warning that follows, then type
			// 1.5 into the still-open dialog and save.
			Answer(d => { Fill(d, "txtActualTime", "x"); Press(d, "btnSave"); }, mb => { Caption = mb.Text; mb.Close(); }, d => { Fill(d, "txtActualTime", "1.5"); Press(d, "btnSave"); });
			Click(f, "btnStartStop_Click");
			Assert.Equal("Data Validation Error", Caption);
			DataTable dt = Query("SELECT ActualTime FROM TimeEntries");
			Assert.Equal(1, dt.Rows.Count);
			Assert.Equal(1.5, Convert.ToDouble(dt.Rows[0][0]));
			f.Close();
		}

		[Fact]
		public void ConfigOkWritesSettingsThatOutliveAMovedBarAndTheNextStartReads() {
			frmMain f = Start();
			// A TimerIncrement of 1 minute gives the 60000 ms interval asserted after the restart.
			Answer(d => { Fill(d, "txtTimerIncrement", "1"); ((CheckBox)d.Controls.Find("chkAutoStartTimer", true)[0]).Checked = true; Press(d, "btnOK"); });
			Click(f, "mnuConfig_Click");
			// Moving the bar makes the close rewrite config.xml. The asserts after the restart
			// show that this rewrite keeps the settings the dialog saved.
			f.Location = new Point(10, 20);
			f.Close();
			f = Start();
			Assert.Equal(60000, ((Timer)Get(f, "timer1")).Interval);
			Assert.True((bool)Get(f, "AutoStartTimer"));
			f.Close();
		}

		[Fact]
		public void ConfigRefusesATimerIncrementUnderOneAndWritesNothing() {
			frmMain f = Start();
			string Before = File.ReadAllText(UserFile("config.xml"));
			string Caption = null;
			// Cancel closes the dialog after the refused OK, so the file must still equal the copy
			// read before.
			Answer(d => { Fill(d, "txtTimerIncrement", "0"); Press(d, "btnOK"); }, mb => { Caption = mb.Text; mb.Close(); }, d => Press(d, "btnCancel"));
			Click(f, "mnuConfig_Click");
			Assert.Equal("Data Validation Error", Caption);
			Assert.Equal(Before, File.ReadAllText(UserFile("config.xml")));
			f.Close();
		}

		[Fact]
		public void EditRenamesTheChosenTaskAndKeepsItChosen() {
			frmMain f = StartWithTasks();
			OpenMenu(f, Tasks(f));
			// The edit dialog is driven by position: its first control takes the new name, and its
			// AcceptButton confirms it.
			Answer(d => { d.Controls[0].Text = "Review"; d.AcceptButton.PerformClick(); });
			Click(f, "cmiEdit_Click");
			Assert.Equal("Review", Tasks(f).Text);
			Assert.Equal("Build: Review - Time Tracker.net", f.Text);
			Assert.Equal("Review", Query("SELECT TaskName FROM Tasks ORDER BY TaskName").Rows[0][0]);
			f.Close();
		}

		[Fact]
		public void DeleteMakesTheChosenProjectInactiveAndKeepsItsTime() {
			frmMain f = StartWithTasks();
			Click(f, "btnStartStop_Click");
			Tick(f, 4);
			OpenMenu(f, Projects(f));
			Answer(d => Press(d, "btnSave"));
			Click(f, "cmiDelete_Click");
			// Two items remain, the placeholder and Run, while Build's saved entry stays in
			// TimeEntries.
			Assert.Equal(2, Projects(f).Items.Count);
			Assert.Equal(0, Projects(f).SelectedIndex);
			Assert.False(Tasks(f).Enabled);
			Assert.False(((Button)Get(f, "btnStartStop")).Enabled);
			Assert.Equal(1, Query("SELECT EntryID FROM TimeEntries").Rows.Count);
			f.Close();
		}

		[Fact]
		public void RefreshReadsTheListsAgainAndKeepsTheChoice() {
			frmMain f = StartWithTasks();
			// A second form on the same files adds Alpha. f sees it only after Refresh, which
			// gives placeholder, Alpha, Build and Run.
			frmMain Other = new frmMain();
			Enter(Other, Projects(Other), "Alpha");
			Other.Dispose();
			Click(f, "cmiRefresh_Click");
			Assert.Equal(4, Projects(f).Items.Count);
			Assert.Equal("Build", Projects(f).Text);
			Assert.Equal("Code", Tasks(f).Text);
			f.Close();
		}

		[Fact]
		public void ReportShowsTheHoursPerProjectAndTask() {
			frmMain f = StartWithTasks();
			// Two runs of 0.2 hours on Code add up to a single report row of 0.4000.
			for (int i = 1; i <= 2; i++) {
				Click(f, "btnStartStop_Click");
				Tick(f, 4);
				Answer(d => Press(d, "btnSave"));
				Click(f, "btnStartStop_Click");
			}
			ListView Report = null;
			Answer(d => { Report = (ListView)d.Controls.Find("lvwReport", true)[0]; d.Close(); });
			Click(f, "mnuReport_Click");
			Assert.Single(Report.Items);
			Assert.Equal("Code", Report.Items[0].SubItems[1].Text);
			Assert.Equal("0.4000", Report.Items[0].SubItems[2].Text);
			f.Close();
		}

		[Fact]
		public void ClosingWritesAMovedPositionForTheNextStartAndLeavesAnUnmovedBarsFile() {
			Start().Close();
			string Before = File.ReadAllText(UserFile("config.xml"));
			// Starting and closing without moving the bar must leave the file unchanged, byte for
			// byte.
			Start().Close();
			Assert.Equal(Before, File.ReadAllText(UserFile("config.xml")));
			frmMain f = Start();
			f.Location = new Point(10, 20);
			f.Close();
			Assert.Equal(new Point(10, 20), Start().Location);
		}

		#region " Helpers "

		static string UserFile(string Name) {
			return Path.Combine(Application.UserAppDataPath, Name);
		}

		static object Call(object Target, string Name, params object[] Args) {
			// Finds private instance methods by name. An unknown name leaves GetMethod returning
			// null, and the Invoke then throws.
			return Target.GetType().GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, Args);
		}

		static object Get(object Target, string Name) {
			return Target.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Target);
		}

		static void Set(object Target, string Name, object Value) {
			Target.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Target, Value);
		}

		static ComboBox Projects(frmMain f) {
			return (ComboBox)Get(f, "cboProjects");
		}

		static ComboBox Tasks(frmMain f) {
			return (ComboBox)Get(f, "cboTasks");
		}

		// The test host does not run from the program's folder, where InitializeNewUser finds a
		// new user's files, so they are put in place as it copies them.
		static void Seed() {
			// Files that already exist are kept, so a config that a test changed before a later
			// Start keeps its changes.
			foreach (string Name in new string[] { "config.xml", "TimeTrackerNet.mdb" }) {
				if (!File.Exists(UserFile(Name))) {
					File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name), UserFile(Name));
				}
			}
		}

		static frmMain Start() {
			Seed();
			frmMain f = new frmMain();
			f.Show();
			return f;
		}

		// The user folder of the program itself, as Application.UserAppDataPath makes it.
		static string ProgramFolder() {
			// Reads the version info from the executable file, so the path follows the program's
			// assembly and not the test host's.
			FileVersionInfo v = FileVersionInfo.GetVersionInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TimeTrackerNet.exe"));
			return Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), v.CompanyName, v.ProductName, v.ProductVersion);
		}

		static string XPosOf(string Folder) {
			XmlDocument x = new XmlDocument();
			x.Load(Path.Combine(Folder, "config.xml"));
			return x.SelectSingleNode("/TimeTrackerNet/Startup/Form").Attributes["XPos"].Value;
		}

		// Runs the program in a process of its own, as a user starts it, until its start has
		// written XPos; it must still be running then.
		static string Run() {
			string Folder = ProgramFolder();
			// The process runs the built executable under mono, separate from the test host.
			Process p = Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TimeTrackerNet.exe") + "\"");
			// Polls every 100 ms for up to 300 rounds, about 30 seconds. XPos differs from 0 once
			// the start has placed the bar. The catch waits out rounds where the file is missing
			// or cannot yet be read.
			for (int i = 0; i < 300 && !p.HasExited; i++) {
				Thread.Sleep(100);
				try {
					if (XPosOf(Folder) != "0") {
						break;
					}
				}
				catch (Exception) {
				}
			}
			// A program that exits before writing XPos fails here. Otherwise Kill ends it.
			Assert.False(p.HasExited);
			p.Kill();
			return Folder;
		}

		static void TypeIn(ComboBox cbo, string Name) {
			cbo.Text = Name;
			// A key typed in Mono's ComboBox leaves no item chosen.
			typeof(ComboBox).GetField("selected_index", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cbo, -1);
		}

		// Types a new name and presses Enter, as a user adds a project or task.
		static void Enter(frmMain f, ComboBox cbo, string Name) {
			TypeIn(cbo, Name);
			// The handler name is built from the control's Name, for example cboProjects_KeyUp.
			Call(f, cbo.Name + "_KeyUp", cbo, new KeyEventArgs(Keys.Return));
		}

		static void Choose(frmMain f, ComboBox cbo, int Index) {
			// SelectionChangeCommitted is raised only for a user's choice, not when SelectedIndex
			// is set in code, so the handler is called here.
			cbo.SelectedIndex = Index;
			Call(f, cbo.Name + "_SelectionChangeCommitted", cbo, EventArgs.Empty);
		}

		// A bar with two projects, and Build chosen with the tasks Code and Test.
		static frmMain StartWithTasks() {
			frmMain f = Start();
			Enter(f, Projects(f), "Run");
			Enter(f, Tasks(f), "Walk");
			Enter(f, Projects(f), "Build");
			Enter(f, Tasks(f), "Test");
			Enter(f, Tasks(f), "Code");
			return f;
		}

		// Opens the lists' menu on a list, as a right-click does.
		static void OpenMenu(frmMain f, ComboBox cbo) {
			// Sets Mono's private src_control field on the context menu, the field a right-click
			// on this list would set.
			typeof(ContextMenu).GetField("src_control", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Get(f, "cmEdit"), cbo);
		}

		static void Click(object Target, string Handler) {
			Call(Target, Handler, null, EventArgs.Empty);
		}

		static void Tick(frmMain f, int Ticks) {
			for (int i = 0; i < Ticks; i++) {
				// Calls the tick handler directly, so a run takes no real time and each call adds
				// one increment.
				Click(f, "timer1_Tick");
			}
		}

		static DataTable Query(string strSQL) {
			DataSet ds = new DataSet();
			// Opens the database copy in this host's user folder, the same file the form under
			// test uses.
			OleDbDataAdapter da = new OleDbDataAdapter(strSQL, "Data Source=" + UserFile("TimeTrackerNet.mdb"));
			da.Fill(ds);
			return ds.Tables[0];
		}

		static XmlNode ConfigNode(string Element) {
			XmlDocument x = new XmlDocument();
			x.Load(UserFile("config.xml"));
			return x.SelectSingleNode("/TimeTrackerNet/Startup/" + Element);
		}

		static void SetConfig(string Element, string Attribute, string Value) {
			XmlDocument x = new XmlDocument();
			x.Load(UserFile("config.xml"));
			x.SelectSingleNode("/TimeTrackerNet/Startup/" + Element).Attributes[Attribute].Value = Value;
			x.Save(UserFile("config.xml"));
		}

		// Answers the modal windows that the next call opens, in turn, one step each, from the
		// window's own message loop.
		static void Answer(params Action<Form>[] Steps) {
			Timer t = new Timer();
			t.Interval = 100;
			int i = 0;
			Form Last = null;
			t.Tick += delegate {
				// The newest open form is the one answered. Comparing with Last keeps one window
				// from getting two steps on later ticks.
				Form f = Application.OpenForms[Application.OpenForms.Count - 1];
				if (f.Modal && f != Last && i < Steps.Length) {
					Last = f;
					// The timer stops once it has handed out the last step.
					if (++i == Steps.Length) {
						t.Stop();
					}
					Action<Form> Step = Steps[i - 1];
					// BeginInvoke runs the step after this tick returns, inside the dialog's
					// message loop. A step that opens another modal window therefore does not
					// block the timer from answering it.
					f.BeginInvoke((MethodInvoker)delegate { Step(f); });
				}
			};
			t.Start();
		}

		static void Fill(Form f, string Name, string Text) {
			f.Controls.Find(Name, true)[0].Text = Text;
		}

		static void Press(Form f, string Name) {
			((Button)f.Controls.Find(Name, true)[0]).PerformClick();
		}

		#endregion
	}
}
