using System;
using System.Text.RegularExpressions;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Replaces the tokens of a target path: ${LIVEDIR} is the application's folder, ${TEMPDIR}
	/// the temp folder, and any other ${NAME} the environment variable NAME.
	/// </summary>
	public class PathUtils
	{
		public static string ReplacePathTokens(string path)
		{
			if (path == null)
				return "";
			return Regex.Replace(path, @"\$\{(\w+)\}", delegate(Match m)
			{
				string name = m.Groups[1].Value;
				if (name == "LIVEDIR")
					return System.Windows.Forms.Application.StartupPath;
				if (name == "TEMPDIR")
					return System.IO.Path.GetTempPath();
				string value = Environment.GetEnvironmentVariable(name);
				return value != null ? value : m.Value;
			});
		}
	}
}
