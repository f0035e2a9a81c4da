/*
 * Dialog that logs into a recorder web server, pulls its list of trendlogs, and lets the user
 * build a list of logs that is loaded from and saved to config.xml. Fetched trendlogs live in
 * lstTdLable with their instance numbers in trendInst, matched by index. Chosen logs live in three
 * matching collections: lstTdList.Items holds the names, lsHttpd holds the hosts and lsTrendInst
 * holds the instances. Every add, delete, load or save walks all three collections by the same
 * index. rm must be set before Load for the labels to be localised.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace readZENVEREX
{
	/// <summary>
	/// Summary description for rdConfig.
	/// </summary>
	public class rdConfig : System.Windows.Forms.Form
	{
		private string StartupPath;
		private string Xmlfilename;
		private System.Windows.Forms.TextBox txtHttp;
		private System.Windows.Forms.Button btnGet;
		/// <summary>
		/// Instance numbers of the fetched trendlogs; entry i belongs to lstTdLable.Items[i].
		/// </summary>
		private System.Collections.ArrayList trendInst=new ArrayList();
		/// <summary>
		/// Instance numbers of the chosen logs. Entry i matches lsHttpd[i] and lstTdList.Items[i].
		/// </summary>
		private System.Collections.ArrayList lsTrendInst=new ArrayList();
		private System.Collections.ArrayList lsHttpd=new ArrayList();
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.TextBox txtTdLable;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rdbDay;
		private System.Windows.Forms.RadioButton rdbMonth;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Label lblHttpd;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblPwd;
		private System.Windows.Forms.MaskedTextBox mtbPwd;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListBox lstTdLable;
		private System.Windows.Forms.ListBox lstTdList;
		private System.Windows.Forms.Label lblTip;
		const string MyUserAgent =
            "Mozilla/5.0 (Windows NT 6.3; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/85.0.4183.83 Safari/537.36";

        /// <summary>
        /// Returns the field itself, so callers see any later edits to it.
        /// </summary>
        public System.Collections.ArrayList TrendlogInst
        {
            get { return lsTrendInst; }
        }

        public System.Collections.ArrayList Httpd
        {
            get { return lsHttpd; }
        }

        /// <summary>
        /// True means daily files; false means monthly files.
        /// </summary>
        public bool dayMode
		{
			get{return rdbDay.Checked;}
		}

		public System.Windows.Forms.ListBox.ObjectCollection Names
		{
			get{return lstTdList.Items;}
		}

		/// <summary>
		/// Set by the caller. When it is null, ReadResource keeps the designer texts.
		/// </summary>
		public System.Resources.ResourceManager rm = null;
		private bool LangChange = false;
		private System.Windows.Forms.ComboBox cmbLang;
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Controls must exist before loadConfig, because loading fills lstTdList and sets the
        /// radio buttons.
        /// </summary>
        public rdConfig(string appDir)
		{
			InitializeComponent();

			StartupPath=appDir;
			Xmlfilename=appDir+"//config.xml";
			FileInfo fi=new FileInfo(Xmlfilename);
			if(fi.Exists) loadConfig();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(rdConfig));
			this.txtHttp = new System.Windows.Forms.TextBox();
			this.btnGet = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.txtTdLable = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.rdbDay = new System.Windows.Forms.RadioButton();
			this.rdbMonth = new System.Windows.Forms.RadioButton();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.lblHttpd = new System.Windows.Forms.Label();
			this.lbl = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPwd = new System.Windows.Forms.Label();
			this.mtbPwd = new System.Windows.Forms.MaskedTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lstTdLable = new System.Windows.Forms.ListBox();
			this.lstTdList = new System.Windows.Forms.ListBox();
			this.lblTip = new System.Windows.Forms.Label();
			this.cmbLang = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtHttp
			// 
			this.txtHttp.Location = new System.Drawing.Point(85, 18);
			this.txtHttp.Margin = new System.Windows.Forms.Padding(4);
			this.txtHttp.Name = "txtHttp";
			this.txtHttp.Size = new System.Drawing.Size(324, 25);
			this.txtHttp.TabIndex = 1;
			this.txtHttp.Text = "recorder-host.example";
			this.txtHttp.TextChanged += new System.EventHandler(this.txtHttp_TextChanged);
			// 
			// btnGet
			// 
			this.btnGet.Location = new System.Drawing.Point(323, 52);
			this.btnGet.Margin = new System.Windows.Forms.Padding(4);
			this.btnGet.Name = "btnGet";
			this.btnGet.Size = new System.Drawing.Size(88, 29);
			this.btnGet.TabIndex = 2;
			this.btnGet.Text = "取得清單";
			this.btnGet.UseVisualStyleBackColor = true;
			this.btnGet.Click += new System.EventHandler(this.btnGet_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Enabled = false;
			this.btnAdd.Location = new System.Drawing.Point(356, 429);
			this.btnAdd.Margin = new System.Windows.Forms.Padding(4);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(53, 29);
			this.btnAdd.TabIndex = 6;
			this.btnAdd.Text = "增加";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// txtTdLable
			// 
			this.txtTdLable.Location = new System.Drawing.Point(35, 433);
			this.txtTdLable.Margin = new System.Windows.Forms.Padding(4);
			this.txtTdLable.Name = "txtTdLable";
			this.txtTdLable.Size = new System.Drawing.Size(313, 25);
			this.txtTdLable.TabIndex = 8;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(32, 414);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(67, 15);
			this.label1.TabIndex = 9;
			this.label1.Text = "記錄名稱";
			// 
			// rdbDay
			// 
			this.rdbDay.AutoSize = true;
			this.rdbDay.Checked = true;
			this.rdbDay.Location = new System.Drawing.Point(35, 22);
			this.rdbDay.Margin = new System.Windows.Forms.Padding(4);
			this.rdbDay.Name = "rdbDay";
			this.rdbDay.Size = new System.Drawing.Size(58, 19);
			this.rdbDay.TabIndex = 10;
			this.rdbDay.TabStop = true;
			this.rdbDay.Text = "每天";
			this.rdbDay.UseVisualStyleBackColor = true;
			// 
			// rdbMonth
			// 
			this.rdbMonth.AutoSize = true;
			this.rdbMonth.Location = new System.Drawing.Point(127, 22);
			this.rdbMonth.Margin = new System.Windows.Forms.Padding(4);
			this.rdbMonth.Name = "rdbMonth";
			this.rdbMonth.Size = new System.Drawing.Size(58, 19);
			this.rdbMonth.TabIndex = 11;
			this.rdbMonth.Text = "每月";
			this.rdbMonth.UseVisualStyleBackColor = true;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(691, 24);
			this.btnSave.Margin = new System.Windows.Forms.Padding(4);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(108, 29);
			this.btnSave.TabIndex = 12;
			this.btnSave.Text = "儲存設定";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(803, 24);
			this.btnDelete.Margin = new System.Windows.Forms.Padding(4);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(108, 29);
			this.btnDelete.TabIndex = 13;
			this.btnDelete.Text = "刪除記錄";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// lblHttpd
			// 
			this.lblHttpd.AutoSize = true;
			this.lblHttpd.Location = new System.Drawing.Point(32, 20);
			this.lblHttpd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblHttpd.Name = "lblHttpd";
			this.lblHttpd.Size = new System.Drawing.Size(44, 15);
			this.lblHttpd.TabIndex = 14;
			this.lblHttpd.Text = "Http://";
			// 
			// lbl
			// 
			this.lbl.AutoSize = true;
			this.lbl.Location = new System.Drawing.Point(32, 59);
			this.lbl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lbl.Name = "lbl";
			this.lbl.Size = new System.Drawing.Size(52, 15);
			this.lbl.TabIndex = 15;
			this.lbl.Text = "使用者";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(85, 52);
			this.txtUser.Margin = new System.Windows.Forms.Padding(4);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(83, 25);
			this.txtUser.TabIndex = 16;
			this.txtUser.Text = "Admin";
			this.txtUser.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// lblPwd
			// 
			this.lblPwd.AutoSize = true;
			this.lblPwd.Location = new System.Drawing.Point(177, 56);
			this.lblPwd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblPwd.Name = "lblPwd";
			this.lblPwd.Size = new System.Drawing.Size(41, 15);
			this.lblPwd.TabIndex = 17;
			this.lblPwd.Text = "密碼 ";
			// 
			// mtbPwd
			// 
			this.mtbPwd.Location = new System.Drawing.Point(215, 52);
			this.mtbPwd.Margin = new System.Windows.Forms.Padding(4);
			this.mtbPwd.Name = "mtbPwd";
			this.mtbPwd.PasswordChar = '*';
			this.mtbPwd.Size = new System.Drawing.Size(87, 25);
			this.mtbPwd.TabIndex = 18;
			this.mtbPwd.Text = "pass";
			this.mtbPwd.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rdbMonth);
			this.groupBox1.Controls.Add(this.rdbDay);
			this.groupBox1.Location = new System.Drawing.Point(433, 6);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
			this.groupBox1.Size = new System.Drawing.Size(249, 50);
			this.groupBox1.TabIndex = 19;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "檔案間隔";
			// 
			// lstTdLable
			// 
			this.lstTdLable.FormattingEnabled = true;
			this.lstTdLable.ItemHeight = 15;
			this.lstTdLable.Location = new System.Drawing.Point(35, 88);
			this.lstTdLable.Margin = new System.Windows.Forms.Padding(4);
			this.lstTdLable.Name = "lstTdLable";
			this.lstTdLable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstTdLable.Size = new System.Drawing.Size(375, 304);
			this.lstTdLable.TabIndex = 20;
			this.lstTdLable.SelectedIndexChanged += new System.EventHandler(this.lstTdLable_SelectedIndexChanged);
			this.lstTdLable.DoubleClick += new System.EventHandler(this.lstTdLable_DoubleClick);
			// 
			// lstTdList
			// 
			this.lstTdList.FormattingEnabled = true;
			this.lstTdList.ItemHeight = 15;
			this.lstTdList.Location = new System.Drawing.Point(433, 64);
			this.lstTdList.Margin = new System.Windows.Forms.Padding(4);
			this.lstTdList.Name = "lstTdList";
			this.lstTdList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstTdList.Size = new System.Drawing.Size(476, 334);
			this.lstTdList.TabIndex = 21;
			this.lstTdList.SelectedIndexChanged += new System.EventHandler(this.lstTdList_SelectedIndexChanged);
			this.lstTdList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstTdList_KeyDown);
			// 
			// lblTip
			// 
			this.lblTip.AutoSize = true;
			this.lblTip.ForeColor = System.Drawing.Color.DarkCyan;
			this.lblTip.Location = new System.Drawing.Point(430, 414);
			this.lblTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblTip.Name = "lblTip";
			this.lblTip.Size = new System.Drawing.Size(23, 15);
			this.lblTip.TabIndex = 22;
			this.lblTip.Text = "    ";
			// 
			// cmbLang
			// 
			this.cmbLang.FormattingEnabled = true;
			this.cmbLang.Location = new System.Drawing.Point(788, 433);
			this.cmbLang.Name = "cmbLang";
			this.cmbLang.Size = new System.Drawing.Size(121, 23);
			this.cmbLang.TabIndex = 23;
			this.cmbLang.SelectedIndexChanged += new System.EventHandler(this.cmbLang_SelectedIndexChanged);
			// 
			// rdConfig
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(932, 485);
			this.Controls.Add(this.cmbLang);
			this.Controls.Add(this.lblTip);
			this.Controls.Add(this.lstTdList);
			this.Controls.Add(this.lstTdLable);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.mtbPwd);
			this.Controls.Add(this.lblPwd);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lbl);
			this.Controls.Add(this.lblHttpd);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtTdLable);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnGet);
			this.Controls.Add(this.txtHttp);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "rdConfig";
			this.Text = "rdConfig";
			this.Load += new System.EventHandler(this.rdConfig_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void rdConfig_Load(object sender, System.EventArgs e)
		{
			ReadResource();
		}
		/// <summary>
		/// Replaces the designer captions with resource strings. It then binds the language box to
		/// three Lang entries and selects the current language.
		/// </summary>
		private void ReadResource()
		{
			if (rm == null)
				return;
			lbl.Text=rm.GetString("User");
			lblPwd.Text=rm.GetString("Password");
			btnGet.Text=rm.GetString("GetList");
			label1.Text=rm.GetString("TrendlogName");
			btnAdd.Text =rm.GetString("Add");
			groupBox1.Text=rm.GetString("FileInterval");
			rdbDay.Text=rm.GetString("Daily");
			rdbMonth.Text=rm.GetString("Monthly");
			btnSave.Text=rm.GetString("SaveConfig");
			btnDelete.Text=rm.GetString("DeleteTrendlog");
            
            System.Collections.Generic.List<Lang> list = new System.Collections.Generic.List<Lang>();
            list.Add(new Lang("English", "en-US"));
            list.Add(new Lang("简体中文", "zh-CN"));
            list.Add(new Lang("繁體中文", "zh-TW"));
            this.cmbLang.DataSource = list;
            this.cmbLang.DisplayMember = "Display";
            this.cmbLang.ValueMember = "Value";
            cmbLang.SelectedValue = Lang.GetLang;
			// Filling the box raises cmbLang_SelectedIndexChanged; only a choice after this is a change.
			LangChange = false;
        }
		/// <summary>
		/// Clears all three collections, then reads the children of the ZENVEREX_RECORDER root. Any
		/// Interval value other than "day" (the check ignores case) selects monthly. Each Log
		/// element appends its name, host and instance at the same index. A missing root, a child
		/// that is not an element, or an inst that is not a number throws. The error is shown in a
		/// message box and loading stops, keeping what was read so far.
		/// </summary>
		private void loadConfig()
		{
			lsTrendInst.Clear();lsHttpd.Clear();lstTdList.Items.Clear();
			XmlDocument conf=new XmlDocument();
			// With no resolver, the loader does not fetch external DTDs or entities.
			conf.XmlResolver=null;
			try
			{
				conf.Load(Xmlfilename);
				XmlNodeList xmllist=conf.SelectSingleNode("ZENVEREX_RECORDER").ChildNodes;
				foreach(XmlNode nd in xmllist)
				{
					XmlElement ele=(XmlElement)nd;
					if(ele.Name == "Record")
					{
						string daymode=ele.GetAttribute("Interval");
						rdbDay.Checked=(daymode.ToLower()=="day");
						rdbMonth.Checked=!rdbDay.Checked;
					}
					else if(ele.Name =="Log")
					{
						string name=ele.GetAttribute("name");
						string httpd=ele.GetAttribute("httpd");
						string inst=ele.GetAttribute("inst");

						lstTdList.Items.Add(name);
						lsHttpd.Add(httpd);
						lsTrendInst.Add(Convert.ToInt32(inst));
					}
				}
			}
			catch(Exception e1)
			{
				System.Windows.Forms.MessageBox.Show(null,e1.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
		}
		/// <summary>
		/// Writes the same layout that loadConfig reads, plus a lang attribute on the root taken
		/// from the language box. Log elements follow the list order, and the count comes from
		/// lsHttpd. The existing file is overwritten.
		/// </summary>
		private void saveConfig()
		{
			XmlDocument conf=new XmlDocument();
			XmlElement ele,eleTdlog;
			ele=conf.CreateElement("ZENVEREX_RECORDER");
            ele.SetAttribute("lang", (string)cmbLang.SelectedValue);
			eleTdlog=conf.CreateElement("Record");
			if(rdbDay.Checked)
				eleTdlog.SetAttribute("Interval","day");
			else
				eleTdlog.SetAttribute("Interval","month");
			ele.AppendChild(eleTdlog);
			for(int i=0;i<lsHttpd.Count;i++)
			{
				XmlElement elechild=conf.CreateElement("Log");
				elechild.SetAttribute("name",(string)lstTdList.Items[i]);
				elechild.SetAttribute("httpd",(string)lsHttpd[i]);
				elechild.SetAttribute("inst",lsTrendInst[i].ToString());

				ele.AppendChild(elechild);
			}
			conf.AppendChild(ele);
			conf.Save(Xmlfilename);
		}

		/// <summary>
		/// Returns the response body decoded as UTF-8. Any failure, including the timeout, yields
		/// "".
		/// </summary>
		private string ReadHttp(string theUrl,int timeout)	//Timeout:毫秒
		{
			HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create(theUrl);
			wReq.Timeout=timeout;
			wReq.UserAgent = MyUserAgent;
			try
			{
				WebResponse wResp = wReq.GetResponse();
				Stream s = wResp.GetResponseStream();

				using (StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("UTF-8")))
				{
					return sr.ReadToEnd();
				}
			}
			catch
			{
			}
			return "";
		}

		/// <summary>
		/// Sends the escaped user and password as query parameters to login.php with a 3-second
		/// timeout. It returns at most the first 20 characters of the reply as the key; a
		/// 25-character reply gives its first 20. Any error returns null.
		/// </summary>
		private string LoginHttp(string theUrl,string user,string passwd)
		{
			string url = "?user=" + Uri.EscapeDataString(user)  +"&"+ "passwd=" + Uri.EscapeDataString(passwd) ;

			HttpWebRequest wReq = (HttpWebRequest)WebRequest.Create("http://"+theUrl +"/cgi-bin/php/php/login.php"+ url);
			wReq.Method = "GET";
			wReq.Timeout = 3000;
			wReq.UserAgent = MyUserAgent;
			try
			{
				using (WebResponse wResp = wReq.GetResponse())
				{
					if(wResp != null)
					{
						using (Stream stream = wResp.GetResponseStream())
						{
							using (StreamReader sr = new StreamReader(stream))
							{
								string results = sr.ReadToEnd();
								if(results.Length >20)
									results=results.Substring(0,20);
								return results;
							}
						}
                    }
				}
			}
			catch
			{
			}
			return null;
		}
		private void loadTrendlog(string theUrl,string UserKey)
		{
			theUrl="http://"+theUrl+"/cgi-bin/php/php/trendlog.php?pwID="+UserKey;
			string myStr = ReadHttp(theUrl,10000);

			// Each option element is read as value='N' style...>label. For example, with tempStr
			// "<option value='12' style='x'>Temp", i1 = 8 + 7 = 15 and i2 = 17, giving instance
			// "12" and label "Temp".
			int n1=myStr.IndexOf("<option value='");
			int n2=myStr.IndexOf("</option>");
			// Reports an error when there is no option element, or when a closing tag comes before
			// the first opening one.
			if(n1<0 || n1>n2)
			{
				System.Windows.Forms.MessageBox.Show(null,"無趨勢記錄或網址錯誤","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			while(n1>=0 && n1<n2)
			{
				string tempStr=myStr.Substring(n1,n2-n1);
				// Adding 9 skips the "</option>" tag, so the next search starts after this option.
				myStr = myStr.Substring(n2+9);

				int i1,i2;
				i1=tempStr.IndexOf("value='");
				i2=tempStr.IndexOf("' style");
				// Segments without the value or style markers are skipped. Both lists grow only
				// here, so they stay in step.
				if(i1>0 && i2>0)
				{
					i1=i1+7;
					lstTdLable.Items.Add(tempStr.Substring(tempStr.IndexOf('>')+1));
					int TdInst=Convert.ToInt32(tempStr.Substring(i1,i2-i1));
					trendInst.Add(TdInst);
				}

				n1=myStr.IndexOf("<option value='");
				n2=myStr.IndexOf("</option>");
			}
			// txtHttp_TextChanged disables the list, so it is enabled again once filled.
			lstTdLable.Enabled=true;

		}

		/// <summary>
		/// Clears the previous fetch, logs in, and loads the trendlogs using the returned key. A
		/// null key or an empty address gives an error message instead.
		/// </summary>
		private void btnGet_Click(object sender, System.EventArgs e)
		{
			lstTdLable.Items.Clear();
			trendInst.Clear();
			if(txtHttp.Text!="")
			{
				string UserKey=LoginHttp(txtHttp.Text,txtUser.Text,mtbPwd.Text);
				if(UserKey==null)
				{
					System.Windows.Forms.MessageBox.Show(null,"無法正常連線，請確認網址是否正確","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				else	loadTrendlog(txtHttp.Text,UserKey);

			}
			else	System.Windows.Forms.MessageBox.Show(null,"請輸入網址","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		/// <summary>
		/// With several items selected, SelectedIndex is the first one. Its instance is found at
		/// the same index in trendInst and stored in the textbox Tag.
		/// </summary>
		private void lstTdLable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lstTdLable.SelectedIndex<0) return;
			int ti=(int)trendInst[lstTdLable.SelectedIndex];
			txtTdLable.Text=lstTdLable.SelectedItem.ToString();
			txtTdLable.Tag=ti;
			txtTdLable.Enabled=true;
			btnAdd.Enabled=true;

			lblTip.Text="Httpd://"+txtHttp.Text+", trendlog instance :"+ti.ToString();
		}

		/// <summary>
		/// Copies each unselected entry as a name, instance and host triple, then rebuilds all
		/// three collections. For example, with four entries and indices 1 and 3 selected, entries
		/// 0 and 2 become the new 0 and 1.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(lstTdList.SelectedIndices.Count<=0) return;
			if(System.Windows.Forms.MessageBox.Show(null,"確定要刪除此記錄嗎？","刪除",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
			{
				System.Collections.Generic.List<object[]> templs=new System.Collections.Generic.List<object[]> ();
				for(int i=0;i<lstTdList.Items.Count;i++)
				{
					if(lstTdList.SelectedIndices.IndexOf(i)<0)
					{
						object[] lsItem=new object[3];
						lsItem[0]=lstTdList.Items[i].ToString();
						lsItem[1]=lsTrendInst[i];
						lsItem[2]=lsHttpd[i];
						templs.Add(lsItem);
					}
				}
				lstTdList.Items.Clear();
				lsTrendInst.Clear();
				lsHttpd.Clear();
				foreach(object[] ob in templs)
				{
					lstTdList.Items.Add(ob[0]);
					lsTrendInst.Add(ob[1]);
					lsHttpd.Add(ob[2]);
				}
			}
		}

		/// <summary>
		/// Adds each selected fetched trendlog. An item counts as a duplicate when both its
		/// instance and the current host text match an existing entry. Each item adds one result
		/// line, and all lines are shown together; with nothing selected, the message is empty.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			string httpd=txtHttp.Text;
			System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>();

			for (int idx =0; idx < lstTdLable.SelectedIndices.Count;idx++)
			{
				int i = lstTdLable.SelectedIndices[idx];
				int inst = (int)trendInst[i];
				string log = lstTdLable.Items[i].ToString();
				bool exists = false;
				for (int n = 0; n < lsTrendInst.Count; n++)
					if ((int)lsTrendInst[n] == inst && (string)lsHttpd[n] == httpd) exists = true;
				if (exists)
					logs.Add("0 記錄已存在: " + log + "(" + inst + ")");
				else
                {
					lstTdList.Items.Add(log);
					lsTrendInst.Add(inst);
					lsHttpd.Add(httpd);
					logs.Add("1 記錄已新增: " + log + "(" + inst +")");
				}
			}
			string strMsg = string.Join("\n",logs.ToArray());
            MessageBox.Show(strMsg, "", MessageBoxButtons.OK);
		}

		/// <summary>
		/// Fetched instances belong to the old host, so the list is cleared and Add is disabled.
		/// trendInst is cleared by the next btnGet_Click.
		/// </summary>
		private void txtHttp_TextChanged(object sender, System.EventArgs e)
		{
			btnAdd.Enabled=false;
			txtTdLable.Enabled=false;
			lstTdLable.Items.Clear();
			lstTdLable.Enabled=false;
		}

		/// <summary>
		/// On confirmation, saves the file and sets DialogResult to Yes for the caller. It then
		/// reloads rm from Lang.Rm and, if another language was chosen, asks for a restart.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(null, rm.GetString("SureSaveConfig"), rm.GetString("Save"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				saveConfig();
				this.DialogResult = DialogResult.Yes;
				rm = Lang.Rm;
				if (LangChange) System.Windows.Forms.MessageBox.Show(rm.GetString("MustRestart"));
			}
		}

		/// <summary>
		/// Reuses the delete button's handler, including its confirmation prompt.
		/// </summary>
		private void lstTdList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Delete && lstTdList.SelectedIndex>=0) btnDelete_Click(null,null);
		}

		/// <summary>
		/// Shows the host and instance of the first selected chosen log.
		/// </summary>
		private void lstTdList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(lstTdList.SelectedIndex<0) return;

			lblTip.Text="Httpd://"+lsHttpd[lstTdList.SelectedIndex]+", trendlog instance :"+lsTrendInst[lstTdList.SelectedIndex];
		}

		/// <summary>
		/// Adds the current selection just as the Add button does.
		/// </summary>
		private void lstTdLable_DoubleClick(object sender, System.EventArgs e)
		{
			btnAdd_Click(null,null);
		}

		/// <summary>
		/// Marks a language change. ReadResource clears this flag after it fills the box.
		/// </summary>
		private void cmbLang_SelectedIndexChanged(object sender, EventArgs e)
		{
			LangChange = true;
		}
	}

}
