/*
 * Picks the prompt that asks whether to check for updates. Only when config holds both
 * CheckForUpdatePromptClass and CheckForUpdatePromptAssembly does it load that assembly by name
 * and create the class by its full name through its public parameterless constructor. Otherwise it
 * returns the ReferenceUI default.
 */
using System.Reflection;

using CymeTor.EverUpdate.Client.UI;
using CymeTor.EverUpdate.Client.ReferenceUI;
using CymeTor.EverUpdate.Client.Internal;

namespace CymeTor.EverUpdate.Client.Internal
{
	public class CheckForUpdatePromptFactory
	{
		public static CymeTor.EverUpdate.Client.UI.AbstractCheckForUpdatePrompt GetCheckForUpdatePrompt(CymeTor.EverUpdate.Client.Config config)
		{
            if(config["CheckForUpdatePromptClass"]!=null && config["CheckForUpdatePromptAssembly"]!=null)
            {
                string assemblyName = (string)config["CheckForUpdatePromptAssembly"].ToString();
                string className = (string)config["CheckForUpdatePromptClass"].ToString();
                
                System.Reflection.Assembly assem = System.Reflection.Assembly.Load(assemblyName);

                CymeTor.EverUpdate.Client.UI.AbstractCheckForUpdatePrompt form;
                // An unknown class name makes CreateInstance return null, which is returned as is;
                // a class not derived from AbstractCheckForUpdatePrompt fails the cast.
                form =(CymeTor.EverUpdate.Client.UI.AbstractCheckForUpdatePrompt)assem.CreateInstance(className);

                return form;
            
            }
            else
                return new CymeTor.EverUpdate.Client.ReferenceUI.CheckForUpdatePrompt();
		}
	}
}
