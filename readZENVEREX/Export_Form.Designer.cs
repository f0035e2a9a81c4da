using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace readZENVEREX
{
    public partial class Export_Form : Form
    {
        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false the call comes from the finalizer, where managed components
            // must be left untouched.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs on both paths so the form's controls and handle are still released.
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Export_Form));
            this.picker_start = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_getData = new System.Windows.Forms.Button();
            this.richTextBox = new System.Windows.Forms.RichTextBox();
            this.lb_url = new System.Windows.Forms.Label();
            this.lb_name = new System.Windows.Forms.Label();
            this.btn_save = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.picker_end = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // picker_start
            // 
            this.picker_start.CustomFormat = "yyyy / MM / dd  HH:mm";
            this.picker_start.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.picker_start.Location = new System.Drawing.Point(81, 84);
            this.picker_start.Margin = new System.Windows.Forms.Padding(4);
            this.picker_start.Name = "picker_start";
            this.picker_start.Size = new System.Drawing.Size(265, 25);
            this.picker_start.TabIndex = 0;
            this.picker_start.ValueChanged += new System.EventHandler(this.picker_start_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 92);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "start";
            // 
            // btn_getData
            // 
            this.btn_getData.Location = new System.Drawing.Point(127, 165);
            this.btn_getData.Margin = new System.Windows.Forms.Padding(4);
            this.btn_getData.Name = "btn_getData";
            this.btn_getData.Size = new System.Drawing.Size(100, 29);
            this.btn_getData.TabIndex = 2;
            this.btn_getData.Text = "Get Data";
            this.btn_getData.UseVisualStyleBackColor = true;
            this.btn_getData.Click += new System.EventHandler(this.btn_getData_Click);
            // 
            // richTextBox
            // 
            this.richTextBox.Location = new System.Drawing.Point(356, 15);
            this.richTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.Size = new System.Drawing.Size(571, 265);
            this.richTextBox.TabIndex = 3;
            this.richTextBox.Text = "";
            // 
            // lb_url
            // 
            this.lb_url.AutoSize = true;
            this.lb_url.Location = new System.Drawing.Point(16, 19);
            this.lb_url.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_url.Name = "lb_url";
            this.lb_url.Size = new System.Drawing.Size(35, 15);
            this.lb_url.TabIndex = 4;
            this.lb_url.Text = "URL";
            // 
            // lb_name
            // 
            this.lb_name.AutoSize = true;
            this.lb_name.Location = new System.Drawing.Point(16, 49);
            this.lb_name.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_name.Name = "lb_name";
            this.lb_name.Size = new System.Drawing.Size(40, 15);
            this.lb_name.TabIndex = 4;
            this.lb_name.Text = "Name";
            // 
            // btn_save
            // 
            this.btn_save.Enabled = false;
            this.btn_save.Location = new System.Drawing.Point(127, 252);
            this.btn_save.Margin = new System.Windows.Forms.Padding(4);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(100, 29);
            this.btn_save.TabIndex = 2;
            this.btn_save.Text = "Save Data";
            this.btn_save.UseVisualStyleBackColor = true;
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "(*.csv)|*.csv";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 132);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(27, 15);
            this.label2.TabIndex = 1;
            this.label2.Text = "end";
            // 
            // picker_end
            // 
            this.picker_end.CustomFormat = "yyyy / MM / dd  HH:mm";
            this.picker_end.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.picker_end.Location = new System.Drawing.Point(81, 124);
            this.picker_end.Margin = new System.Windows.Forms.Padding(4);
            this.picker_end.Name = "picker_end";
            this.picker_end.Size = new System.Drawing.Size(265, 25);
            this.picker_end.TabIndex = 0;
            // 
            // Export_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(944, 296);
            this.Controls.Add(this.lb_name);
            this.Controls.Add(this.lb_url);
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.btn_save);
            this.Controls.Add(this.btn_getData);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.picker_end);
            this.Controls.Add(this.picker_start);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Export_Form";
            this.Text = "Export";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Export_Form_FormClosing);
            this.Load += new System.EventHandler(this.Export_Form_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
