using System.Windows.Forms;
using CymeTor.EverUpdate.Client;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.WebService;



namespace CymeTor.EverUpdate.Client.UI
{
	/// <summary>
	/// Summary description for AbstractDownloadConfirmPrompt.
	/// </summary>
	public abstract class AbstractDownloadConfirmPrompt : System.Windows.Forms.Form
	{

		protected Manifest[] manifestList;

		public virtual ResultCodes.Code ShowDownloadConfirmDialog( ref Manifest[] ManifestList )
		{
			// Only the reference is kept; a derived prompt can replace it while shown to change
			// which packages go ahead, and the array passed by ref gets the replacement.
			manifestList = ManifestList;

			// The caller should read ManifestList only after this modal call returns.
			ResultCodes.Code result = ( ShowDialog() == DialogResult.OK ? ResultCodes.Code.DialogOK : ResultCodes.Code.DialogAbort );
			ManifestList = manifestList;
			return result;
		}
	}

}
