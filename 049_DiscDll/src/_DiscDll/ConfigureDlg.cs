/*
 * Lets an administrator edit the list of domain entries to scan, each holding a server name, user
 * name, password and an OS detection flag, and stores the result back into the settings object it
 * was given. The constructor copies the entries into a private working list and into the list
 * view, and every add and remove keeps the two index-aligned. Before adding, the dialog binds to
 * the directory path and looks for a Computer child, and asks the user to confirm when that fails.
 * Only OK writes the working list back, so cancelling leaves the passed settings as they were.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using System.DirectoryServices ;
using System.Text ;
using System.Net.Sockets ;
using Microsoft.Win32 ;
using CyviVia.ManagementSuite.Database;

namespace _DiscDll
{
	public class ConfigureDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Loads message text from the stringtable resource in this assembly; every message box in
		/// the dialog takes its text and title from it.
		/// </summary>
		ResourceManager rm ;
		/// <summary>
		/// Upper bound on list view rows, checked in buttonAdd_Click before any directory lookup is
		/// made.
		/// </summary>
		public const int MAX_ENTRY =16 ;

		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox check_OsDetect;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonHelp;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox groupBoxOSDetection;
		/// <summary>
		/// Settings passed in by the caller; the dialog reads their domain list at construction and
		/// replaces that list only in buttonOK_Click.
		/// </summary>
		public INIReaderAPI.SCANSettings scansettings;

		public ConfigureDlg(INIReaderAPI.SCANSettings settings)
		{
			// Required for Windows Form Designer support
			this.scansettings = settings ;
			InitializeComponent();

			System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly() ;

			rm =new ResourceManager("_DiscDll.stringtable",assem) ;

			if(scansettings.ntdomainsettingList.Count >0)
			{
				//initial the OSDETECTION checkbox
				try
				{
					// The first entry's flag sets the check box for the whole dialog, and any
					// value not starting with 'N' checks it. A null or empty flag throws here, and
					// the empty catch leaves the check box as InitializeComponent set it.
					string osdetectionstr = scansettings.ntdomainsettingList[0].osdetection ;
					this.check_OsDetect.Checked =(osdetectionstr[0]!='N') ;
				}
				catch
				{
				}
			}
			else
			{
				// With no stored entries, OS detection starts switched on.
				this.check_OsDetect.Checked =true ;
			}
			// Must run after InitializeComponent, because it adds rows to listView1.
			AddItemToListView()	;		
			// Checking this button runs radioButton1_CheckedChanged, which clears the credential
			// boxes. The two lines after it disable them anyway, because no event fires if the
			// button was already checked.
			radioButton1.Checked =true ;

			this.textBox3.Enabled =false ;
			this.textBox2.Enabled =false ;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureDlg));
			this.buttonOK = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.check_OsDetect = new System.Windows.Forms.CheckBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxOSDetection = new System.Windows.Forms.GroupBox();
			this.groupBoxOSDetection.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.Name = "textBox1";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textBox2
			// 
			this.textBox2.AcceptsReturn = true;
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.Name = "textBox2";
			// 
			// textBox3
			// 
			this.textBox3.AcceptsReturn = true;
			resources.ApplyResources(this.textBox3, "textBox3");
			this.textBox3.Name = "textBox3";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// buttonRemove
			// 
			resources.ApplyResources(this.buttonRemove, "buttonRemove");
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonHelp
			// 
			resources.ApplyResources(this.buttonHelp, "buttonHelp");
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// check_OsDetect
			// 
			resources.ApplyResources(this.check_OsDetect, "check_OsDetect");
			this.check_OsDetect.Name = "check_OsDetect";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			// 
			// groupBoxOSDetection
			// 
			this.groupBoxOSDetection.Controls.Add(this.check_OsDetect);
			resources.ApplyResources(this.groupBoxOSDetection, "groupBoxOSDetection");
			this.groupBoxOSDetection.Name = "groupBoxOSDetection";
			this.groupBoxOSDetection.TabStop = false;
			// 
			// ConfigureDlg
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxOSDetection);
			this.Controls.Add(this.buttonHelp);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "ConfigureDlg";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigureDlg_HelpRequested);
			this.groupBoxOSDetection.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The button's DialogResult is OK, so the dialog closes after this handler; this is
			// the only place the working list replaces the caller's list.
			scansettings.ntdomainsettingList = ntsettingList;
		}

		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{

			this.textBox3.Enabled =false ;
			this.textBox2.Enabled =false ;
			// Clearing the text makes Add store an empty user name and password, and makes
			// buttonAdd_Click bind without credentials.
			this.textBox3.Text="";
			this.textBox2.Text="";
		}

		private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
		{
			// Text typed earlier is not restored, so the boxes reopen empty.
			this.textBox3.Enabled =true ;
			this.textBox2.Enabled =true ;

		}

		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			if(this.textBox1.Text ==null)
				return ;
			// Only an empty box returns here, and textBox1_TextChanged also disables the Add
			// button in that case.
			if(this.textBox1.Text =="")
				return ;
			//檢查LIST 中是否已經滿了
			if(listView1.Items.Count >=ConfigureDlg.MAX_ENTRY)
			{				
				MessageBox.Show(rm.GetString("AD_FULL"),rm.GetString("MSGBOXTITLE"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				return ;
			}
			// The duplicate check compares the trimmed input with each row's text exactly, so
			// names that differ only in case count as different.
			string newdomain =this.textBox1.Text.Trim() ;			
			foreach(ListViewItem listitem in this.listView1.Items)
			{				
				string text=listitem.Text ;
				if(listitem.Text ==newdomain)
				{					
					MessageBox.Show(rm.GetString("NT_ALREADYEXIST"),rm.GetString("MSGBOXTITLE"),MessageBoxButtons.OK,MessageBoxIcon.Information);
					return ;
				}//end of if(listitem.Text ==textBox1.Text.Trim())
			}
			Cursor.Current =Cursors.WaitCursor ;
			string path =Searcher.BuildServerPath (NTSearcher.schemeName,this.textBox1.Text.Trim()) ;
			int num =0 ;
			string errmsg ="";
			DirectoryEntry deRoot=null ;
			try
			{
				
				// With no user name the entry binds with the current process credentials;
				// otherwise it binds with the typed user name and password.
				if(this.textBox3.Text.Trim().Length ==0)
				{
					deRoot =new DirectoryEntry(path) ;					
				}
				else
				{
					deRoot = new DirectoryEntry (path, this.textBox3.Text.Trim(), this.textBox2.Text.Trim ());
				}

				// Enumerating Children is where the bind to the directory happens, so failures
				// surface here. The loop stops at the first Computer object, which leaves num at 0
				// or 1.
				foreach (DirectoryEntry deChild in deRoot.Children)
				{					
					if(deChild.SchemaClassName=="Computer")
					{
						num ++ ;	
						break;
					}
				}
				
			}
			catch (Exception exce)
			{
				// Any bind or enumeration failure is kept as text and offered to the user below,
				// so the add is not aborted straight away.
				errmsg =exce.Message;
			}
			
			deRoot.Close() ;
			deRoot.Dispose() ;
			deRoot =null ;
			// The child entries created by the enumeration are never disposed, so a collection and
			// a wait for finalizers release them before the method goes on.
			GC.Collect() ;
			GC.WaitForPendingFinalizers() ;
			// An error takes precedence over a missing Computer object. In either case ConfrimAdd
			// asks the user, and answering No stops the add.
			if(errmsg.Length !=0)
			{
				if(ConfrimAdd(errmsg) ==false)
				{
					Cursor.Current =Cursors.Default  ;
					return ;
				}

			}
            else if (0==num)
			{
				if(ConfrimAdd(rm.GetString("NT_DOMAINNOTFOUND"))==false)
				{
					Cursor.Current =Cursors.Default  ;
					return ;
				}

			}

			Cursor.Current =Cursors.Default ;

			//開始做 ADD 這個動作
			Add() ;
		}

		/// <summary>
		/// Removes each selected row from the list view and the entry at the same index from
		/// ntsettingList, so the two collections stay aligned.
		/// </summary>
		private void buttonRemove_Click(object sender, System.EventArgs e)
		{			
			//宣告此LIST 選到X 個ITEM ,并REMOVE.
			int count =0 ;

			ListView.SelectedIndexCollection sLIst= listView1.SelectedIndices ;
			count=sLIst.Count ;
            ListView.ListViewItemCollection itatCol = listView1.Items;
			//removed the selected items from ntsettingList and listview
			for(int i=0 ;i<count ;i--,count--,i++)
			{
				int index =sLIst[i] ;
				itatCol.RemoveAt(index) ;
				ntsettingList.RemoveAt(index) ;
				index=0 ;

			}



		}
		/// <summary>
		/// Builds the warning from the AD_ERROR heading, the error text with trailing periods and
		/// line breaks trimmed, a blank line and the AD_ADDANYWAY question, with No as the default
		/// button. For example, "Access is denied." followed by a line break is shown as "Access is
		/// denied". Returns true only for Yes.
		/// </summary>
		private bool ConfrimAdd(string msg)
		{
			string strInfo =rm.GetString("AD_ERROR");
			msg =msg.TrimEnd(new char[]{'.','\r','\n'}) ;
			
			strInfo  = strInfo +"\r\n" +msg +"\r\n\r\n";
			strInfo += rm.GetString("AD_ADDANYWAY") ;

			MessageBoxButtons btn =MessageBoxButtons.YesNo ;
			DialogResult r= MessageBox.Show(this,strInfo,rm.GetString("MSGBOXTITLE"),btn,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button2);
			if(r==DialogResult.No)
				return false ;
			else
				return true ;

		}

		private void Add()
		{
			// Server name and credentials are taken from the text boxes as typed, without
			// trimming, and the OS detection flag is stored as "Y:Y" or "N:N".
			INIReaderAPI.NTDomainSettings ntsetting =new INIReaderAPI.NTDomainSettings();
			ntsetting.servername=this.textBox1.Text ;
			ntsetting.username =this.textBox3.Text;
			ntsetting.password=this.textBox2.Text ;

			if(check_OsDetect.Checked==true)
			{
				ntsetting.osdetection ="Y:Y";
			}
			else
			{
				ntsetting.osdetection ="N:N";
			}
			
			
			// Duplicates are judged by NTDomainSettings.IsEqual against the working list, which is
			// a second check on top of the name match in buttonAdd_Click.
			bool b =this.ExistInListview(ntsetting) ;
			if(b==true)
				return ;

			int lviewCount =ConfigureDlg.MAX_ENTRY -1 ;
			if(ntsettingList.Count >lviewCount)
				return;

			//加入ADD ListView ntsettinfList 

			ntsettingList.Add(ntsetting) ;
			AddItemToListView(ntsetting) ;
		}

        /// <summary>
        /// Builds one row from the server name, the user name and an OS detection label. The label
        /// comes from the first character of the flag when the flag is at least three characters
        /// long; shorter flags show the none label.
        /// </summary>
        private void AddItemToListView(INIReaderAPI.NTDomainSettings ntsettings)
        {
            string passwords = ntsettings.password;
            ConvertPasswordToDispstring(ref passwords);
            ListViewItem item = new ListViewItem(ntsettings.servername, 0);
            item.SubItems.Add(ntsettings.username);
            string dispstr = "";

            if (ntsettings.osdetection.Length >= 3)
            {
                if (ntsettings.osdetection[0] != 'N')
                {
                    dispstr = Resources.GetString("ListView.Domain.Text");
                }
                else
                {
                    dispstr = Resources.GetString("ListView.None.Text");
                }
            }
            else
            {
                dispstr += Resources.GetString("ListView.None.Text");
            }
            item.SubItems.Add(dispstr);

            this.listView1.Items.Add(item);
        }

		private void listView1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Remove can be used only while at least one row is selected.
			this.buttonRemove.Enabled =this.listView1.SelectedItems.Count>0;
		}

		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			// Add can be used only while the domain box holds text.
			this.buttonAdd.Enabled =(this.textBox1.Text.Length>0);			
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			HelpIDs helpID =HelpIDs.GlobalDiscNTSettings_dialog ;						
			HelpApi.Help.ShowHelp(helpID) ;			
					
		}

		/// <summary>
		/// Handles F1 with the same help topic as the Help button, and marking the event handled
		/// keeps the request from reaching the parent form.
		/// </summary>
		private void ConfigureDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
		
			HelpApi.Help.ShowHelp(HelpIDs.GlobalDiscNTSettings_dialog);
			hlpevent.Handled = true ;
		}

		/// <summary>
		/// Replaces the string with one asterisk per character, so "abc" becomes "***" and an empty
		/// password stays empty.
		/// </summary>
		private void ConvertPasswordToDispstring(ref string password)
		{

			string pass ="" ;
			for(int i=0;i<password.Length ;i++)
			{
				pass +="*" ;
			}
			password=pass;			
		}

		/// <summary>
		/// Checks the working list rather than the list view rows, so it sees both the loaded
		/// entries and those added earlier in this session.
		/// </summary>
		private bool ExistInListview(INIReaderAPI.NTDomainSettings ntsettings)
		{
			for(int i=0 ;i<ntsettingList.Count; i++)
			{
				if(((INIReaderAPI.NTDomainSettings)ntsettingList[i]).IsEqual(ntsettings))
				{					
					return true ;
				}
			}

			return false ;
		}

		/// <summary>
		/// Loads each stored entry into the working list and into the list view in the same order,
		/// so index i names the same entry in both.
		/// </summary>
		private void AddItemToListView()
		{
            for (int i = 0; i < scansettings.ntdomainsettingList.Count; i++)
            {
                INIReaderAPI.NTDomainSettings ntsettings = (INIReaderAPI.NTDomainSettings)scansettings.ntdomainsettingList[i];
                ntsettingList.Add(ntsettings);
                AddItemToListView(ntsettings);
            }
		}


		/// <summary>
		/// Working copy of the domain entries, kept parallel to listView1.Items: index i in one is
		/// row i in the other, and buttonRemove_Click relies on this.
		/// </summary>
		private System.Collections.Generic.List<INIReaderAPI.NTDomainSettings> ntsettingList = new System.Collections.Generic.List<INIReaderAPI.NTDomainSettings>();




		/// <summary>
		/// Swallows Enter while a text box has focus, so it does not trigger the OK accept button
		/// and close the dialog.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if(keyData ==Keys.Return && this.ActiveControl is TextBox)
				return true;

			return base.ProcessDialogKey(keyData);
		}
		public bool CanEdit
		{
			// Setting this to false disables OK, so the dialog can still be opened but its edits
			// cannot be saved.
			set { buttonOK.Enabled = _canEdit = value; }
		}
		bool _canEdit;
	}
}
