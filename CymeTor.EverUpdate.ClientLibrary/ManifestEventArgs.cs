using System;


namespace CymeTor.EverUpdate.Client
{
	#region Delegate Definition
	/// <summary>
	/// Delegate that is used to define the hook into Manifest Processing Events
	/// </summary>
	public delegate void ManifestEventHandler(object sender, CymeTor.EverUpdate.Client.Internal.ManifestEventArgs e);


	/// <summary>
	/// Delegate that is used to define the hook into Update Processing Events
	/// </summary>
	public delegate void UpdateEventHandler(object sender, CymeTor.EverUpdate.Client.Internal.UpdateEventArgs e);
	#endregion

	#region Internal EventArg classes
	namespace Internal 
	{
		#region Enums

		/// <summary>
		/// The type of Manifest event
		/// </summary>
		public enum ManifestEventType
		{ 
			/// <summary>
			/// Numeric values are part of the event contract; keep them stable when adding members,
			/// appending after FINISHED.
			/// </summary>
			START			= 0, 
			FETCHMANIFESTSTART	= 1,
			FETCHMANIFESTEND	= 2,
			PAYLOADSTART		= 3,
			PAYLOADEND		= 4, 
			MANIFESTSTART		= 5, 
			MANIFESTEND		= 6,
			FETCHITEMPAYLOADSTART	= 7,
			FETCHITEMPAYLOADEND		= 8,
			/// <summary>
			/// DOWNLOADFAILED sits between the payload events and FINISHED rather than ending the
			/// sequence itself.
			/// </summary>
			DOWNLOADFAILED	= 9,
			FINISHED			= 10
		}


		/// <summary>
		/// The type of Update event
		/// </summary>
		public enum UpdateEventType
		{
			/// <summary>
			/// Values run 0 to 10 with FINISHED last, matching the manifest event numbering; append
			/// new members rather than renumbering.
			/// </summary>
			PREPARE			= 0, 
			MANIFESTSTART		= 1,
			ITEMCOMMIT		= 2, 
			ITEMSTART		= 3,
			ITEMEND			= 4, 
			ITEMFAILED		= 5,
			ITEMROLLEDBACK		= 6,
			ITEMUNINSTALL		= 7,
			MANIFESTEND		= 8,
			CLEANUP			= 9,
			FINISHED			= 10,
		}
		#endregion

		/// <summary>
		/// A step of the manifest processing, with the name and count of what it concerns
		/// </summary>
		public class ManifestEventArgs : EventArgs
		{
			public readonly ManifestEventType Type;
			public readonly string Name;
			public readonly int Count;

			public ManifestEventArgs(ManifestEventType type) : this(type, null, 0)
			{
			}

			public ManifestEventArgs(ManifestEventType type, string name, int count)
			{
				this.Type = type;
				this.Name = name;
				this.Count = count;
			}
		}

		/// <summary>
		/// A step of the update processing, with the name and count of what it concerns
		/// </summary>
		public class UpdateEventArgs : EventArgs
		{
			public readonly UpdateEventType Type;
			public readonly string Name;
			public readonly int Count;

			public UpdateEventArgs(UpdateEventType type) : this(type, null, 0)
			{
			}

			public UpdateEventArgs(UpdateEventType type, string name) : this(type, name, 0)
			{
			}

			public UpdateEventArgs(UpdateEventType type, string name, int count)
			{
				this.Type = type;
				this.Name = name;
				this.Count = count;
			}
		}
	}
	#endregion
}
