using System;

namespace CymeTor.EverUpdate.Client
{
	/// <summary>
	/// A failure of the update process.
	/// </summary>
	public class UpdateException : Exception
	{
		public UpdateException(string message) : base(message)
		{
		}

		public UpdateException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
