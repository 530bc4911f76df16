/*
 * A Windows Forms window that sets up log4net from a file, loads the client settings and lets the
 * user ask an update service for news, list the available manifests and start an update. The
 * constructor fills the company and application boxes from the "Company" and "Application"
 * settings. The same settings object is handed to a new UpdateProxy or Controller on each click,
 * and it is saved back in Dispose. Each click handler catches any exception and shows it in a
 * message box. Designer layout must be built before the settings overwrite the boxes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;

using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using WS=CymeTor.EverUpdate.Client.WebService;
using Intern=CymeTor.EverUpdate.Client.Internal;

namespace CymeTor.EverUpdate
{
	/// <summary>
	/// Sample form that checks for, lists and performs updates.
	/// </summary>
	public class SampleClient : System.Windows.Forms.Form
	{

        /// <summary>
        /// The logger is named after this class, so log4net settings can target it by type name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private System.Windows.Forms.Button btnCheckForUpdate;
		private System.Windows.Forms.TextBox txtCompany;
		private System.Windows.Forms.TextBox txtAppName;
        private System.Windows.Forms.TextBox txtVersion;
        private System.Windows.Forms.TextBox txtIsUpdateAvailable;
        private System.Windows.Forms.Label lblResult;
        private System.Windows.Forms.Button btnGetUpdateList;
        private System.Windows.Forms.RichTextBox txtUpdateList;
        /// <summary>
        /// Shared settings, read once in the constructor, passed to every proxy and controller, and
        /// written back in Dispose.
        /// </summary>
        CymeTor.EverUpdate.Client.Config config;
        private System.Windows.Forms.Button btnDoUpdate;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first, because it creates the text boxes that the settings
		/// later overwrite; until then the fields are null.
		/// </summary>
		public SampleClient()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // log4net - choose log4net config.  It's a file named EverUpdate.log4net.
            FileInfo file = new FileInfo("EverUpdate.log4net");
            // The relative path is resolved against the current working directory, not necessarily
            // the folder of the executable.
            DOMConfigurator.Configure(file);

            if (log.IsDebugEnabled) { log.Debug("log4net initialized using EverUpdate.log4net");}


            // Get config settings
            config = Intern.ClientUtils.GetConfig();

            // enumerate the items in the config list.
            foreach (string key in config.Keys)
            {
                // Each key and value pair is written at debug level.
                if ( log.IsDebugEnabled) { log.Debug(key + "=" + config[key].ToString());}
            }

            //Get the default Company & AppName from the config.
            this.txtCompany.Text = (string)config["Company"];
            // These overwrite the designer defaults "Example Company" and "Test App". A value that
            // is not a string throws InvalidCastException here, and a null value leaves an empty
            // box.
            this.txtAppName.Text = (string)config["Application"];

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{

            if (log.IsDebugEnabled) { log.Debug("Disposing");}
            if (log.IsDebugEnabled) { log.Debug("Save config settings");}
            // Settings are saved before the disposing check, so they are written on every call to
            // Dispose, including when disposing is false.
            CymeTor.EverUpdate.Client.Internal.ClientUtils.SaveConfig(config);
            if (log.IsDebugEnabled) { log.Debug("Done");}
            
            // The form's own InitializeComponent never assigns components, so it stays null and
            // the inner call is skipped.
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SampleClient));
			this.txtCompany = new System.Windows.Forms.TextBox();
            this.txtAppName = new System.Windows.Forms.TextBox();
            this.btnCheckForUpdate = new System.Windows.Forms.Button();
            this.txtVersion = new System.Windows.Forms.TextBox();
            this.txtIsUpdateAvailable = new System.Windows.Forms.TextBox();
            this.lblResult = new System.Windows.Forms.Label();
            this.btnGetUpdateList = new System.Windows.Forms.Button();
            this.txtUpdateList = new System.Windows.Forms.RichTextBox();
            this.btnDoUpdate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtCompany
            // 
            this.txtCompany.Location = new System.Drawing.Point(16, 8);
            this.txtCompany.Name = "txtCompany";
            this.txtCompany.TabIndex = 0;
            this.txtCompany.Text = "Example Company";
            // 
            // txtAppName
            // 
            this.txtAppName.Location = new System.Drawing.Point(16, 40);
            this.txtAppName.Name = "txtAppName";
            this.txtAppName.TabIndex = 1;
            this.txtAppName.Text = "Test App";
            // 
            // btnCheckForUpdate
            // 
            this.btnCheckForUpdate.Location = new System.Drawing.Point(144, 16);
            this.btnCheckForUpdate.Name = "btnCheckForUpdate";
            this.btnCheckForUpdate.Size = new System.Drawing.Size(104, 23);
            this.btnCheckForUpdate.TabIndex = 2;
            this.btnCheckForUpdate.Text = "Check For Update";
            this.btnCheckForUpdate.Click += new System.EventHandler(this.btnCheckForUpdate_Click);
            // 
            // txtVersion
            // 
            this.txtVersion.Location = new System.Drawing.Point(16, 72);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.TabIndex = 3;
            this.txtVersion.Text = "1.0";
            // 
            // txtIsUpdateAvailable
            // 
            this.txtIsUpdateAvailable.Location = new System.Drawing.Point(176, 64);
            this.txtIsUpdateAvailable.Name = "txtIsUpdateAvailable";
            this.txtIsUpdateAvailable.Size = new System.Drawing.Size(56, 20);
            this.txtIsUpdateAvailable.TabIndex = 4;
            this.txtIsUpdateAvailable.Text = "";
            // 
            // lblResult
            // 
            this.lblResult.Location = new System.Drawing.Point(136, 64);
            this.lblResult.Name = "lblResult";
            this.lblResult.Size = new System.Drawing.Size(40, 23);
            this.lblResult.TabIndex = 5;
            this.lblResult.Text = "Result";
            // 
            // btnGetUpdateList
            // 
            this.btnGetUpdateList.Location = new System.Drawing.Point(16, 128);
            this.btnGetUpdateList.Name = "btnGetUpdateList";
            this.btnGetUpdateList.Size = new System.Drawing.Size(96, 23);
            this.btnGetUpdateList.TabIndex = 6;
            this.btnGetUpdateList.Text = "Get Update List";
            this.btnGetUpdateList.Click += new System.EventHandler(this.btnGetUpdateList_Click);
            // 
            // txtUpdateList
            // 
            this.txtUpdateList.Location = new System.Drawing.Point(16, 160);
            this.txtUpdateList.Name = "txtUpdateList";
            this.txtUpdateList.Size = new System.Drawing.Size(288, 120);
            this.txtUpdateList.TabIndex = 11;
            this.txtUpdateList.Text = "";
            // 
            // btnDoUpdate
            // 
            this.btnDoUpdate.Location = new System.Drawing.Point(16, 328);
            this.btnDoUpdate.Name = "btnDoUpdate";
            this.btnDoUpdate.Size = new System.Drawing.Size(144, 23);
            this.btnDoUpdate.TabIndex = 12;
            this.btnDoUpdate.Text = "Perform Update Process";
            this.btnDoUpdate.Click += new System.EventHandler(this.btnDoUpdate_Click);
            // 
            // SampleClient
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(312, 373);
            this.Controls.Add(this.btnDoUpdate);
            this.Controls.Add(this.txtUpdateList);
            this.Controls.Add(this.txtIsUpdateAvailable);
            this.Controls.Add(this.txtVersion);
            this.Controls.Add(this.txtAppName);
            this.Controls.Add(this.txtCompany);
            this.Controls.Add(this.btnGetUpdateList);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.btnCheckForUpdate);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SampleClient";
            this.Text = "EverUpdate Sample Client";
            this.Load += new System.EventHandler(this.SampleClient_Load);
            this.ResumeLayout(false);

        }
		#endregion

		
		/// <summary>
		/// Windows Forms needs a single-threaded apartment for COM-based features such as dialogs
		/// and the clipboard.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Run blocks until the window closes, and closing the form disposes it, which is when
			// the settings are saved.
			Application.Run(new SampleClient());
		}

		private void btnCheckForUpdate_Click(object sender, System.EventArgs e)
		{
            // Disabled for the synchronous call and re-enabled after the catch, so the button
            // comes back even when the check fails.
            btnCheckForUpdate.Enabled = false;
            try
            {
                // A fresh proxy is built on each click from the shared settings, so later setting
                // changes take effect on the next click.
                Intern.IUpdateProxy proxy = new Intern.UpdateProxy(config);
                // The box texts are sent exactly as typed, with no check; with the defaults the
                // version sent is "1.0".
                bool isUpdateAvailable = proxy.IsUpdateAvailable(true,this.txtCompany.Text,this.txtAppName.Text,this.txtVersion.Text);
                this.txtIsUpdateAvailable.Text = isUpdateAvailable.ToString();
                // This output shows only when the process has a console attached.
                Console.WriteLine("IsUpdateAvailable:"+isUpdateAvailable);
            }
            catch (Exception ex)
            {
                // The same download wording is shown for any failure, including a failed check.
                System.Windows.Forms.MessageBox.Show("An error occured during download: " + ex.Message, "Error", MessageBoxButtons.OK);
            }
            btnCheckForUpdate.Enabled = true;
		}

        private void SampleClient_Load(object sender, System.EventArgs e)
        {

        }

        private void btnGetUpdateList_Click(object sender, System.EventArgs e)
        {
            btnGetUpdateList.Enabled = false;
            try
            {
                Intern.IUpdateProxy proxy = new Intern.UpdateProxy(config);
                ArrayList updates = proxy.GetUpdateList(true,this.txtCompany.Text, this.txtAppName.Text, this.txtVersion.Text);

                // A null list means no updates. An empty non-null list leaves the box blank
                // instead.
                if (updates != null)
                {
                    // sort the list.
                    updates.Sort();
     
                    // Cleared first so a repeat click does not append to the previous listing.
                    this.txtUpdateList.Text = "";
                    // This loop runs after Sort, which needs the elements to be comparable or
                    // throws an exception that ends up in the error box. Text is reassigned for
                    // each line, so the box grows one line at a time.
                    for (int i = 0; i < updates.Count; i++)
                    {
                        // An element that is not a Manifest throws InvalidCastException, which is
                        // caught below.
                        String description = ((WS.Manifest)updates[i]).Description;
                        // For example, a manifest "P1" with description "Fix" and one item "a.dll"
                        // adds "P1 : Fix\n  a.dll\n".
                        this.txtUpdateList.Text = this.txtUpdateList.Text + ((WS.Manifest)updates[i]).Name + " : " + description + "\n";
                        if (log.IsDebugEnabled) { log.Debug("Update:" + description); }

                        foreach(WS.ManifestItem item in ((WS.Manifest)updates[i]).ManifestItems)
                        {
                            // Each item name is indented by two spaces under its manifest line.
                            this.txtUpdateList.Text = this.txtUpdateList.Text + "  " + item.Name + "\n";
                        }
                    }



                }
                else
                {
                    // Reached only for a null list, not for an empty one.
                    this.txtUpdateList.Text = "NO UPDATES AVAILABLE";
                }


            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An error occured during download: " + ex.Message, "Error", MessageBoxButtons.OK);
            }
            // Placed after the catch, so the button is enabled again whether the request succeeded
            // or failed.
            btnGetUpdateList.Enabled = true;
        }

        private void btnDoUpdate_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The controller receives the same shared settings, so any changes it makes to
                // them are saved when the form is disposed.
                CymeTor.EverUpdate.Client.Controller controller = new CymeTor.EverUpdate.Client.Controller(config);
                // The handler waits for ExecuteUpdate to return, and unlike the other handlers it
                // leaves its button enabled meanwhile.
                controller.ExecuteUpdate();
                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An error occured during download: " + ex.Message, "Error", MessageBoxButtons.OK);
            }

        }



	}
}
