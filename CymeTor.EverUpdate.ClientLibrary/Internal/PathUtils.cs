using System;

namespace CymeTor.EverUpdate.Client.Internal
{
	/// <summary>
	/// Replaces the tokens of a target path: ${LIVEDIR} is the application's folder, in the
	/// relative form the installers place (".").
	/// </summary>
	public class PathUtils
	{
		public static string ReplacePathTokens(string path)
		{
			if (path == null)
				return "";
			return path.Replace("${LIVEDIR}", ".");
		}
	}
}
