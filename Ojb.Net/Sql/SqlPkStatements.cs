using System;
using System.Text;
using Ojb.Net.Core.Accesslayer.DataProvider;
using Ojb.Net.Mapping.Metadata;

namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// Base of the statements on one row of a class's table. Their parameters follow the
	/// descriptor's field order: the fields first where a statement sets them, then the primary key.
	/// </summary>
	public abstract class SqlPkStatement : SqlStatement
	{
		protected readonly ClassDescriptor classDescriptor;

		protected SqlPkStatement(Type persistableObjectType)
		{
			classDescriptor = SqlQueryStatement.GetClassDescriptor(persistableObjectType);
		}

		/// <summary>
		/// "c1=p1 AND c2=p2" over the primary key columns.
		/// </summary>
		protected string GetPkCondition()
		{
			StringBuilder buf = new StringBuilder();
			foreach (FieldDescriptor field in classDescriptor.GetPrimaryKeyFieldDescriptors())
			{
				if (buf.Length > 0)
					buf.Append(" AND ");
				buf.Append(field.ColumnName).Append("=").Append(GetNewParameter());
			}
			return buf.ToString();
		}

		protected static string GetColumnList(FieldDescriptor[] fields)
		{
			string[] columns = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
				columns[i] = fields[i].ColumnName;
			return string.Join(", ", columns);
		}
	}

	/// <summary>
	/// Inserts a row: every field in the descriptor's order, but the identity fields where the
	/// configured provider lets the database fill them.
	/// </summary>
	public class SqlInsertStatement : SqlPkStatement
	{
		public SqlInsertStatement(Type persistableObjectType) : base(persistableObjectType)
		{
		}

		public static FieldDescriptor[] GetInsertFields(ClassDescriptor cd)
		{
			return cd.GetFieldDescriptors(true, !DataProviderFactory.Instance.SupportsIdentityColumns);
		}

		public override string GetStatement()
		{
			FieldDescriptor[] fields = GetInsertFields(classDescriptor);
			string[] parameters = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++)
				parameters[i] = GetNewParameter();
			return "INSERT INTO " + classDescriptor.TableName + " (" + GetColumnList(fields) + ") VALUES (" + string.Join(", ", parameters) + ")";
		}
	}

	/// <summary>
	/// Updates every field but the primary key of a row found by its primary key.
	/// </summary>
	public class SqlUpdateStatement : SqlPkStatement
	{
		public SqlUpdateStatement(Type persistableObjectType) : base(persistableObjectType)
		{
		}

		public override string GetStatement()
		{
			StringBuilder buf = new StringBuilder();
			foreach (FieldDescriptor field in classDescriptor.GetFieldDescriptors(false, true))
			{
				if (buf.Length > 0)
					buf.Append(", ");
				buf.Append(field.ColumnName).Append("=").Append(GetNewParameter());
			}
			return "UPDATE " + classDescriptor.TableName + " SET " + buf + " WHERE " + GetPkCondition();
		}
	}

	/// <summary>
	/// Selects the class's columns of a row found by its primary key.
	/// </summary>
	public class SqlSelectByPkStatement : SqlPkStatement
	{
		public SqlSelectByPkStatement(Type persistableObjectType) : base(persistableObjectType)
		{
		}

		public override string GetStatement()
		{
			return "SELECT " + GetColumnList(classDescriptor.FieldDescriptors) + " FROM " + classDescriptor.TableName + " WHERE " + GetPkCondition();
		}
	}

	/// <summary>
	/// Deletes a row found by its primary key.
	/// </summary>
	public class SqlDeleteByPkStatement : SqlPkStatement
	{
		public SqlDeleteByPkStatement(Type persistableObjectType) : base(persistableObjectType)
		{
		}

		public override string GetStatement()
		{
			return "DELETE FROM " + classDescriptor.TableName + " WHERE " + GetPkCondition();
		}
	}
}
