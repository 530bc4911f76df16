using System.Drawing;
using System.Windows.Forms;
using CymeTor.EverUpdate.Client.Internal;
using CymeTor.EverUpdate.Client.UI;

namespace CymeTor.EverUpdate.Client.ReferenceUI
{
	/// <summary>
	/// Lays out a progress form: what happens now, and a bar over the items.
	/// </summary>
	internal sealed class ProgressLayout
	{
		public static void Build(Form form, string title, out Label status, out ProgressBar bar)
		{
			form.Text = title;
			form.ClientSize = new Size(440, 85);
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			status = new Label();
			status.SetBounds(10, 10, 420, 20);
			bar = new ProgressBar();
			bar.SetBounds(10, 45, 420, 20);
			form.Controls.AddRange(new Control[] { status, bar });
		}

		/// <summary>
		/// Shows the step; a count starts the bar over that many items, and an item's end moves it.
		/// </summary>
		public static void Show(Label status, ProgressBar bar, string text, int count, bool itemEnd)
		{
			status.Text = text;
			if (count > 0)
			{
				bar.Maximum = count;
				bar.Value = 0;
			}
			if (itemEnd && bar.Value < bar.Maximum)
				bar.Value++;
		}
	}

	/// <summary>
	/// Follows the manifest processor while the updates are downloaded.
	/// </summary>
	public class DownloadProgressForm : AbstractDownloadProgressForm
	{
		private Label status;
		private ProgressBar bar;

		public DownloadProgressForm()
		{
			ProgressLayout.Build(this, "Downloading updates", out status, out bar);
		}

		public Label Status
		{
			get { return status; }
		}

		public ProgressBar Bar
		{
			get { return bar; }
		}

		protected override void HandleProcessorDownloadEvent(object sender, ManifestEventArgs e)
		{
			ProgressLayout.Show(status, bar, e.Type + " " + e.Name, e.Type == ManifestEventType.MANIFESTSTART ? e.Count : 0, e.Type == ManifestEventType.FETCHITEMPAYLOADEND);
			Application.DoEvents();
		}
	}

	/// <summary>
	/// Follows the update processor while the updates are applied.
	/// </summary>
	public class ApplyProgressForm : AbstractApplyProgressForm
	{
		private Label status;
		private ProgressBar bar;

		public ApplyProgressForm()
		{
			ProgressLayout.Build(this, "Applying updates", out status, out bar);
		}

		public Label Status
		{
			get { return status; }
		}

		public ProgressBar Bar
		{
			get { return bar; }
		}

		protected override void HandleProcessorUpdateEvent(object sender, UpdateEventArgs e)
		{
			ProgressLayout.Show(status, bar, e.Type + " " + e.Name, e.Type == UpdateEventType.MANIFESTSTART ? e.Count : 0, e.Type == UpdateEventType.ITEMEND);
			Application.DoEvents();
		}
	}
}
