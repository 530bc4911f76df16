/*
 * Base form that shows download progress without blocking. It hooks its derived class's handler to
 * the processor's manifest events, keeps the manifest list and shows itself modelessly.
 */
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
			// Added once however often the form is shown, and removed when the form closes.
			ManifestEventHandler handler = new ManifestEventHandler(this.HandleProcessorDownloadEvent);
			// Delegates built from the same method on the same form compare equal, so this removes
			// a handler left by an earlier show.
			processor.ManifestEvntHndlr -= handler;
			processor.ManifestEvntHndlr += handler;
			this.Closed += delegate { processor.ManifestEvntHndlr -= handler; };

			manifestList = ManifestList;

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
