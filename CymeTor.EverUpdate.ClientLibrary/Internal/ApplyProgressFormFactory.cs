/*
 * Picks the form that shows apply progress. When config holds both ApplyProgressFormAssembly and
 * ApplyProgressFormClass, it loads that assembly by name and creates that class by its full name
 * through its public parameterless constructor. Otherwise it returns the ReferenceUI default.
 */
using System.Reflection;

namespace CymeTor.EverUpdate.Client.Internal
{
	public class ApplyProgressFormFactory
	{
		public static CymeTor.EverUpdate.Client.UI.AbstractApplyProgressForm 
            GetApplyProgressForm(CymeTor.EverUpdate.Client.Config config)
		{
            if (config["ApplyProgressFormAssembly"]!=null && config["ApplyProgressFormClass"] !=null)
            {
                string assemblyName = (string)config["ApplyProgressFormAssembly"].ToString();
                string className = (string)config["ApplyProgressFormClass"].ToString();
                
                System.Reflection.Assembly assem = System.Reflection.Assembly.Load(assemblyName);

                CymeTor.EverUpdate.Client.UI.AbstractApplyProgressForm form;
                // CreateInstance gives null for an unknown class name, and the factory returns
                // that null; a class of another type fails the cast.
                form =(CymeTor.EverUpdate.Client.UI.AbstractApplyProgressForm)assem.CreateInstance(className);

                return form;
            }
            else
                //default implementation
                return new CymeTor.EverUpdate.Client.ReferenceUI.ApplyProgressForm();

        }
	}
}
