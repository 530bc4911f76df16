/*
 * Tests the SQL generator's statements by running them on the SQLite test database and checking
 * both the statement text and the rows they affect. xUnit makes a new instance of the class for
 * each test, so the constructor rebuilds the database from the mapping before every test. The
 * tests rely on empty tables whose ids start at 1. Prepared statements number their parameters
 * @p1, @p2 and so on, and the values are passed to TestDatabase.Execute or TestQuery.Rows in that
 * order.
 */
using System;
using System.Collections;
using System.Data;
using CymeTor.EverUpdate.DAO;
using Ojb.Net.Core.Accesslayer.DataProvider;
using Ojb.Net.Core.Accesslayer.Sql;
using Ojb.Net.Core.Query;
using Ojb.Net.Facade.Query;
using Xunit;

namespace Tests
{
    /// <summary>The SQL generator's statements, run with their parameters on SQLite.</summary>
    public class AccessLayerTests
    {
        private readonly SqlGenerator generator = new SqlGenerator();

        public AccessLayerTests()
        {
            TestDatabase.Create("data/repository.xml");
        }

        private static void AddCompanies()
        {
            // Beta, Alpha and Gamma get ids 1, 2 and 3 here. Later tests use those ids as company
            // keys, and because the insert order is not alphabetical, a select ordered by name has
            // to reorder the rows.
            TestDatabase.Execute("INSERT INTO Company (name, email) VALUES ('Beta', 'b@x'), ('Alpha', 'a@x'), ('Gamma', 'g@x')");
        }

        [Fact]
        public void CrudStatementsRunWithTheirParameters()
        {
            string insert = generator.GetPreparedInsertStatement(typeof(Company));
            // The insert lists every mapped column except the key, one parameter each in mapping
            // order. The five values passed to it therefore line up with name, email, contactinfo,
            // createdate and lastupdate.
            Assert.Equal("INSERT INTO Company (name, email, contactinfo, createdate, lastupdate) VALUES (@p1, @p2, @p3, @p4, @p5)", insert);
            TestDatabase.Execute(insert, "Acme", "info@acme", "desk", DateTime.Today, DateTime.Today);

            // The first row in the empty table gets id 1, which is the select's single key
            // parameter.
            DataTable row = TestQuery.Rows(generator.GetPreparedSelectByPkStatement(typeof(Company)), 1);
            Assert.Equal("Acme", row.Rows[0]["name"]);

            // The update takes the non-key columns first and the key last, six values in all. If
            // the key were in any other place, no row would change and the name check would fail.
            TestDatabase.Execute(generator.GetPreparedUpdateStatement(typeof(Company)), "Acme Ltd", "info@acme", "desk", DateTime.Today, DateTime.Today, 1);
            Assert.Equal("Acme Ltd", TestDatabase.Execute("SELECT name FROM Company WHERE id=1"));

            TestDatabase.Execute(generator.GetPreparedDeleteStatement(typeof(Company)), 1);
            // SQLite returns COUNT(*) as a 64-bit integer, so the expected value is 0L and not 0.
            Assert.Equal(0L, TestDatabase.Execute("SELECT COUNT(*) FROM Company"));
        }

        [Fact]
        public void CriteriaSelectFiltersAndOrders()
        {
            AddCompanies();
            Criteria criteria = new Criteria();
            // AddNotNull adds no parameter, so GetParameterValues gives only "a@x" for the Email
            // condition's one placeholder. The attributes ID, Email and NAME still resolve to
            // their columns.
            criteria.AddNotNull("ID");
            criteria.AddEqualTo("Email", "a@x");
            DataTable one = TestQuery.Rows(generator.GetPreparedSelectStatement(new QueryByCriteria(criteria), typeof(Company)), criteria.GetParameterValues().ToArray());
            Assert.Equal("Alpha", Assert.Single(one.Rows.Cast()).Field("name"));

            Criteria ordered = new Criteria();
            ordered.AddOrderBy("NAME", false);
            DataTable all = TestQuery.Rows(generator.GetSelectStatement(new QueryByCriteria(ordered), typeof(Company)));
            Assert.Equal(new object[] { "Gamma", "Beta", "Alpha" }, new[] { all.Rows[0]["name"], all.Rows[1]["name"], all.Rows[2]["name"] });
        }

        [Fact]
        public void ReportPageAndCountQueries()
        {
            AddCompanies();
            // Company 1 has items of size 10 and 32, and company 2 has one item of size 5. That
            // makes the sum for company 1 equal to 42 and its item count 2.
            TestDatabase.Execute("INSERT INTO ManifestItem (companyid, filesize) VALUES (1, 10), (1, 32), (2, 5)");
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("companyId", 1);
            string sum = generator.GetPreparedSelectStatement(new ReportQueryByCriteria(criteria, new[] { "sum(filesize)" }), typeof(ManifestItem));
            Assert.Equal(42L, TestDatabase.Execute(sum, 1));

            Criteria byName = new Criteria();
            byName.AddOrderBy("name");
            // Sorted by name, the three companies are Alpha, Beta and Gamma, so page 2 with a page
            // size of 2 holds only Gamma. The statement takes two parameter values, both 2 here.
            string page = generator.GetPreparedSelectStatement(new PagingQueryByCriteria(byName, null, 2, 2, 3), typeof(Company));
            DataTable second = TestQuery.Rows(page, 2, 2);
            Assert.Equal("Gamma", Assert.Single(second.Rows.Cast()).Field("name"));

            Assert.Equal(2L, TestDatabase.Execute(generator.GetPreparedCountStatement(new QueryByCriteria(criteria), typeof(ManifestItem)), 1));
        }

        [Fact]
        public void DeleteByQueryRemovesTheRowsThatMeetTheCriteria()
        {
            AddCompanies();
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("name", "Beta");
            TestDatabase.Execute(generator.GetPreparedDeleteStatement(new QueryByCriteria(criteria), typeof(Company)), "Beta");
            Assert.Equal(2L, TestDatabase.Execute("SELECT COUNT(*) FROM Company"));
            Assert.Equal(0L, TestDatabase.Execute("SELECT COUNT(*) FROM Company WHERE name='Beta'"));
        }

        [Fact]
        public void LinkTableStatementsInsertSelectAndDelete()
        {
            // The insert is built once and then run with (1, 5) and (1, 6). This works because its
            // values are bound as parameters and are not written into the text.
            string insert = generator.GetInsertStatement("CategoryManifestItem", new object[] { "categoryid" }, new ArrayList { 1 }, new object[] { "manifestitemid" }, new ArrayList { 5 });
            TestDatabase.Execute(insert, 1, 5);
            TestDatabase.Execute(insert, 1, 6);
            string select = generator.GetSelectStatement("CategoryManifestItem", new object[] { "manifestitemid" }, new object[] { "categoryid" }, new object[] { 1 });
            Assert.Equal(2, TestQuery.Rows(select, 1).Rows.Count);

            TestDatabase.Execute(generator.GetDeleteStatement("CategoryManifestItem", new object[] { "categoryid" }, new ArrayList { 1 }, new object[] { "manifestitemid" }, new ArrayList { 5 }), 1, 5);
            // After the pair (1, 5) is removed, only manifest item 6 is left, and Execute returns
            // it as the select's first value.
            Assert.Equal(6L, TestDatabase.Execute(select, 1));
            // When the second column group is null, the delete matches on categoryid alone and
            // removes every remaining row of category 1.
            TestDatabase.Execute(generator.GetDeleteStatement("CategoryManifestItem", new object[] { "categoryid" }, new ArrayList { 1 }, null, null), 1);
            Assert.Equal(0, TestQuery.Rows(select, 1).Rows.Count);
        }

        [Fact]
        public void CriteriaThroughAReferenceJoinsItsTable()
        {
            AddCompanies();
            TestDatabase.Execute("INSERT INTO Users (companyid, userid) VALUES (1, 'bob'), (2, 'al')");
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("company.name", "Alpha");
            string sql = generator.GetPreparedSelectStatement(new QueryByCriteria(criteria), typeof(User));
            // A dotted attribute joins the referenced class's table, with the root table aliased
            // A0 and the joined one A1. Only al belongs to Alpha (id 2).
            Assert.Contains("INNER JOIN Company A1 ON A0.companyid=A1.id", sql);
            Assert.Equal("al", Assert.Single(TestQuery.Rows(sql, "Alpha").Rows.Cast()).Field("userid"));
        }
    }

    internal static class RowExtensions
    {
        public static System.Collections.Generic.IEnumerable<DataRow> Cast(this DataRowCollection rows)
        {
            foreach (DataRow row in rows)
                yield return row;
        }

        /// <summary>
        /// Returns the cell as an object, so the assertions compare it with the expected string
        /// through Equals.
        /// </summary>
        public static object Field(this DataRow row, string column)
        {
            return row[column];
        }
    }
}
