/*
 * Fills a docked, read-only, unwrapped text box with two scroll bars from the given path, reading
 * the whole file once at construction.
 */
using System.IO;
using System.Windows.Forms;

namespace readZENVEREX
{
    /// <summary>
    /// Shows a text file read-only; empty when the file is missing.
    /// </summary>
    public class logForm : System.Windows.Forms.Form
    {
        #region Designer
        private TextBox txtLog;
        #endregion

        public logForm(string path)
        {
            InitializeComponent();

            if (File.Exists(path))
                txtLog.Text = File.ReadAllText(path);
        }

        void InitializeComponent()
        {
            this.txtLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.WordWrap = false;
            // 
            // logForm
            // 
            this.ClientSize = new System.Drawing.Size(700, 450);
            this.Controls.Add(this.txtLog);
            this.Name = "logForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "record.txt";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
