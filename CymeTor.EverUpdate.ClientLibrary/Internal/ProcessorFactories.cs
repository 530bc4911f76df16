/*
 * Hands out the manifest and update processors, building a new instance from the given config on
 * every call.
 */
namespace CymeTor.EverUpdate.Client.Internal
{
	public class ManifestProcessorFactory
	{
		public static IManifestProcessor GetManifestProcessor(CymeTor.EverUpdate.Client.Config config)
		{
			return new ManifestProcessorImpl(config);
		}
	}

	public class UpdateProcessorFactory
	{
		public static IUpdateProcessor GetUpdateProcessor(CymeTor.EverUpdate.Client.Config config)
		{
			return new UpdateProcessorImpl(config);
		}
	}
}
