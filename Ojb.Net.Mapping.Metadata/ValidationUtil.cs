namespace Ojb.Net.Mapping.Metadata
{
	/// <summary>
	/// Checks on metadata values.
	/// </summary>
	public sealed class ValidationUtil
	{
		private ValidationUtil()
		{
		}

		public static bool IsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}
	}
}
