using System;
using System.Text;
using Ojb.Net.Framework.Metadata;
using Ojb.Net.Mapping.Metadata;

namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// inspired on Hibernate Dialect
	/// </summary>
	internal class Join
	{
		
		public readonly SqlQueryStatement _enclosingQuery;
		public readonly TableAlias left;
		public readonly string[] leftKeys;
		public readonly TableAlias right;
		public readonly string[] rightKeys;
		public readonly JoinType joinType;
		public readonly string name;  //name of association attribut

		internal Join(SqlQueryStatement _enclosingQuery, TableAlias left, object[] leftKeys, TableAlias right, object[] rightKeys, JoinType joinType, string name)
		{
            this._enclosingQuery = _enclosingQuery;
			this.left = left;
			this.leftKeys = GetColumns(leftKeys);
			this.right = right;
			this.rightKeys = GetColumns(rightKeys);
			this.joinType = joinType;
			this.name = name;
		}

		/// <summary>
		/// Transforms arrays of Managed objects like object[] or FieldDescriptor[]
		/// into a string array containing the string representation of the represented entities.
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		private static string [] GetColumns (object[] keys) 
		{
			// A FieldDescriptor array yields its column names; any other array is turned into
			// strings with ToString, so each element must render as a bare column name.
			string [] columns = new string [keys.Length];
			if (keys is FieldDescriptor[])
			{
				FieldDescriptor[] fieldDescriptors = (FieldDescriptor[])keys;
				for (int i = 0 ; i < columns.Length ; i++)
				{
					columns [i] = fieldDescriptors [i].ColumnName;
				}
			}
			else
			{
				for (int i = 0 ; i < columns.Length ; i++)
				{
					columns [i] = keys [i].ToString ();
				}
			}
			return columns;
		}

		internal virtual void AppendJoinEqualities(StringBuilder buf)
		{
			// Keys are paired by position, so rightKeys must hold at least as many entries as
			// leftKeys. Two keys give a.k1=b.k1 AND a.k2=b.k2.
			for (int i = 0; i < leftKeys.Length; i++) 
			{
				if ( i>0 ) buf.Append(" AND ");
				buf.Append(left.TableAliasString);
				buf.Append(".");
				buf.Append(leftKeys[i]);
				buf.Append("=");
				buf.Append(right.TableAliasString);
				buf.Append(".");
				buf.Append(rightKeys[i]);
			}
		}

		public override bool Equals(object obj)
		{
			Join j = obj as Join;
			if (j == null) return false;
			// The left alias is not compared, so two joins to the same right alias, by the same
			// name and join type, count as one.
			return name.Equals(j.name) && // this check is needed when same table is loaded by means of different paths
				joinType == j.joinType &&
		        right.Equals(j.right);
		}
		public override int GetHashCode()
		{
			// Only the name is hashed, which stays consistent with Equals because equal joins
			// always share a name.
			return name.GetHashCode();
		}
	}
}
