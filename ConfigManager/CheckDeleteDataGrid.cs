namespace ConfigManager 
{
	using System.Windows.Forms; 
	
	/// <summary>
	/// DataGrid that Prompts on delete of row
	/// </summary>
	public class CheckDeleteDataGrid : System.Windows.Forms.DataGrid 
	{

		/// <summary>
		/// Handles keys before the grid sees them: a Delete keydown asks for confirmation, and
		/// Enter is turned into Tab.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg) 
		{
			// recognizes "Delete" even when cell is in edit state but still fails
			Keys key =(Keys)((int)msg.WParam & 0x0000FFFF);
			int WM_KEYDOWN = 0x0100;
			// A non-short-circuit AND; both sides are only compared, so the result is the same as
			// &&.
			if (key == Keys.Delete & msg.Msg == WM_KEYDOWN) 
			{
				if (MessageBox.Show("Delete this row?", "Confirm Delete", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
					MessageBoxDefaultButton.Button2) == DialogResult.No) 
				{
					// Returning true consumes the key, so the row stays.
					return true;
				}
			}
			
			// go to next cell
			if (msg.WParam.ToInt32() == (int) Keys.Enter)
			{
				if (msg.Msg == WM_KEYDOWN) SendKeys.Send("{Tab}"); 
				return true;
			}

			return base.PreProcessMessage(ref msg);
		}

		// when it does pick up "Delete" this traps and prompts
		protected override bool ProcessDialogKey(Keys keyData) 
		{
			// The grid's row for adding a new one has no row in the view yet.
			if (keyData == Keys.Delete && this.DataSource != null && this.CurrentRowIndex < ((System.Data.DataView) this.DataSource).Count) 
			{
				System.Data.DataView myDataView;
				System.Data.DataRowView myDataRowView;
				myDataView = (System.Data.DataView) this.DataSource;
				// Reads the row through the sorted view, so CurrentRowIndex matches the grid's
				// display order.
				myDataRowView = myDataView[this.CurrentRowIndex];
				string myKey = myDataRowView.Row[0] as string;

				if (myKey == "EUService.Update" ||
					myKey == "Company" ||
					myKey == "Application" ||
					myKey == "Version" ||
					myKey == "PromptBeforeCheckForUpdate" ||
					myKey == "PromptBeforeDownload" ||
					myKey == "PromptBeforeApply" ||
					myKey == "PromptBeforeReboot" ||
					myKey == "ShowDownloadProgressForm" ||
					myKey == "CheckForUpdatePromptAssembly" ||
					myKey == "CheckForUpdatePromptClass" ||
					myKey == "DownloadProgressFormAssembly" ||
					myKey == "DownloadProgressFormClass" ||
					myKey == "ShowApplyProgressForm" ||
					myKey == "ApplyProgressFormAssembly" ||
					myKey == "ApplyProgressFormClass" ||
					myKey == "LogToConsole" ||
					myKey == "InstallLogFile") 
				{
					DialogResult ok = MessageBox.Show("Are you sure you want to delete required key; " + myKey + "?", "Required Key", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (ok == DialogResult.Yes) 
					{
						return base.ProcessDialogKey(keyData);
					} 
					else 
					{
						return true;
					} 
				}
			}
			
			return base.ProcessDialogKey(keyData);	
		}

	}
}
