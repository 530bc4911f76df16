/*
 * Implements the main window of a key/value config editor. A file is read through
 * ClientUtils.GetConfig, missing required keys get defaults, and the entries are copied into a
 * two-column DataTable that the grid shows through a DataView sorted by Key. Saving rebuilds
 * Config.Instance from that table and passes it to ClientUtils.SaveConfig. needsToBeSaved is set
 * by row events, added defaults and New, cleared by opening or saving, and checked in Dispose,
 * while supressChangeTracking mutes row events during a load. Recent files are kept as a string
 * array in the current user's registry and mirrored as File menu items placed after the fixed
 * ones.
 */
namespace ConfigManager
{
	using System.IO;
	using System.Reflection;

	using log4net;
	using log4net.Config; 

	using Microsoft.Win32;

	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		//
		// Logging
		//
		private static readonly ILog log = LogManager.GetLogger(
			MethodBase.GetCurrentMethod().DeclaringType);

		private ConfigManager.CheckDeleteDataGrid dataGrid1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemSaveAs;
		private System.Windows.Forms.MenuItem menuItemBar;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuItemNew;
		private System.Windows.Forms.Label lblMsg;

		/// <summary>
		/// Starting folder for the Open and Save As dialogs; OpenFile replaces it with the folder
		/// of each file it opens.
		/// </summary>
		private string initialDir = "..";
		/// <summary>
		/// Path of the file being edited; an empty string means the config has no name yet, which
		/// sends Save on to Save As.
		/// </summary>
		private string filename = "";
		/// <summary>
		/// FilterIndex last chosen in a dialog; for an unnamed config Save As uses it to suggest
		/// config.bin (value 1) or config.exl (any other value).
		/// </summary>
		private int lastFilterIndex = 1;

		/// <summary>
		/// Registry path under HKEY_CURRENT_USER that holds the "FileHistory" string array shown
		/// as recent files.
		/// </summary>
		private static string fileHistoryRegKey = "SOFTWARE\\CymeTor\\EverUpdate";
		/// <summary>
		/// Index of the last fixed File menu item (the separator); history items sit at menu
		/// indices after it, and history slot s is counted as index s + lastFileMenuIndex + 1.
		/// </summary>
		private static int lastFileMenuIndex = 5;

		/// <summary>
		/// Set by row changes, row deletes, added defaults and New; cleared by OpenFile and by
		/// successful saves; checked in Dispose to offer a save.
		/// </summary>
		bool needsToBeSaved = false;
		/// <summary>
		/// True only while OpenFile rebuilds the grid, so the rows InitializeDataSet adds do not
		/// raise the dirty flag through tConfig_RowChanged.
		/// </summary>
		bool supressChangeTracking = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// add previously saved history list
			string[] saveHistory = this.getSaveHistory();
			// Each non-empty history entry becomes a File menu item after the fixed ones, and
			// History_Click opens it by its text; empty entries get no item.
			if (saveHistory.Length > 0) 
			{
				System.Collections.ArrayList fileMenuItems = new System.Collections.ArrayList();

				for (int i = 0; i < saveHistory.Length; i++)
				{
					if (saveHistory[i] != "")
					{
						System.Windows.Forms.MenuItem fileMenuItem = new System.Windows.Forms.MenuItem(saveHistory[i]);
						fileMenuItem.Index = i;
						fileMenuItem.Click += new System.EventHandler(this.History_Click);
						fileMenuItems.Add(fileMenuItem);
					}
				}

				System.Windows.Forms.MenuItem[] fileHistoryItems = (System.Windows.Forms.MenuItem[]) fileMenuItems.ToArray(typeof(System.Windows.Forms.MenuItem));

				menuItemFile.MenuItems.AddRange(fileHistoryItems);
			}

			// configure log4net
			DOMConfigurator.Configure(new FileInfo("EverUpdate.log4net"));
			if (log.IsDebugEnabled) log.Debug("log4net initialized using EverUpdate.log4net");
	
			SetUp();

			lblMsg.Text = "";
			try 
			{
				// Loads the default config only to check that it can be read, and the result is
				// dropped; on failure the error is logged and the application is asked to exit.
				CymeTor.EverUpdate.Client.Internal.ClientUtils.GetConfig();
			}
			catch (System.Exception ex)
			{
				if (log.IsErrorEnabled) log.Error(ex.Message);

				System.Windows.Forms.Application.Exit();
			}

			// Attached after SetUp, because Form1_Resize reads TableStyles[0], which SetUp
			// creates.
			this.Resize += new System.EventHandler(this.Form1_Resize);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (log.IsDebugEnabled) log.Debug("Exiting");

			// With unsaved edits the user is asked on close; Yes runs the Save handler, which
			// shows the Save As dialog if the config has no file name yet.
			if (needsToBeSaved)
			{
				if (System.Windows.Forms.MessageBox.Show("Save changes?", "Save?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes) 
				{
					this.menuItemSave_Click(null, null);
				}
			}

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.dataGrid1 = new ConfigManager.CheckDeleteDataGrid();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemNew = new System.Windows.Forms.MenuItem();
			this.menuItemOpen = new System.Windows.Forms.MenuItem();
			this.menuItemSave = new System.Windows.Forms.MenuItem();
			this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemBar = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.lblMsg = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.ImeMode = System.Windows.Forms.ImeMode.On;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.dataGrid1.Size = new System.Drawing.Size(712, 416);
			this.dataGrid1.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemFile,
																					  this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemNew,
																						 this.menuItemOpen,
																						 this.menuItemSave,
																						 this.menuItemSaveAs,
																						 this.menuItemExit,
																						 this.menuItemBar});
			this.menuItemFile.Text = "File";
			// 
			// menuItemNew
			// 
			this.menuItemNew.Index = 0;
			this.menuItemNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemNew.Text = "&New";
			this.menuItemNew.Click += new System.EventHandler(this.menuItemNew_Click);
			// 
			// menuItemOpen
			// 
			this.menuItemOpen.Index = 1;
			this.menuItemOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemOpen.Text = "&Open";
			this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
			// 
			// menuItemSave
			// 
			this.menuItemSave.Index = 2;
			this.menuItemSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemSave.Text = "&Save";
			this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			// 
			// menuItemSaveAs
			// 
			this.menuItemSaveAs.Index = 3;
			this.menuItemSaveAs.Text = "Save &As";
			this.menuItemSaveAs.Click += new System.EventHandler(this.menuItemSaveAs_Click);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 4;
			this.menuItemExit.Text = "&Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemBar
			// 
			this.menuItemBar.Index = 5;
			this.menuItemBar.Text = "-";
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 1;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemAbout});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 0;
			this.menuItemAbout.Text = "&About";
			// 
			// lblMsg
			// 
			this.lblMsg.ForeColor = System.Drawing.Color.Red;
			this.lblMsg.Location = new System.Drawing.Point(16, 424);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(688, 16);
			this.lblMsg.TabIndex = 1;
			this.lblMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(720, 441);
			this.Controls.Add(this.lblMsg);
			this.Controls.Add(this.dataGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "EverUpdate Config File Manager";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[System.STAThread]
		static void Main() 
		{
			System.Windows.Forms.Application.Run(new Form1());
		}

		/// <summary>
		/// Initializes a DataSet based on IDictionary content
		/// </summary>
		/// <param name="cfg"></param>
		private void InitializeDataSet(System.Collections.DictionaryBase cfg) 
		{
			if (log.IsDebugEnabled) log.Debug("InitializeDataSet");

			// Create a Dataset
			System.Data.DataSet myDataSet = new System.Data.DataSet("myDataSet");
	
			// Create a Table and add to dataset
			System.Data.DataTable myTable = new System.Data.DataTable("ConfigGrid");

			// Create columns explictly
			System.Data.DataColumn myColumnKey = new System.Data.DataColumn("Key");
			System.Data.DataColumn myColumnValue = new System.Data.DataColumn("Value");

			// Add to table
			myTable.Columns.Add(myColumnKey);
			// Key becomes the primary key next, which makes it unique and non-null, so a grid edit
			// that repeats or blanks a key raises a constraint error in the table.
			myTable.Columns.Add(myColumnValue);
	
			// Set a column as primary key
			myTable.PrimaryKey = new System.Data.DataColumn[] {myTable.Columns["Key"]};

			// A change event handler for rows
			myTable.RowDeleting += new System.Data.DataRowChangeEventHandler(this.tConfig_RowDeleting);
			// RowChanged fires for every row added below as well as for edits, so it marks the
			// config dirty unless supressChangeTracking is set; RowDeleting marks it dirty in
			// every case.
			myTable.RowChanged += new System.Data.DataRowChangeEventHandler(this.tConfig_RowChanged);

			// Add table to dataset
			myDataSet.Tables.Add(myTable);
	
			// Create an enumerator and iterate through the dictionary, loading rows
			if (log.IsDebugEnabled) log.Debug("Load config values into DataTable");
			// Enumerating a DictionaryBase yields DictionaryEntry values, one row each; rows enter
			// the table in hash order and are sorted only by the view.
			System.Collections.IEnumerator myEnumerator = cfg.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				if (myEnumerator.Current != null) 
				{
					System.Collections.DictionaryEntry myDE = (System.Collections.DictionaryEntry) myEnumerator.Current;
					if (log.IsDebugEnabled) log.Debug(" myDE.Key = " + myDE.Value);
					System.Data.DataRow myRow;
					myRow = myTable.NewRow();
					myRow["Key"] = myDE.Key;
					myRow["Value"] = myDE.Value;
					myTable.Rows.Add(myRow);
				}
			}

			// The grid binds to this view sorted by Key, so grid row numbers follow the sorted
			// order, while MakeConfigFromGrid reads the table itself.
			System.Data.DataView dv = new System.Data.DataView(myTable);
			dv.Sort = "Key";

			dataGrid1.DataSource = dv;

			dataGrid1.Refresh();
		}

		/// <summary>
		/// Initializes a new ICollection, adding the required/suggested config values
		/// </summary>
		private System.Collections.DictionaryBase InitializeNewConfig() 
		{
			if (log.IsDebugEnabled) log.Debug("InitializeNewConfig");

			// Defaults for a new config; SimpleDictionary.Add throws on a repeated key, so each
			// key may appear only once in this list.
			SimpleDictionary cfg = new SimpleDictionary();
			cfg.Add("EUService.Update", "http://localhost/EverUpdateWebService/EverUpdate.asmx");
			cfg.Add("EUService.UseProxy", "false");
			cfg.Add("EUService.ProxyAddress", "{proxy host}");
			cfg.Add("EUService.ProxyUserName", "{proxy user name}");
			cfg.Add("EUService.ProxyPassword", "{proxy password}");
			cfg.Add("Company", "CymeTor");
			cfg.Add("Application", "My Application");
			cfg.Add("Version", "1.0");
			cfg.Add("PromptBeforeCheckForUpdate", "true");
			cfg.Add("PromptBeforeDownload", "true");
			cfg.Add("DownloadPromptFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			cfg.Add("DownloadPromptFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.DownloadPrompt");
			cfg.Add("PromptBeforeApply", "true");
			cfg.Add("PromptBeforeReboot", "true");
			cfg.Add("ShowDownloadProgressForm", "true");
			cfg.Add("DownloadProgressFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			cfg.Add("DownloadProgressFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.DownloadProgressForm");
			cfg.Add("ShowApplyProgressForm", "true");
			cfg.Add("ApplyProgressFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			cfg.Add("ApplyProgressFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.ApplyProgressForm");
			cfg.Add("LogToConsole", "true");
			cfg.Add("TempDir", "");
			cfg.Add("InstallLogFile", ".\\update.log");
			cfg.Add("LogFile", ".\\update.log");

			return cfg;
		}

		/// <summary>
		/// Builds the single table style; its MappingName must equal the DataTable name set in
		/// InitializeDataSet for these headers and widths to apply. The widths 100 and 200 are also
		/// what Form1_Resize restores for narrow windows.
		/// </summary>
		private void SetUp() 
		{
			if (log.IsDebugEnabled) log.Debug("SetUp");

			System.Windows.Forms.DataGridTableStyle tableStyle = new System.Windows.Forms.DataGridTableStyle();
			tableStyle.MappingName = "ConfigGrid";
			tableStyle.AlternatingBackColor = System.Drawing.Color.LightGray;

			System.Windows.Forms.DataGridTextBoxColumn keyColumn = new System.Windows.Forms.DataGridTextBoxColumn();
			keyColumn.MappingName = "Key";
			keyColumn.HeaderText = "Config Key";
			keyColumn.Width = 100;
			tableStyle.GridColumnStyles.Add(keyColumn);
			System.Windows.Forms.DataGridTextBoxColumn valueColumn = new System.Windows.Forms.DataGridTextBoxColumn();
			valueColumn.MappingName = "Value";
			valueColumn.HeaderText = "Config Value";
			valueColumn.Width = 200;
			tableStyle.GridColumnStyles.Add(valueColumn);

			this.dataGrid1.TableStyles.Add(tableStyle);

		}

		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			if (log.IsDebugEnabled) log.Debug("menuItemOpen_Click");

			lblMsg.Text = "";
			try 
			{
				System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
				openFileDialog.InitialDirectory = this.initialDir;
				// Index 1 selects the combined .bin and .exl filter.
				openFileDialog.Filter = "all config files (*.bin; *.exl)|*.bin;*.exl|binary config file (*.bin)|*.bin|xml config file (*.exl)|*.exl|all files (*.*)|*.*" ;
				openFileDialog.FilterIndex = 1 ;
				openFileDialog.RestoreDirectory = true;
				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK )
				{
					this.lastFilterIndex = openFileDialog.FilterIndex;
					// Errors from reading the file land in the catch below and are shown in
					// lblMsg.
					OpenFile(openFileDialog.FileName);
				}
			} 			
			catch (System.Exception ex) 
			{
				lblMsg.Text = ex.Message;
			}
		}

		/// <summary>
		/// The history is updated before the config is read, so a file that fails to load still
		/// goes to the top of the recent list. The file becomes the current one only once loaded.
		/// </summary>
		private void OpenFile(string filename) 
		{
			if (log.IsDebugEnabled) log.Debug("OpenFile");

			// add to file history
			this.addFileHistory(filename);

			// Keeps the folder part for the next dialog, e.g. C:\cfg\app.bin gives C:\cfg; a path
			// without a backslash makes LastIndexOf return -1 and Substring throw, which both
			// callers catch.
			this.initialDir = filename.Substring(0, filename.LastIndexOf("\\"));

			CymeTor.EverUpdate.Client.Config cfg = CymeTor.EverUpdate.Client.Internal.ClientUtils.GetConfig(filename);
			// The dirty flag is reset before defaults are merged, so it ends true only if
			// addToConfig adds a missing key.
			this.supressChangeTracking = true;
			this.needsToBeSaved = false;

			// Each key the file lacks (the indexer returns null) gets a default value; keys
			// present in the file keep their loaded value, even an empty string.
			if (cfg["EUService.Update"] == null) this.addToConfig(cfg, "EUService.Update", "http://localhost/EverUpdateWebService/EverUpdate.asmx");
			if (cfg["EUService.UseProxy"] == null) this.addToConfig(cfg, "EUService.UseProxy", "false");
			if (cfg["EUService.ProxyAddress"] == null) this.addToConfig(cfg, "EUService.ProxyAddress", "{proxy host}");
			if (cfg["EUService.ProxyUserName"] == null) this.addToConfig(cfg, "EUService.ProxyUserName", "{proxy user name}");
			if (cfg["EUService.ProxyPassword"] == null) this.addToConfig(cfg, "EUService.ProxyPassword", "{proxy password}");
			if (cfg["PromptBeforeCheckForUpdate"] == null) this.addToConfig(cfg, "PromptBeforeCheckForUpdate", "true");
			if (cfg["CheckForUpdatePromptAssembly"] == null) this.addToConfig(cfg, "CheckForUpdatePromptAssembly", "CymeTor.EverUpdate.ClientLibrary");
			if (cfg["CheckForUpdatePromptClass"] == null) this.addToConfig(cfg, "CheckForUpdatePromptClass", "CymeTor.EverUpdate.Client.ReferenceUI.CheckForUpdatePrompt");
			if (cfg["PromptBeforeDownload"] == null) this.addToConfig(cfg, "PromptBeforeDownload", "true");
			if (cfg["DownloadPromptFormAssembly"] == null) this.addToConfig(cfg, "DownloadPromptFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			if (cfg["DownloadPromptFormClass"] == null) this.addToConfig(cfg, "DownloadPromptFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.DownloadPrompt");
			if (cfg["PromptBeforeApply"] == null) this.addToConfig(cfg, "PromptBeforeApply", "true");
			if (cfg["PromptBeforeReboot"] == null) this.addToConfig(cfg, "PromptBeforeReboot", "true");
			
			if (cfg["ShowDownloadProgressForm"] == null) this.addToConfig(cfg, "ShowDownloadProgressForm", "true");
			if (cfg["DownloadProgressFormAssembly"] == null) this.addToConfig(cfg, "DownloadProgressFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			if (cfg["DownloadProgressFormClass"] == null) this.addToConfig(cfg, "DownloadProgressFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.DownloadProgressForm");
			if (cfg["ShowApplyProgressForm"] == null) this.addToConfig(cfg, "ShowApplyProgressForm", "true");
			if (cfg["ApplyProgressFormAssembly"] == null) this.addToConfig(cfg, "ApplyProgressFormAssembly", "CymeTor.EverUpdate.ClientLibrary");
			if (cfg["ApplyProgressFormClass"] == null) this.addToConfig(cfg, "ApplyProgressFormClass", "CymeTor.EverUpdate.Client.ReferenceUI.ApplyProgressForm");

			if (cfg["LogToConsole"] == null) this.addToConfig(cfg, "LogToConsole", "true");
			if (cfg["TempDir"] == null) this.addToConfig(cfg, "TempDir", "");
			if (cfg["InstallLogFile"] == null) this.addToConfig(cfg, "InstallLogFile", ".\\update.log");

			// The grid shows the loaded entries together with any defaults just added.
			InitializeDataSet(cfg);
			this.filename = filename;

			// Tracking is suppressed only after the file was read, so a file that fails to load
			// leaves it on.
			this.supressChangeTracking = false;
		}
		
		private void menuItemNew_Click(object sender, System.EventArgs e)
		{
			if (log.IsDebugEnabled) log.Debug("menuItemNew_Click");

			lblMsg.Text = "";
			System.Collections.DictionaryBase cfg = this.InitializeNewConfig();

			// Tracking is not suppressed here, and the flag is set true below in any case, so a
			// new config counts as unsaved.
			InitializeDataSet(cfg);

			this.filename = "";
			// Resetting to 1 makes Save As suggest config.bin for the new config.
			this.lastFilterIndex = 1;
			this.needsToBeSaved = true;
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			if (log.IsDebugEnabled) log.Debug("menuItemSave_Click");

			lblMsg.Text = "";
			// Nothing is saved until New or Open has bound a DataView to the grid.
			if (this.dataGrid1.DataSource == null) return;
			CymeTor.EverUpdate.Client.Config cfg = MakeConfigFromGrid();
			// A named config is written in place and moved to the top of the history.
			if (this.filename != "") 
			{
				CymeTor.EverUpdate.Client.Internal.ClientUtils.SaveConfig(cfg, this.filename);
				this.addFileHistory(this.filename);
				this.needsToBeSaved = false;
			}
			else 
			{
				// Save As is used for an unnamed config; it adds the history entry and clears
				// the mark only when the dialog saves.
				this.menuItemSaveAs_Click(sender, e);
			}
		}

		private void menuItemSaveAs_Click(object sender, System.EventArgs e)
		{
			if (log.IsDebugEnabled) log.Debug("menuItemSaveAs_Click");

			lblMsg.Text = "";
			if (this.dataGrid1.DataSource == null) return;
			CymeTor.EverUpdate.Client.Config cfg = MakeConfigFromGrid();
		
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			// A named config keeps its name, and an .exl ending selects the xml filter (2) while
			// any other ending selects the binary one (1); an unnamed config is offered config.bin
			// when lastFilterIndex is 1 and config.exl otherwise.
			if (this.filename != "") 
			{
				saveFileDialog.FileName = this.filename;
				if (this.filename.EndsWith(".exl")) 
				{
					saveFileDialog.FilterIndex = 2;
				}
				else 
				{
					saveFileDialog.FilterIndex = 1;
				}

			}
			else 
			{
				if (this.lastFilterIndex == 1) saveFileDialog.FileName = "config.bin";
				else saveFileDialog.FileName = "config.exl";
				saveFileDialog.FilterIndex = this.lastFilterIndex;
			}
			saveFileDialog.InitialDirectory = this.initialDir;
			saveFileDialog.Filter = "binary config file (*.bin)|*.bin|xml config file (*.exl)|*.exl" ;
			saveFileDialog.CheckPathExists = true;
			saveFileDialog.RestoreDirectory = true;
			// Cancelling leaves filename, lastFilterIndex and the dirty flag unchanged.
			if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				this.filename = saveFileDialog.FileName;
				this.lastFilterIndex = saveFileDialog.FilterIndex;

				if (log.IsDebugEnabled) log.Debug("Save config to " + this.filename);
				CymeTor.EverUpdate.Client.Internal.ClientUtils.SaveConfig(cfg, this.filename);

				// add to file history
				this.addFileHistory(this.filename);
				this.needsToBeSaved = false;
			}
		}

		private CymeTor.EverUpdate.Client.Config MakeConfigFromGrid() 
		{
			if (log.IsDebugEnabled) log.Debug("MakeConfigFromGrid");

			// Config.Instance is emptied and refilled from the table, so its previous entries are
			// gone once this returns.
			CymeTor.EverUpdate.Client.Config cfg = CymeTor.EverUpdate.Client.Config.Instance;
			cfg.Clear();

			System.Data.DataView dv = (System.Data.DataView) this.dataGrid1.DataSource;
			System.Data.DataTable st = dv.Table; 
			// Rows are read from the table, not the sorted view; Key is the primary key, so it is
			// never DBNull and the cast holds, while Value is passed as stored and may be DBNull.
			foreach (System.Data.DataRow row in st.Rows) 
			{
				cfg.Add((string)row["Key"], row["Value"]);
			}
	
			return cfg;
		}

		private void Form1_Resize(object sender, System.EventArgs e)
		{
			// The grid fills the window less fixed margins, with floors for tiny windows: an 800
			// by 600 window gives a 780 by 540 grid and puts lblMsg at top 540.
			this.dataGrid1.Width = this.Width>60?this.Width-20:40;
			this.dataGrid1.Height = this.Height>70?this.Height-60:10;
			this.lblMsg.Top = this.Height>70?this.Height-60:60;

			// Above the 300 pixel minimum the usable width is split 30/70: a width of 560 leaves
			// 500, so Key gets 150 and Value 350; for a window up to 360 wide the SetUp widths 100
			// and 200 are restored.
			int minWidth = 300;
			double keyColumnOffset = 0.3;

			int myWidth = this.Width - 60;
			if (myWidth > minWidth) 
			{
				this.dataGrid1.TableStyles[0].GridColumnStyles[0].Width = (int) (myWidth * keyColumnOffset);
				this.dataGrid1.TableStyles[0].GridColumnStyles[1].Width = (int) (myWidth * (1 - keyColumnOffset));
			} 
			else 
			{
				// cant be smaller than default
				this.dataGrid1.TableStyles[0].GridColumnStyles[0].Width = 100;
				this.dataGrid1.TableStyles[0].GridColumnStyles[1].Width = 200;
			}
		}

		/// <summary>
		/// Runs for each row deleted from the table, even while change tracking is suppressed,
		/// clearing any message and marking the config unsaved.
		/// </summary>
		private void tConfig_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e) 
		{
			lblMsg.Text = "";
			this.needsToBeSaved = true;
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			if (log.IsDebugEnabled) log.Debug("menuItemExit_Click");

			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Covers row adds and edits, and is ignored while OpenFile loads the grid.
		/// </summary>
		private void tConfig_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if (!this.supressChangeTracking) this.needsToBeSaved = true;
		}

		/// <summary>
		/// Called only by OpenFile for missing keys; the notice in lblMsg and the dirty flag show
		/// that the file will differ once saved.
		/// </summary>
		private void addToConfig(CymeTor.EverUpdate.Client.Config config, string key, string value) 
		{
			config.Add(key, value);
			lblMsg.Text = "Added required default parameters";
			this.needsToBeSaved = true;
		}

		/// <summary>
		/// The history is the user's own, under HKEY_CURRENT_USER, which every user may write.
		/// </summary>
		private string[] getSaveHistory() 
		{
			// Opens the key writable, creating it on first run, and stores an empty array if no
			// history exists yet, so later reads find a value.
			RegistryKey rk = Registry.CurrentUser;
		
			// make SubKey
			RegistryKey sk = rk.OpenSubKey(fileHistoryRegKey, true);
			if (sk == null) 
			{
				sk = rk.CreateSubKey(fileHistoryRegKey);
			}
		
			// load lastSaveDir to fileDialog on Open
			string[] fileHistory = (string[]) sk.GetValue("FileHistory");
			if (fileHistory == null) 
			{
				fileHistory = new string[0]; // empty
				sk.SetValue("FileHistory", fileHistory);
			}
			sk.Close();
			
			return fileHistory;
		}

		private void addFileHistory(string fileName) 
		{
			RegistryKey rk = Registry.CurrentUser;
		
			// make SubKey
			RegistryKey sk = rk.OpenSubKey(fileHistoryRegKey, true);
			if (sk == null) {sk = rk.CreateSubKey(fileHistoryRegKey);}
		
			// load lastSaveDir to fileDialog on Open
			string[] fileHistory = (string[]) sk.GetValue("FileHistory");
			// A missing value is treated as an empty history.
			if (fileHistory == null || fileHistory.Length == 0) 
			{
				fileHistory = new string[0]; // empty
			}
		
			//Check to see if the item exists, and if so, move it to the front
			//then re-write the file history
			System.Windows.Forms.Menu.MenuItemCollection fileMenuItems = this.menuItemFile.MenuItems;
			int fileMenuIndex = 0;
			bool isInFileHistory = false; 
			// The file counts as known when a File menu item has exactly its text; the menu items
			// are built from the stored array, so the name's position in that array gives its
			// slot.
			foreach (System.Windows.Forms.MenuItem fileMenuItem in fileMenuItems) 
			{
				if (fileMenuItem.Text == fileName) 
				{
					isInFileHistory = true;
					// An empty slot has no menu item, so the slot is found by name, not by the
					// item's place in the menu.
					fileMenuIndex = System.Array.IndexOf(fileHistory, fileName) + lastFileMenuIndex + 1;
					break;
				} 
			}
		
			// Move to front: with history [a, b, c] and fileName c, slot 2 gives fileMenuIndex 8,
			// c goes to index 0, a and b shift to 1 and 2, and nothing lies after slot 2, giving
			// [c, a, b]; entries after the moved slot keep their places.
			if (isInFileHistory) 
			{
				this.ClearFileHistory();

				string[] newHistory = new string[fileHistory.Length];
				newHistory[0] = fileHistory[fileMenuIndex-lastFileMenuIndex-1]; 
				for (int i = 0; i < (fileMenuIndex - lastFileMenuIndex - 1); i++) 
				{
					newHistory[i+1] = fileHistory[i];
				}
				for (int i = (fileMenuIndex-lastFileMenuIndex); i < fileHistory.Length; i++) 
				{
					newHistory[i] = fileHistory[i];
				}
				fileHistory = newHistory;

			} 
			else 
			{
				// A new name is prepended and nothing is dropped: [a, b] becomes [fileName, a, b].
				string[] newHistory = new string[fileHistory.Length + 1];
				for (int i = 0; i < fileHistory.Length; i++) 
				{
					newHistory[i+1] = fileHistory[i];
				}
				newHistory[0] = fileName; 
				fileHistory = newHistory;
			}
		
			// The registry is written before the menu is rebuilt, so the menu mirrors the stored
			// order.
			sk.SetValue("FileHistory", fileHistory);
			sk.Close();

			// delete any previous items in menu since item is possibly new
			this.ClearFileHistory(); 

			// resubmit all the items onto the menu
			for (int i = 0; i < fileHistory.Length; i++) 
			{
				// Empty entries stay in the stored array but get no menu item.
				if (fileHistory[i] != "") 
				{
					System.Windows.Forms.MenuItem fileMenuItem = new System.Windows.Forms.MenuItem(fileHistory[i]);
					fileMenuItem.Index = i;
					fileMenuItem.Click += new System.EventHandler(this.History_Click);
					menuItemFile.MenuItems.Add(fileMenuItem);
				}
			}
		}

		private void History_Click(object sender, System.EventArgs e)
		{
			try 
			{
				string fileName = ((System.Windows.Forms.MenuItem) sender).Text;
				// A history entry whose file no longer exists is ignored without a message and
				// stays in the list.
				if (System.IO.File.Exists(fileName)) 
				{
					OpenFile(fileName);
				}
			}
			catch (System.Exception ex) 
			{
				lblMsg.Text = "Error opening file: " + ex.Message;
			} 	
		}

		private void ClearFileHistory() 
		{
			System.Windows.Forms.Menu.MenuItemCollection fileMenuItems = this.menuItemFile.MenuItems;
			// Removes every item after the six fixed ones: with 9 items the loop runs 9 - 5 - 1 =
			// 3 times, each time at index 6, as the later items shift down.
			for (int i = this.menuItemFile.MenuItems.Count - lastFileMenuIndex - 1; i > 0; i--) 
			{  
				fileMenuItems.RemoveAt(lastFileMenuIndex+1); 
			}
		}

	}
}
