/*
 * Lets the user build named groups of trend logs. The constructor lists every log from rdConfig in
 * clbLogs and loads the group XML, or starts an empty GroupConfig root, putting each group's Name
 * into lstGroups in document order. Selecting a group ticks the logs it already holds, and ticking
 * or unticking then adds or removes a Log element of that group in memory. Nothing reaches disk
 * until Save writes the whole document. SelectedGroup relies on lstGroups staying aligned by
 * position with the Group elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using readZENVEREX.GroupConfig;

namespace readZENVEREX.Dialog
{
    /// <summary>
    /// Edits GroupConfig.xml in the working folder, the file InitGroup and SaveGroupData read:
    /// each &lt;Group Name&gt; element holds the &lt;Log&gt; elements that Log.Parse reads.
    /// </summary>
    public class frmGroupConfig : System.Windows.Forms.Form
    {
        #region Designer
        private Label lblGroups;
        private ListBox lstGroups;
        private TextBox txtGroupName;
        private Button btnAddGroup;
        private Button btnDeleteGroup;
        private Label lblLogs;
        private CheckedListBox clbLogs;
        private Button btnSave;
        #endregion

        const string GroupFile = @"./GroupConfig.xml";
        XmlDocument xd = new XmlDocument();
        /// <summary>The logs of config.xml, parallel to clbLogs.Items.</summary>
        List<Log> logs = new List<Log>();
        /// <summary>Keeps clbLogs_ItemCheck from editing the group while its ticks are being set.</summary>
        bool HoldCheck = false;

        public frmGroupConfig()
        {
            InitializeComponent();

            // Names, Httpd and TrendlogInst are read at the same index, so clbLogs item i and
            // logs[i] always describe the same log.
            using (rdConfig rdcfg = new rdConfig(Application.StartupPath))
            {
                for (int i = 0; i < rdcfg.Names.Count; i++)
                {
                    logs.Add(new Log() { name = rdcfg.Names[i].ToString(), http = (string)rdcfg.Httpd[i], inst = rdcfg.TrendlogInst[i].ToString() });
                    clbLogs.Items.Add(rdcfg.Names[i] + "  (" + rdcfg.Httpd[i] + ", " + rdcfg.TrendlogInst[i] + ")");
                }
            }
            // With no file, an empty root is created so DocumentElement is never null below; the
            // file itself only appears on Save.
            if (File.Exists(GroupFile))
                xd.Load(GroupFile);
            else
                xd.AppendChild(xd.CreateElement("GroupConfig"));
            foreach (XmlElement xeGroup in xd.DocumentElement.SelectNodes("Group"))
                lstGroups.Items.Add(xeGroup.GetAttribute("Name"));
        }

        XmlElement SelectedGroup()
        {
            if (lstGroups.SelectedIndex < 0) return null;
            // Maps the list position to the Group element at that position. This holds because Add
            // appends to both the list and the document, and Delete removes from both.
            return (XmlElement)xd.DocumentElement.SelectNodes("Group")[lstGroups.SelectedIndex];
        }

        XmlElement FindLog(XmlElement xeGroup, Log l)
        {
            // Matching goes through Log.Equals, so an element with the same host and instance but
            // a different name still counts as this log.
            foreach (XmlElement xeLog in xeGroup.SelectNodes("Log"))
                if (Log.Parse(xeLog).Equals(l)) return xeLog;
            return null;
        }

        private void lstGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            XmlElement xeGroup = SelectedGroup();
            HoldCheck = true;
            for (int i = 0; i < logs.Count; i++)
                clbLogs.SetItemChecked(i, xeGroup != null && FindLog(xeGroup, logs[i]) != null);
            HoldCheck = false;
            // With no group selected, every item is unticked and the list is disabled, so
            // ItemCheck cannot edit anything.
            clbLogs.Enabled = (xeGroup != null);
        }

        private void clbLogs_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            XmlElement xeGroup = SelectedGroup();
            // ItemCheck fires before the tick changes, so e.NewValue is the coming state. An
            // element is added only if absent and removed only if present, which keeps at most one
            // Log element per log in a group.
            if (HoldCheck || xeGroup == null) return;
            Log l = logs[e.Index];
            XmlElement xeLog = FindLog(xeGroup, l);
            if (e.NewValue == CheckState.Checked && xeLog == null)
            {
                xeLog = xd.CreateElement("Log");
                xeLog.SetAttribute("name", l.name);
                xeLog.SetAttribute("http", l.http);
                xeLog.SetAttribute("inst", l.inst);
                xeGroup.AppendChild(xeLog);
            }
            else if (e.NewValue != CheckState.Checked && xeLog != null)
                xeGroup.RemoveChild(xeLog);
        }

        private void btnAddGroup_Click(object sender, EventArgs e)
        {
            string name = txtGroupName.Text.Trim();
            // Names are trimmed and compared case-sensitively with the listed groups. For example,
            // " Plant " becomes "Plant" and is rejected if "Plant" is already listed.
            if (name == "" || lstGroups.Items.Contains(name))
            {
                MessageBox.Show(null, "Group name is empty or already exists", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            XmlElement xeGroup = xd.CreateElement("Group");
            xeGroup.SetAttribute("Name", name);
            xd.DocumentElement.AppendChild(xeGroup);
            // Selecting the new group raises SelectedIndexChanged, which unticks every log and
            // enables the list for it.
            lstGroups.SelectedIndex = lstGroups.Items.Add(name);
            txtGroupName.Text = "";
        }

        private void btnDeleteGroup_Click(object sender, EventArgs e)
        {
            XmlElement xeGroup = SelectedGroup();
            if (xeGroup == null) return;
            xd.DocumentElement.RemoveChild(xeGroup);
            lstGroups.Items.RemoveAt(lstGroups.SelectedIndex);
            // Called directly so the ticks and the enabled state of clbLogs follow the selection
            // left after removal.
            lstGroups_SelectedIndexChanged(null, null);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Writes the whole document over the file. Edits are kept only if Save is clicked,
            // since no other path writes them.
            xd.Save(GroupFile);
            DialogResult = DialogResult.OK;
        }

        void InitializeComponent()
        {
            this.lblGroups = new System.Windows.Forms.Label();
            this.lstGroups = new System.Windows.Forms.ListBox();
            this.txtGroupName = new System.Windows.Forms.TextBox();
            this.btnAddGroup = new System.Windows.Forms.Button();
            this.btnDeleteGroup = new System.Windows.Forms.Button();
            this.lblLogs = new System.Windows.Forms.Label();
            this.clbLogs = new System.Windows.Forms.CheckedListBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblGroups
            // 
            this.lblGroups.AutoSize = true;
            this.lblGroups.Location = new System.Drawing.Point(12, 9);
            this.lblGroups.Name = "lblGroups";
            this.lblGroups.Text = "Groups";
            // 
            // lstGroups
            // 
            this.lstGroups.Location = new System.Drawing.Point(12, 30);
            this.lstGroups.Name = "lstGroups";
            this.lstGroups.Size = new System.Drawing.Size(220, 300);
            this.lstGroups.TabIndex = 0;
            this.lstGroups.SelectedIndexChanged += new System.EventHandler(this.lstGroups_SelectedIndexChanged);
            // 
            // txtGroupName
            // 
            this.txtGroupName.Location = new System.Drawing.Point(12, 340);
            this.txtGroupName.Name = "txtGroupName";
            this.txtGroupName.Size = new System.Drawing.Size(220, 25);
            this.txtGroupName.TabIndex = 1;
            // 
            // btnAddGroup
            // 
            this.btnAddGroup.Location = new System.Drawing.Point(12, 372);
            this.btnAddGroup.Name = "btnAddGroup";
            this.btnAddGroup.Size = new System.Drawing.Size(105, 29);
            this.btnAddGroup.TabIndex = 2;
            this.btnAddGroup.Text = "Add group";
            this.btnAddGroup.UseVisualStyleBackColor = true;
            this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
            // 
            // btnDeleteGroup
            // 
            this.btnDeleteGroup.Location = new System.Drawing.Point(127, 372);
            this.btnDeleteGroup.Name = "btnDeleteGroup";
            this.btnDeleteGroup.Size = new System.Drawing.Size(105, 29);
            this.btnDeleteGroup.TabIndex = 3;
            this.btnDeleteGroup.Text = "Delete group";
            this.btnDeleteGroup.UseVisualStyleBackColor = true;
            this.btnDeleteGroup.Click += new System.EventHandler(this.btnDeleteGroup_Click);
            // 
            // lblLogs
            // 
            this.lblLogs.AutoSize = true;
            this.lblLogs.Location = new System.Drawing.Point(250, 9);
            this.lblLogs.Name = "lblLogs";
            this.lblLogs.Text = "Logs of the group";
            // 
            // clbLogs
            // 
            this.clbLogs.CheckOnClick = true;
            this.clbLogs.Enabled = false;
            this.clbLogs.Location = new System.Drawing.Point(250, 30);
            this.clbLogs.Name = "clbLogs";
            this.clbLogs.Size = new System.Drawing.Size(400, 335);
            this.clbLogs.TabIndex = 4;
            this.clbLogs.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbLogs_ItemCheck);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(545, 372);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(105, 29);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // frmGroupConfig
            // 
            this.ClientSize = new System.Drawing.Size(664, 414);
            this.Controls.Add(this.lblGroups);
            this.Controls.Add(this.lstGroups);
            this.Controls.Add(this.txtGroupName);
            this.Controls.Add(this.btnAddGroup);
            this.Controls.Add(this.btnDeleteGroup);
            this.Controls.Add(this.lblLogs);
            this.Controls.Add(this.clbLogs);
            this.Controls.Add(this.btnSave);
            this.Name = "frmGroupConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Group Config";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
