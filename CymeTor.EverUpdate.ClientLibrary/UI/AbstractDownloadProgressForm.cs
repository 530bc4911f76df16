using CymeTor.EverUpdate.Client;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.WebService;


namespace CymeTor.EverUpdate.Client.UI
{
	/// <summary>
	/// Summary description for AbstractDownloadProgressForm.
	/// </summary>
	public abstract class AbstractDownloadProgressForm : System.Windows.Forms.Form
	{
		private Manifest[] manifestList;

		protected abstract void HandleProcessorDownloadEvent( object sender, ManifestEventArgs e );

		public virtual void ShowDownloadProgressForm( IManifestProcessor processor, Manifest[] ManifestList )
		{
			// The handler is added on every call and never removed, so showing the form twice for
			// one processor delivers each event twice.
			processor.ManifestEvntHndlr += new ManifestEventHandler(this.HandleProcessorDownloadEvent);

			manifestList = ManifestList;

			// Modeless: returns at once, so progress arrives only through the event handler while
			// the download runs.
			this.Show();
		}

		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(440, 85);
			this.Name = "AbstractApplyProgressForm";
		}
	}

}
