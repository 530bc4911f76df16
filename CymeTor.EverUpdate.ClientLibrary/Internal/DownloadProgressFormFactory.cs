/*
 * Picks the form that shows download progress. When config holds both DownloadProgressFormClass
 * and DownloadProgressFormAssembly, it loads that assembly by name and creates the class by its
 * full name through its public parameterless constructor. Otherwise it returns the ReferenceUI
 * default.
 */
using System.Reflection;

namespace CymeTor.EverUpdate.Client.Internal
{
	public class DownloadProgressFormFactory
	{
		public static CymeTor.EverUpdate.Client.UI.AbstractDownloadProgressForm 
            GetDownloadProgressForm(CymeTor.EverUpdate.Client.Config config)
		{
            if(config["DownloadProgressFormClass"]!=null && config["DownloadProgressFormAssembly"]!=null)
            {
                string assemblyName = (string)config["DownloadProgressFormAssembly"].ToString();
                string className = (string)config["DownloadProgressFormClass"].ToString();
                
                System.Reflection.Assembly assem = System.Reflection.Assembly.Load(assemblyName);

                CymeTor.EverUpdate.Client.UI.AbstractDownloadProgressForm form;
                // CreateInstance returns null for an unknown class name, and so does this factory;
                // any other type fails the cast.
                form =(CymeTor.EverUpdate.Client.UI.AbstractDownloadProgressForm)assem.CreateInstance(className);

                return form;
            }
            else
                return new CymeTor.EverUpdate.Client.ReferenceUI.DownloadProgressForm();
            
        }
	}
}
