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

		private Manifest[] manifestList;

		public virtual ResultCodes.Code ShowDownloadConfirmDialog( ref Manifest[] ManifestList )
		{
			// Only the reference is kept; since the array is passed by ref, a derived prompt can
			// replace it to change which packages go ahead.
			manifestList = ManifestList;

			// The caller should read ManifestList only after this modal call returns.
			return ( ShowDialog() == DialogResult.OK ? ResultCodes.Code.DialogOK : ResultCodes.Code.DialogAbort );
		}
	}

}
