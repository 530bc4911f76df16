using System.Text;

namespace Ojb.Net.Core.Accesslayer.Sql
{
	/// <summary>
	/// Base of the statements on the link table of an m:n relation; the caller binds the values
	/// in the order of the columns.
	/// </summary>
	public abstract class SqlMNStatement : SqlStatement
	{
		protected readonly string tableName;
		protected readonly string[] columns;

		protected SqlMNStatement(string tableName, string[] columns)
		{
			this.tableName = tableName;
			this.columns = columns;
		}

		/// <summary>
		/// "c1=p1 AND c2=p2" over the columns.
		/// </summary>
		protected string GetCondition()
		{
			StringBuilder buf = new StringBuilder();
			foreach (string column in columns)
			{
				if (buf.Length > 0)
					buf.Append(" AND ");
				buf.Append(column).Append("=").Append(GetNewParameter());
			}
			return buf.ToString();
		}
	}

	/// <summary>
	/// Inserts a link row holding both primary keys.
	/// </summary>
	public class SqlInsertMNStatement : SqlMNStatement
	{
		public SqlInsertMNStatement(string tableName, string[] columns, object[] values) : base(tableName, columns)
		{
		}

		public override string GetStatement()
		{
			string[] parameters = new string[columns.Length];
			for (int i = 0; i < columns.Length; i++)
				parameters[i] = GetNewParameter();
			return "INSERT INTO " + tableName + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", parameters) + ")";
		}
	}

	/// <summary>
	/// Selects the given columns of the link rows whose columns have the values.
	/// </summary>
	public class SqlSelectMNStatement : SqlMNStatement
	{
		private readonly string[] selectColumns;

		public SqlSelectMNStatement(string tableName, string[] selectColumns, string[] columns, object[] values) : base(tableName, columns)
		{
			this.selectColumns = selectColumns;
		}

		public override string GetStatement()
		{
			return "SELECT " + string.Join(", ", selectColumns) + " FROM " + tableName + " WHERE " + GetCondition();
		}
	}

	/// <summary>
	/// Deletes the link rows whose columns have the values.
	/// </summary>
	public class SqlDeleteMNStatement : SqlMNStatement
	{
		public SqlDeleteMNStatement(string tableName, string[] columns, object[] values) : base(tableName, columns)
		{
		}

		public override string GetStatement()
		{
			return "DELETE FROM " + tableName + " WHERE " + GetCondition();
		}
	}
}
