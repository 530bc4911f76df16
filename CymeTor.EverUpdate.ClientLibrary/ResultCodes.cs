namespace CymeTor.EverUpdate.Client
{
	/// <summary>
	/// The results of the prompts and of the manifest and update processors.
	/// </summary>
	public class ResultCodes
	{
		public enum Code
		{
			DialogOK,
			DialogAbort,
			Failed,
			NoUpdatesAvail,
			Success
		}
	}
}
