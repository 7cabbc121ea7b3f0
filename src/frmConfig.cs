/*
 * Edits the per-user config.xml as a modal dialog. On Load it reads the file into ConfigXML and
 * copies the Opacity attribute of Startup/Form and four attributes of Startup/Settings into the
 * controls. OK checks the three text boxes, writes all five values back into that same loaded
 * document and saves it, so every other element and attribute keeps the value it had at Load. Load
 * must therefore have run before OK. Cancel closes through its DialogResult and writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace TimeTrackerNet {
	public class frmConfig : System.Windows.Forms.Form {
		/// <summary>
		/// Application.UserAppDataPath is a per-user folder, so each user edits an own copy of
		/// config.xml.
		/// </summary>
		private string ConfigFilename = Application.UserAppDataPath + "\\config.xml";
		/// <summary>
		/// Held from Load to OK, so the save rewrites the whole document read at Load with only the
		/// five edited attributes changed.
		/// </summary>
		private XmlDocument ConfigXML;

		private System.Windows.Forms.Label lblOpacity;
		private System.Windows.Forms.TextBox txtOpacity;
		private System.Windows.Forms.Label lblMinElapseTime;
		private System.Windows.Forms.TextBox txtMinElapseTime;
		private System.Windows.Forms.Label lblTimerIncrement;
		private System.Windows.Forms.TextBox txtTimerIncrement;
		private System.Windows.Forms.CheckBox chkAllowActualTimeModification;
		private System.Windows.Forms.CheckBox chkAutoStartTimer;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmConfig() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.lblOpacity = new System.Windows.Forms.Label();
			this.txtOpacity = new System.Windows.Forms.TextBox();
			this.lblMinElapseTime = new System.Windows.Forms.Label();
			this.txtMinElapseTime = new System.Windows.Forms.TextBox();
			this.lblTimerIncrement = new System.Windows.Forms.Label();
			this.txtTimerIncrement = new System.Windows.Forms.TextBox();
			this.chkAllowActualTimeModification = new System.Windows.Forms.CheckBox();
			this.chkAutoStartTimer = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblOpacity
			// 
			this.lblOpacity.Location = new System.Drawing.Point(8, 10);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(160, 20);
			this.lblOpacity.Text = "Opacity (%):";
			// 
			// txtOpacity
			// 
			this.txtOpacity.Location = new System.Drawing.Point(168, 8);
			this.txtOpacity.Name = "txtOpacity";
			this.txtOpacity.Size = new System.Drawing.Size(56, 20);
			this.txtOpacity.TabIndex = 0;
			// 
			// lblMinElapseTime
			// 
			this.lblMinElapseTime.Location = new System.Drawing.Point(8, 34);
			this.lblMinElapseTime.Name = "lblMinElapseTime";
			this.lblMinElapseTime.Size = new System.Drawing.Size(160, 20);
			this.lblMinElapseTime.Text = "Min. Elapse Time (hours):";
			// 
			// txtMinElapseTime
			// 
			this.txtMinElapseTime.Location = new System.Drawing.Point(168, 32);
			this.txtMinElapseTime.Name = "txtMinElapseTime";
			this.txtMinElapseTime.Size = new System.Drawing.Size(56, 20);
			this.txtMinElapseTime.TabIndex = 1;
			// 
			// lblTimerIncrement
			// 
			this.lblTimerIncrement.Location = new System.Drawing.Point(8, 58);
			this.lblTimerIncrement.Name = "lblTimerIncrement";
			this.lblTimerIncrement.Size = new System.Drawing.Size(160, 20);
			this.lblTimerIncrement.Text = "Timer Increment (minutes):";
			// 
			// txtTimerIncrement
			// 
			this.txtTimerIncrement.Location = new System.Drawing.Point(168, 56);
			this.txtTimerIncrement.Name = "txtTimerIncrement";
			this.txtTimerIncrement.Size = new System.Drawing.Size(56, 20);
			this.txtTimerIncrement.TabIndex = 2;
			// 
			// chkAllowActualTimeModification
			// 
			this.chkAllowActualTimeModification.Location = new System.Drawing.Point(8, 80);
			this.chkAllowActualTimeModification.Name = "chkAllowActualTimeModification";
			this.chkAllowActualTimeModification.Size = new System.Drawing.Size(216, 24);
			this.chkAllowActualTimeModification.TabIndex = 3;
			this.chkAllowActualTimeModification.Text = "Allow Actual Time Modification";
			// 
			// chkAutoStartTimer
			// 
			this.chkAutoStartTimer.Location = new System.Drawing.Point(8, 104);
			this.chkAutoStartTimer.Name = "chkAutoStartTimer";
			this.chkAutoStartTimer.Size = new System.Drawing.Size(216, 24);
			this.chkAutoStartTimer.TabIndex = 4;
			this.chkAutoStartTimer.Text = "Auto Start Timer";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(68, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(150, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "&Cancel";
			// 
			// frmConfig
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(232, 168);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.chkAutoStartTimer,
																		  this.chkAllowActualTimeModification,
																		  this.txtTimerIncrement,
																		  this.lblTimerIncrement,
																		  this.txtMinElapseTime,
																		  this.lblMinElapseTime,
																		  this.txtOpacity,
																		  this.lblOpacity});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmConfig";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Config";
			this.Load += new System.EventHandler(this.frmConfig_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Convert.ToBoolean accepts "true" or "True" in any case, which matches the "True"/"False"
		/// form that bool.ToString writes back on OK.
		/// </summary>
		private void frmConfig_Load(object sender, System.EventArgs e) {
			this.ConfigXML = new XmlDocument();
			this.ConfigXML.Load(this.ConfigFilename);
			XmlNode FormNode = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form");
			XmlNode SettingsNode = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings");
			this.txtOpacity.Text = FormNode.Attributes.GetNamedItem("Opacity").Value;
			this.txtMinElapseTime.Text = SettingsNode.Attributes.GetNamedItem("MinElapseTime").Value;
			this.txtTimerIncrement.Text = SettingsNode.Attributes.GetNamedItem("TimerIncrement").Value;
			this.chkAllowActualTimeModification.Checked = Convert.ToBoolean(SettingsNode.Attributes.GetNamedItem("AllowActualTimeModification").Value);
			this.chkAutoStartTimer.Checked = Convert.ToBoolean(SettingsNode.Attributes.GetNamedItem("AutoStartTimer").Value);
		}

		private void btnOK_Click(object sender, System.EventArgs e) {
			int Opacity;
			float MinElapseTime;
			int TimerIncrement;
			// The checks run in field order and stop at the first failure, leaving the dialog open
			// with nothing written. For example, 0, 101 or "abc" as opacity shows this warning and
			// returns.
			if (!int.TryParse(this.txtOpacity.Text, out Opacity) || Opacity < 1 || Opacity > 100) {
				MessageBox.Show("Opacity must be a number from 1 to 100.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			// Any float passes here, zero and negative values included.
			if (!float.TryParse(this.txtMinElapseTime.Text, out MinElapseTime)) {
				MessageBox.Show("Minimum Elapse Time must be a number.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			// An increment under one minute would give the timer an interval of 0.
			if (!int.TryParse(this.txtTimerIncrement.Text, out TimerIncrement) || TimerIncrement < 1) {
				MessageBox.Show("Timer Increment must be a whole number of at least 1.", "Data Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
				return;
			}
			// Each value goes back to the node it was read from. float.ToString and float.TryParse
			// both use the current culture, so a saved MinElapseTime reads back the same way.
			XmlNode FormNode = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Form");
			XmlNode SettingsNode = this.ConfigXML.SelectSingleNode("/TimeTrackerNet/Startup/Settings");
			FormNode.Attributes.GetNamedItem("Opacity").Value = Opacity.ToString();
			SettingsNode.Attributes.GetNamedItem("MinElapseTime").Value = MinElapseTime.ToString();
			SettingsNode.Attributes.GetNamedItem("TimerIncrement").Value = TimerIncrement.ToString();
			SettingsNode.Attributes.GetNamedItem("AllowActualTimeModification").Value = this.chkAllowActualTimeModification.Checked.ToString();
			SettingsNode.Attributes.GetNamedItem("AutoStartTimer").Value = this.chkAutoStartTimer.Checked.ToString();
			// DialogResult is set only after Save returns, so the dialog closes as OK only once
			// the file is written.
			this.ConfigXML.Save(this.ConfigFilename);
			// The settings take effect at the next start.
			this.DialogResult = DialogResult.OK;
		}
	}
}
