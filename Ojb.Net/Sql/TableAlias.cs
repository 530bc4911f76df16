namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// A table as it stands in the FROM clause of a query, under its alias.
	/// </summary>
	public class TableAlias
	{
		public readonly string TableName;
		public readonly string TableAliasString;

		public TableAlias(string tableName, string tableAliasString)
		{
			TableName = tableName;
			TableAliasString = tableAliasString;
		}

		public override bool Equals(object obj)
		{
			TableAlias other = obj as TableAlias;
			return other != null && other.TableAliasString == TableAliasString;
		}

		public override int GetHashCode()
		{
			return TableAliasString.GetHashCode();
		}
	}

	/// <summary>
	/// How a joined table is joined.
	/// </summary>
	public enum JoinType
	{
		Inner,
		LeftOuter
	}
}
