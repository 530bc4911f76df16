namespace SampleUpdateDaemon
{
	/// <summary>
	/// The daemon's console window, shown by "Open Console" and a double-click on the tray icon.
	/// </summary>
	public class Console : System.Windows.Forms.Form
	{
		public Console()
		{
			this.Text = "EverUpdate Daemon Console";
			this.ClientSize = new System.Drawing.Size(400, 300);
		}
	}
}
