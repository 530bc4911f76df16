namespace SampleUpdateDaemon
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Diagnostics;
	using System.Threading;

	using log4net;
	using Microsoft.Win32;

	#region Using directives
	using CymeTor.EverUpdate.Client;
	using CymeTor.EverUpdate.Client.Internal;
	#endregion

	/// <summary>
	/// Client UpdateDaemon. Can check for updates automatically on a daily basis, or on-demand
	/// </summary>
	public class UpdateDaemonApplicationContext : ApplicationContext
	{
		#region Class fields
		private static string updateDaemonRegKey = @"SOFTWARE\CymeTor\UpdateDaemon";

		private static readonly ILog log = LogManager.GetLogger(
			System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region IDisposable members

		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// To show the notification area icon on the taskbar
		/// </summary>
		private System.Windows.Forms.NotifyIcon updateIcon;
		/// <summary>
		/// To show the context menu on right-clicking the notification area icon
		/// </summary>
		private System.Windows.Forms.ContextMenu updateIconContextMenu;
		/// <summary>
		/// The menu item to handle Exit command from the notification icon context menu
		/// </summary>
		private System.Windows.Forms.MenuItem exitContextMenuItem;
		/// <summary>
		/// The menu item to handle Check For Update command from the notification icon context menu
		/// </summary>
		private System.Windows.Forms.MenuItem checkUpdateMenuItem;
		/// <summary>
		/// The menu item to handle Show command from the notification icon context menu
		/// </summary>
		private System.Windows.Forms.MenuItem showContextMenuItem;
		/// <summary>
		/// The main form of the application
		/// </summary>
		private Form mainForm;

		static Config config;
		/// <summary>
		/// Kept in a field so the timer stays referenced for the life of the context.
		/// </summary>
		System.Threading.Timer timer;
		DateTime lastCheckDate;

		/// <summary>
		/// Entry point for the application
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Initialize the context
			UpdateDaemonApplicationContext context = new UpdateDaemonApplicationContext();
			// Run the application thread
			Application.Run(context);
		} // Main

		/// <summary>
		/// Initializes the context
		/// </summary>
		public UpdateDaemonApplicationContext()
		{
			// Fallback for when the registry holds no usable LastChecked value: never checked.
			lastCheckDate = DateTime.MinValue;	// default
			// Initialize UpdateDaemon to keep running the program till Exit command is issued
			InitializeContext();

			// init log4net logger
			log4net.Config.DOMConfigurator.Configure(new FileInfo("UpdateDaemon.log4net"));
			// Configured after InitializeContext, so the tray setup cannot log. The config file
			// path is relative to the current directory.
			if(log.IsDebugEnabled)
			{
				log.Debug("log4net initialized using UpdateDaemon.log4net");
			}

			// Set before the timer starts, because the static CheckForUpdate reads it on every
			// tick.
			config = ClientUtils.GetConfig();
			InitializeRegEntries();

			try
			{
				TimerCallback callback = new TimerCallback(TimerTick);
				// Elapsed milliseconds since the last stored check. With no parsable stored value,
				// lastCheckDate keeps its constructor default, so the first check comes at once.
				long timeSinceLastChecked = (DateTime.Now.Ticks - lastCheckDate.Ticks) / TimeSpan.TicksPerMillisecond;
				// if more than 24 hours has passed, check immediately
				long dueTime = 1000;	// default
				// A zero or negative elapsed time, such as a stored date in the future, keeps the
				// 1-second default.
				if(timeSinceLastChecked > 0)	// overflow
				{
					// 86,400,000 ms per day minus the elapsed time. For example, a check 20 h ago
					// (72,000,000 ms) gives 14,400,000 ms, so the next check is in 4 h.
					dueTime = (TimeSpan.TicksPerDay / TimeSpan.TicksPerMillisecond) - timeSinceLastChecked;
					// A last check more than 24 h ago gives a negative delay; zero makes the timer
					// fire at once.
					if(dueTime < 0)
					{
						dueTime = 0;
					}
				}
				
				// check for updates daily
				timer = new System.Threading.Timer(callback, this, dueTime, TimeSpan.TicksPerDay / TimeSpan.TicksPerMillisecond);
			}
			catch(Exception se)
			{
				log.Error("Error while setting update periodic timer", se);
			}
		} // UpdateDaemonApplicationContext

		/// <summary>
		/// Initializes the context for UpdateDaemon
		/// </summary>
		private void InitializeContext()
		{
			// Attach a NotifyIcon object to the plugin. This will help to 
			// display the plugin's icon in the notification area of the 
			// taskbar and associate event handling for various actions
			components = new System.ComponentModel.Container();
			// Created inside components so that Dispose also disposes the tray icon.
			updateIcon = new System.Windows.Forms.NotifyIcon(components);
			updateIconContextMenu = new System.Windows.Forms.ContextMenu();
			showContextMenuItem = new System.Windows.Forms.MenuItem();
			checkUpdateMenuItem = new System.Windows.Forms.MenuItem();
			exitContextMenuItem = new System.Windows.Forms.MenuItem();
			//
			// updateIcon
			//
			updateIcon.ContextMenu = this.updateIconContextMenu;
			updateIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// Loaded as an embedded resource scoped to this type's namespace. If it is missing,
			// the constructor throws.
			updateIcon.Icon = new System.Drawing.Icon(typeof(UpdateDaemonApplicationContext), "Systray.ico");
			updateIcon.Text = DateTime.Now.ToLongDateString();
			updateIcon.Visible = true;
			//
			// updateIconContextMenu
			//
			this.updateIconContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								   this.checkUpdateMenuItem,
																								   this.showContextMenuItem,																								   
																								   this.exitContextMenuItem});
			//
			// checkUpdateMenuItem
			//
			this.checkUpdateMenuItem.Index = 0;
			this.checkUpdateMenuItem.Text = "Check for &Update Now";
			// The default item is the one shown in bold in the menu.
			this.checkUpdateMenuItem.DefaultItem = true;
			this.checkUpdateMenuItem.Click += new System.EventHandler(this.checkForUpdate_Click);
			//
			// showContextMenuItem
			//
			this.showContextMenuItem.Index = 1;
			this.showContextMenuItem.Text = "&Open Console";
			this.showContextMenuItem.DefaultItem = false;
			this.showContextMenuItem.Click += new System.EventHandler(this.openConsole_Click);
			//
			// exitContextMenuItem
			//
			this.exitContextMenuItem.Index = 2;
			this.exitContextMenuItem.Text = "&Exit";
			this.exitContextMenuItem.Click += new System.EventHandler(this.exitContextMenuItem_Click);
		} // InitializeContext

		#region Utility functions

		/// <summary>
		/// Cleans up any resources being used
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Disposing components removes the tray icon.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
		} // Dispose

		private void InitializeRegEntries()
		{
			try
			{
				RegistryKey local = Registry.LocalMachine;
				// Opened writable under HKLM. Access failures throw and are logged below.
				RegistryKey udKey = local.OpenSubKey(updateDaemonRegKey, true);
				if(udKey == null)
				{
					udKey = local.CreateSubKey(updateDaemonRegKey);
				}

				string lastCheckStr = (string)udKey.GetValue("LastChecked");
				if(lastCheckStr == null)
				{
					udKey.SetValue("LastChecked", "");
				}
				else
				{
					// Parsed with the current culture, matching DateTime.Now.ToString() in
					// CheckForUpdate. If parsing throws, the catch leaves lastCheckDate at its
					// default and skips the LastUpdate entry.
					lastCheckDate = DateTime.Parse(lastCheckStr);
				}
				
				string lastUpdateStr = (string)udKey.GetValue("LastUpdate");
				if(lastUpdateStr == null)
				{
					udKey.SetValue("LastUpdate", "");
				}
				udKey.Close();
			}
			catch(Exception se)
			{
				log.Error("Error while initializing registry entries", se);
			}
		} // InitializeRegEntries
		
		#endregion

		#region *** Event Handlers ***

		/// <summary>
		/// Handles Check for Update request from menu
		/// </summary>
		private void checkForUpdate_Click(object sender, EventArgs e)
		{
			// Check for update
			CheckForUpdate();
		} // checkForUpdate_Click

		/// <summary>
		/// Handles Open Console request from menu
		/// </summary>
		private void openConsole_Click(object sender, EventArgs e)
		{
			// Open the main form
			ShowForm();
		} // openConsole_Click

		/// <summary>
		/// Handles exit request from menu
		/// </summary>
		private void exitContextMenuItem_Click(object sender, EventArgs e)
		{
			// Exit UpdateDaemon
			this.ExitThread();
		} // exitContextMenuItem_Click

		/// <summary>
		/// Handles double-click event for the tray icon
		/// </summary>
		private void notifyIcon_DoubleClick(object sender, EventArgs e)
		{
			// Open the main form
			ShowForm();
		} // notifyIcon_DoubleClick
		#endregion

		#region *** Static methods ***

		/// <summary>
		/// Runs on the UI thread from the menu and on a thread-pool thread from the timer. Each
		/// call builds a new Controller.
		/// </summary>
		private static void CheckForUpdate()
		{
			try
			{
				RegistryKey local = Registry.LocalMachine;
				RegistryKey udKey = local.OpenSubKey(updateDaemonRegKey, true);
				if(udKey == null)
				{
					udKey = local.CreateSubKey(updateDaemonRegKey);
				}
				
				if(udKey != null)
				{
					// Recorded before the update runs, so a failed update still counts as a check.
					udKey.SetValue("LastChecked", DateTime.Now.ToString());
					udKey.Close();
				}
			}
			catch(Exception se)
			{
				log.Error("Error while recording the update check", se);
			}

			// Perform update check and show the dialog box to the user if there are updates
			Controller controller;
			try
			{
				controller = new Controller(config);
				// Subscribed before ExecuteUpdate so that FINISHED events raised during the
				// run are recorded.
				controller.UpdateProcessor.UpdateEvntHndlr += new UpdateEventHandler(updateProcessor_UpdateEvntHndlr);
				controller.ExecuteUpdate();
			}
			catch(Exception se)
			{
				log.Error("Error trying to initiate Controller.ExecuteUpdate()", se);
				MessageBox.Show("An error occured during update process: " + se.Message,
					"Error", MessageBoxButtons.OK);
			}
		} // CheckForUpdate

		/// <summary>
		/// Static because it is attached from the static CheckForUpdate.
		/// </summary>
		private static void updateProcessor_UpdateEvntHndlr(object sender, UpdateEventArgs e)
		{
			try
			{
				// Only a completed update writes LastUpdate; all other event types are ignored.
				if(e.Type == UpdateEventType.FINISHED)
				{
					RegistryKey local = Registry.LocalMachine;
					RegistryKey udKey = local.OpenSubKey(updateDaemonRegKey, true);
					if(udKey == null)
					{
						udKey = local.CreateSubKey(updateDaemonRegKey);
					}
					
					if(udKey != null)
					{
						udKey.SetValue("LastUpdate", DateTime.Now.ToString());
						udKey.Close();
					}
				}
			}
			catch(Exception se)
			{
				log.Error("Error handling Update event", se);
			}
		} // updateProcessor_UpdateEvntHndlr
		#endregion

		/// <summary>
		/// Opens the main console form of the application
		/// </summary>
		private void ShowForm()
		{
			// A null value means no console is open; mainForm_Closed resets it so the next request
			// builds a new form.
			if(mainForm == null)
			{
				// Form has been closed; open the form
				mainForm = new Console(); 
				mainForm.Show();
				mainForm.Closed += new EventHandler(mainForm_Closed);
			}
			else
			{
				// Form is already opened; activate it
				mainForm.Activate();
			}
		} // ShowForm

		/// <summary>
		/// Handles the Form's Closed event
		/// </summary>
		private void mainForm_Closed(object sender, EventArgs e)
		{
			// Cleared so ShowForm does not activate a closed form.
			mainForm = null;
		} // mainForm_Closed

		/// <summary>
		/// Performs the periodic update check
		/// </summary>
		private static void TimerTick(object state)
		{
			// Runs on a thread-pool thread, not the UI thread.
			CheckForUpdate();
		} // TimerTick

		/// <summary>
		/// Exits the context thread
		/// </summary>
		protected override void ExitThreadCore()
		{
			// The console is closed before the base call ends the message loop.
			if(mainForm != null)
			{
				// If the form is open, close it
				mainForm.Close();
			}

			// Continue to exit the thread
			base.ExitThreadCore();
		} // ExitThreadCore
	} // UpdateDaemonApplicationContext
} // SampleUpdateDaemon
