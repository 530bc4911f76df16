using CymeTor.EverUpdate.Client;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.WebService;


namespace CymeTor.EverUpdate.Client.UI
{
	/// <summary>
	/// A form that follows the update processor's events while the manifests are applied.
	/// </summary>
	public abstract class AbstractApplyProgressForm : System.Windows.Forms.Form
	{
		private Manifest[] manifestList;

		protected abstract void HandleProcessorUpdateEvent( object sender, UpdateEventArgs e );

		public virtual void ShowApplyProgressForm( IUpdateProcessor processor, Manifest[] ManifestList )
		{
			// Added once however often the form is shown, and removed when the form closes.
			UpdateEventHandler handler = new UpdateEventHandler(this.HandleProcessorUpdateEvent);
			processor.UpdateEvntHndlr -= handler;
			processor.UpdateEvntHndlr += handler;
			this.Closed += delegate { processor.UpdateEvntHndlr -= handler; };

			manifestList = ManifestList;

			this.Show();
		}
	}

}
