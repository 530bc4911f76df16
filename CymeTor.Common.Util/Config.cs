using System;
using System.Configuration;
using System.Collections.Specialized;

namespace CymeTor.Common.Util
{
	/// <summary> This class provides the environment configuation retrieval methods.  It also contains
	/// a method, ReplaceConfigTokens, that will take a config <CODE>String</CODE> and attempt to set the
	/// system settings correctly.
	/// </summary>
	[Serializable]
	public class Config
	{
		public Config()
		{
		}

		public static String GetConfigSetting( String name )
		{
			return ReplaceConfigTokens( ConfigurationSettings.AppSettings[name] );
		}

		public static String GetConfigSettingsNoSubstitution( String s )
		{
			return  ConfigurationSettings.AppSettings[s];
		}

		// Need to add something for this as VBScript doesn't use/know AppSettings
		public static String[] GetConfigAppSettings()
		{
			NameValueCollection myAppSettings = ConfigurationSettings.AppSettings;
			System.Collections.IEnumerator myEnumerator =myAppSettings.GetEnumerator();
			String[] myAppSettingsNames =new String[myAppSettings.Count];
			int i = 0;
			//Load all keys into String array
			while (myEnumerator.MoveNext())
				myAppSettingsNames[i++] = (string) myEnumerator.Current;
			return myAppSettingsNames;
		}

		public static String ReplaceConfigTokens( String s )
		{
			int pos = -1;
			if ( s != null )
			{
				while(s.IndexOf("{") > pos )
				{
					if (s.IndexOf("}", s.IndexOf("{")) > pos )
					{
						String  firstHalf = s.Substring(0, s.IndexOf("{"));
						String  inBetween =  s.Substring(s.IndexOf("{") + 1, s.IndexOf("}", s.IndexOf("{")) - s.IndexOf("{") -1);
						String  secondHalf =  s.Substring(s.IndexOf("}", s.IndexOf("{")) + 1, s.Length - s.IndexOf("}", s.IndexOf("{")) - 1);

						String  replacementValue =  ConfigurationSettings.AppSettings[inBetween];

						if ( replacementValue != null )
						{
							s = firstHalf + replacementValue + secondHalf;
						}
						else
						{
							s = firstHalf + secondHalf;
						}                       
					}						
					else
					{
						pos = s.IndexOf("{");
					}
				}
			}
			return s;
		}
	}
}
