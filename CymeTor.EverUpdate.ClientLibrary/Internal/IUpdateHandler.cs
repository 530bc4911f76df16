namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Summary description for IUpdateHandler.
	/// </summary>
	public interface IUpdateHandler
	{
		/// <summary>
		/// Throws UpdateException when either processor is null or when either processor call
		/// throws.
		/// </summary>
		void HandleProcessing(IManifestProcessor manProcessor, IUpdateProcessor updProcessor);
	}
}
