/*
 * Builds the reference dialogs on one shared layout: a read-only message box over OK and Cancel
 * buttons. The download and apply prompts refill the message with a list of the manifests and
 * their items on each call, then show the dialog modally. The apply prompt maps the dialog result
 * to a result code itself.
 */
using System.Drawing;
using System.Windows.Forms;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.UI;
using CymeTor.EverUpdate.Client.WebService;

namespace CymeTor.EverUpdate.Client.ReferenceUI
{
	/// <summary>
	/// Lays out a prompt: what it asks about, with an accept and a cancel button.
	/// </summary>
	internal sealed class PromptLayout
	{
		public static void Build(Form form, string title, string text)
		{
			form.Text = title;
			form.ClientSize = new Size(360, 200);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterScreen;

			TextBox message = new TextBox();
			// The name lets the prompts find this box later through Controls["message"].
			message.Name = "message";
			message.Multiline = true;
			message.ReadOnly = true;
			message.ScrollBars = ScrollBars.Vertical;
			message.Text = text;
			message.SetBounds(10, 10, 340, 140);

			Button accept = new Button();
			accept.Name = "accept";
			accept.Text = "OK";
			accept.DialogResult = DialogResult.OK;
			accept.SetBounds(190, 162, 75, 25);

			Button cancel = new Button();
			cancel.Name = "cancel";
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(275, 162, 75, 25);

			form.Controls.AddRange(new Control[] { message, accept, cancel });
			// Enter presses OK and Escape presses Cancel, and either closes the modal dialog with
			// that button's DialogResult.
			form.AcceptButton = accept;
			form.CancelButton = cancel;
		}

		public static string Describe(Manifest[] manifests)
		{
			string text = "";
			foreach (Manifest m in manifests)
			{
				// Example: a manifest "Patch" going from 1.0 to 1.1, described as "Fixes", gives
				// "Patch (1.0 to 1.1): Fixes". Each of its items follows on its own line, indented
				// four spaces.
				text += m.Name + " (" + m.Version + " to " + m.FinalVersion + "): " + m.Description + "\r\n";
				// A manifest without an item array contributes only its heading line.
				if (m.ManifestItems != null)
					foreach (ManifestItem mi in m.ManifestItems)
						text += "    " + mi.Name + "\r\n";
			}
			return text;
		}
	}

	/// <summary>
	/// Asks whether to check for updates now.
	/// </summary>
	public class CheckForUpdatePrompt : AbstractCheckForUpdatePrompt
	{
		public CheckForUpdatePrompt()
		{
			PromptLayout.Build(this, "Check for updates", "Check for updates now?");
		}
	}

	/// <summary>
	/// Shows the updates found and asks whether to download them.
	/// </summary>
	public class DownloadPrompt : AbstractDownloadConfirmPrompt
	{
		public DownloadPrompt()
		{
			PromptLayout.Build(this, "Download updates", "");
		}

		public override ResultCodes.Code ShowDownloadConfirmDialog(ref Manifest[] ManifestList)
		{
			// The text is replaced on every call, so a reused prompt lists only the current
			// manifests.
			Controls["message"].Text = "These updates are available. Download them now?\r\n\r\n" + PromptLayout.Describe(ManifestList);
			return base.ShowDownloadConfirmDialog(ref ManifestList);
		}
	}

	/// <summary>
	/// Shows the downloaded updates and asks whether to apply them.
	/// </summary>
	public class ApplyPrompt : Form
	{
		public ApplyPrompt()
		{
			PromptLayout.Build(this, "Apply updates", "");
		}

		public ResultCodes.Code ShowApplyConfirmDialog(Manifest[] manifestList)
		{
			Controls["message"].Text = "These updates are ready. Apply them now?\r\n\r\n" + PromptLayout.Describe(manifestList);
			// Any close other than OK, including Cancel, Escape or the window's close box, gives
			// DialogAbort.
			return ShowDialog() == DialogResult.OK ? ResultCodes.Code.DialogOK : ResultCodes.Code.DialogAbort;
		}
	}
}
