/*
 * Base form for the check-for-update prompt: it keeps the given config and turns the modal
 * dialog's outcome into a result code.
 */
using System.Windows.Forms;

namespace CymeTor.EverUpdate.Client.UI
{
	/// <summary>
	/// Summary description for AbstractCheckForUpdatePrompt.
	/// </summary>
	public class AbstractCheckForUpdatePrompt : System.Windows.Forms.Form
	{

		private Config config;

		public virtual ResultCodes.Code ShowCheckForUpdateDialog(Config config)
		{
			this.config = config;

			// Any outcome other than OK, including closing the window, becomes DialogAbort.
			return( ShowDialog() == DialogResult.OK ? ResultCodes.Code.DialogOK : ResultCodes.Code.DialogAbort );
		}
	}

}
