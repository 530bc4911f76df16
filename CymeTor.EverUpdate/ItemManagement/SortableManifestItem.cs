/*
 * Wraps a manifest item so it can be sorted by a column chosen by name. CompareTo asks each side
 * for the value of its own column and compares the two with Comparer.Default.
 */
using System;
using System.Collections;
using CymeTor.EverUpdate.DAO;

namespace CymeTor.EverUpdate.ItemManagement
{
	/// <summary>
	/// A manifest item that Array.Sort orders by one column of the item views (ID, Name, Type,
	/// ItemType, Version, SCMVersion, FileName, Size, LastUpdate, CreateDate, TargetLocation); a
	/// missing value sorts first.
	/// </summary>
	public class SortableManifestItem : IComparable
	{
		private string sortColumn;
		private IManifestItem manifestItem;

		public SortableManifestItem(string sortColumn, IManifestItem item)
		{
			this.sortColumn = sortColumn;
			this.manifestItem = item;
		}

		public IManifestItem ManifestItem
		{
			get { return manifestItem; }
		}

		public int CompareTo(object obj)
		{
			// Both wrappers should carry the same column, because values of different types make
			// Comparer.Default throw ArgumentException.
			return Comparer.Default.Compare(GetSortValue(), ((SortableManifestItem)obj).GetSortValue());
		}

		private object GetSortValue()
		{
			IManifestItem item = manifestItem;
			// Column names match regardless of case, so "name" and "NAME" pick the same value. An
			// unknown name throws at the first comparison.
			switch (sortColumn.ToUpper())
			{
				case "ID": return item.PrimaryKey[0];
				case "NAME": return item.Name;
				case "TYPE": return item.Type;
				case "ITEMTYPE": return item.ItemType;
				case "VERSION": return item.Version;
				case "SCMVERSION": return item.SCMVersion;
				case "FILENAME": return item.FileName;
				// The nullable wrappers are unwrapped, so plain numbers and dates are compared. A
				// missing value becomes null.
				case "SIZE": case "FILESIZE": return item.FileSize == null ? null : (object)item.FileSize.Value;
				case "LASTUPDATE": return item.LastUpdate == null ? null : (object)item.LastUpdate.Value;
				case "CREATEDATE": return item.CreateDate == null ? null : (object)item.CreateDate.Value;
				// An item with a registry target sorts by that target, and any other item by its
				// target path.
				case "TARGETLOCATION": return item.RegistryTarget != null ? item.RegistryTarget : item.TargetPath;
				default: throw new ArgumentException("Unknown sort column " + sortColumn, "sortColumn");
			}
		}
	}
}
