/*
 * Chooses the download confirmation prompt. When both settings name a class and its assembly, the
 * class is loaded by reflection. Otherwise the reference DownloadPrompt is used.
 */
using System.Reflection;

namespace CymeTor.EverUpdate.Client.Internal
{
	public class DownloadPromptFormFactory
	{
		public static CymeTor.EverUpdate.Client.UI.AbstractDownloadConfirmPrompt
            GetDownloadPromptForm(CymeTor.EverUpdate.Client.Config config)
		{
            // Falls back to the reference prompt unless both config keys are set.
            if(config["DownloadPromptFormClass"]!=null && config["DownloadPromptFormAssembly"]!=null)
            {
                string assemblyName = config["DownloadPromptFormAssembly"].ToString();
                string className = config["DownloadPromptFormClass"].ToString();

                // Assembly.Load takes an assembly name, not a file path. The cast below throws
                // InvalidCastException if the created type does not derive from
                // AbstractDownloadConfirmPrompt.
                System.Reflection.Assembly assem = System.Reflection.Assembly.Load(assemblyName);

                return (CymeTor.EverUpdate.Client.UI.AbstractDownloadConfirmPrompt)assem.CreateInstance(className);
            }
            else
                return new CymeTor.EverUpdate.Client.ReferenceUI.DownloadPrompt();
        }
	}
}
