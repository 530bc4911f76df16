using System;
using System.Collections;
using System.Text;
using Ojb.Net.Common.Resources;
using Ojb.Net.Facade.Query;
using Ojb.Net.Framework.Metadata;
using Ojb.Net.Framework.Query;
using Ojb.Net.Mapping.Metadata;

namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// Base of the statements that select rows of a class by the criteria of a query. An attribute
	/// that goes through a reference ("company.name") joins the referenced table. Parameters are
	/// numbered in the order of the criteria's conditions that take a value.
	/// </summary>
	public abstract class SqlQueryStatement : SqlStatement
	{
		protected readonly ClassDescriptor classDescriptor;
		protected readonly TableAlias tableAlias;
		protected readonly IQuery query;
		private readonly ArrayList joins = new ArrayList();

		protected SqlQueryStatement(Type persistableObjectType, IQuery query)
		{
			this.classDescriptor = GetClassDescriptor(persistableObjectType);
			this.query = query;
			this.tableAlias = new TableAlias(classDescriptor.TableName, "A0");
		}

		/// <summary>
		/// The descriptor of a class in the repository in use.
		/// </summary>
		public static ClassDescriptor GetClassDescriptor(Type persistableObjectType)
		{
			ClassDescriptor cd = DescriptorRepository.Instance == null ? null : DescriptorRepository.Instance.GetDescriptorFor(persistableObjectType);
			if (cd == null)
				throw new MetadataException(string.Format(Messages.NoClassDescriptor, persistableObjectType));
			return cd;
		}

		public static FieldDescriptor GetFieldDescriptor(ClassDescriptor cd, string attribute)
		{
			FieldDescriptor field = cd.GetFieldDescriptorByName(attribute);
			if (field == null)
				throw new MetadataException(string.Format(Messages.NoAttribute, attribute, cd.Id));
			return field;
		}

		/// <summary>
		/// The aliased column of an attribute, joining the referenced table for a reference path.
		/// </summary>
		protected string GetColumn(string attribute)
		{
			int dot = attribute.IndexOf('.');
			if (dot < 0)
				return tableAlias.TableAliasString + "." + GetFieldDescriptor(classDescriptor, attribute).ColumnName;

			string name = attribute.Substring(0, dot);
			IReferenceDescriptor reference = classDescriptor.GetReferenceDescriptorByName(name);
			if (reference == null)
				throw new MetadataException(string.Format(Messages.NoAttribute, name, classDescriptor.Id));
			ClassDescriptor related = classDescriptor.DescriptorRepository.GetClassDescriptorById(reference.RelatedClassName);

			Join join = null;
			foreach (Join j in joins)
				if (j.name == name)
					join = j;
			if (join == null)
			{
				TableAlias right = new TableAlias(related.TableName, "A" + (joins.Count + 1));
				join = new Join(this, tableAlias, reference.GetForeignKeyFieldDescriptor(), right, related.GetPrimaryKeyFieldDescriptors(), JoinType.Inner, name);
				joins.Add(join);
			}
			return join.right.TableAliasString + "." + GetFieldDescriptor(related, attribute.Substring(dot + 1)).ColumnName;
		}

		/// <summary>
		/// " WHERE ..." for the criteria, or "" when there are none.
		/// </summary>
		protected string GetWhereClause()
		{
			StringBuilder buf = new StringBuilder();
			Criteria criteria = query == null ? null : query.Criteria;
			if (criteria != null)
			{
				foreach (Criteria.Condition c in criteria.Conditions)
				{
					buf.Append(buf.Length == 0 ? " WHERE " : " AND ");
					buf.Append(GetColumn(c.Attribute)).Append(" ").Append(c.Operator);
					if (c.HasValue)
						buf.Append(" ").Append(GetNewParameter());
				}
			}
			return buf.ToString();
		}

		/// <summary>
		/// " ORDER BY ..." for the criteria, or "" when they give no order.
		/// </summary>
		protected string GetOrderByClause()
		{
			StringBuilder buf = new StringBuilder();
			Criteria criteria = query == null ? null : query.Criteria;
			if (criteria != null)
			{
				foreach (Criteria.Order o in criteria.Orders)
				{
					buf.Append(buf.Length == 0 ? " ORDER BY " : ", ");
					buf.Append(GetColumn(o.Attribute)).Append(o.Ascending ? " ASC" : " DESC");
				}
			}
			return buf.ToString();
		}

		/// <summary>
		/// The table under its alias with the joins the criteria needed; call it after the
		/// clauses that name columns.
		/// </summary>
		protected string GetFromClause()
		{
			StringBuilder buf = new StringBuilder(" FROM ");
			buf.Append(tableAlias.TableName).Append(" ").Append(tableAlias.TableAliasString);
			foreach (Join join in joins)
			{
				buf.Append(join.joinType == JoinType.Inner ? " INNER JOIN " : " LEFT OUTER JOIN ");
				buf.Append(join.right.TableName).Append(" ").Append(join.right.TableAliasString).Append(" ON ");
				join.AppendJoinEqualities(buf);
			}
			return buf.ToString();
		}

		protected string GetDefaultColumns()
		{
			StringBuilder buf = new StringBuilder();
			foreach (FieldDescriptor field in classDescriptor.FieldDescriptors)
			{
				if (buf.Length > 0)
					buf.Append(", ");
				buf.Append(tableAlias.TableAliasString).Append(".").Append(field.ColumnName);
			}
			return buf.ToString();
		}
	}

	/// <summary>
	/// Selects the given columns (such as aggregates), or the class's columns, of the rows that
	/// meet the query's criteria, in the query's order.
	/// </summary>
	public class SqlSelectStatement : SqlQueryStatement
	{
		private readonly string[] columns;

		public SqlSelectStatement(Type persistableObjectType, string[] columns, IQuery query) : base(persistableObjectType, query)
		{
			this.columns = columns;
		}

		protected string GetSelect()
		{
			string where = GetWhereClause();
			string orderBy = GetOrderByClause();
			string select = columns == null || columns.Length == 0 ? GetDefaultColumns() : string.Join(", ", columns);
			return "SELECT " + select + GetFromClause() + where + orderBy;
		}

		public override string GetStatement()
		{
			return GetSelect();
		}
	}

	/// <summary>
	/// One page of a select: after the criteria's values it takes two parameters, the page size
	/// and the number of rows before the page ((PageNumber - 1) * PageSize).
	/// </summary>
	public class SqlPagingSelectStatement : SqlSelectStatement
	{
		public SqlPagingSelectStatement(Type persistableObjectType, string[] columns, IQuery query, int totalCount, int pageSize, int pageNumber)
			: base(persistableObjectType, columns, query)
		{
		}

		public override string GetStatement()
		{
			return GetSelect() + " LIMIT " + GetNewParameter() + " OFFSET " + GetNewParameter();
		}
	}

	/// <summary>
	/// Counts the rows that meet the query's criteria.
	/// </summary>
	public class SqlCountStatement : SqlQueryStatement
	{
		public SqlCountStatement(Type persistableObjectType, string[] columns, IQuery query) : base(persistableObjectType, query)
		{
		}

		public override string GetStatement()
		{
			string where = GetWhereClause();
			return "SELECT COUNT(*)" + GetFromClause() + where;
		}
	}

	/// <summary>
	/// Deletes the rows that meet the query's criteria.
	/// </summary>
	public class SqlDeleteByQuery : SqlQueryStatement
	{
		public SqlDeleteByQuery(Type persistableObjectType, IQuery query) : base(persistableObjectType, query)
		{
		}

		public override string GetStatement()
		{
			string where = GetWhereClause();
			string pk = classDescriptor.GetPrimaryKeyFieldDescriptors()[0].ColumnName;
			return "DELETE FROM " + classDescriptor.TableName + " WHERE " + pk + " IN (SELECT " + tableAlias.TableAliasString + "." + pk + GetFromClause() + where + ")";
		}
	}
}
