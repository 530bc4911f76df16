using System;
using System.IO;
using Mono.Data.Sqlite;
using Ojb.Net.Core.Cache;
using Ojb.Net.Mapping.Metadata;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Tests.SoapClientsLast", "Tests")]

namespace Tests
{
    /// <summary>A fresh SQLite database (tests.db) made from the server library's schema.</summary>
    public static class TestDatabase
    {
        public static void Create(string repository)
        {
            SqliteConnection.ClearAllPools();
            File.Delete("tests.db");
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/schema.sql")));
            DescriptorRepository.Instance = DescriptorRepository.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, repository));
            ObjectCacheFactory.ObjectCache.Clear();
        }

        public static object Execute(string sql, params object[] values)
        {
            return Run(sql, values, command => command.ExecuteScalar());
        }

        /// <summary>Runs the SQL with its values as @p1, @p2, ... on the test database.</summary>
        public static T Run<T>(string sql, object[] values, Func<SqliteCommand, T> run)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=tests.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                return run(command);
            }
        }
    }
}

namespace Tests
{
    public static class TestQuery
    {
        public static System.Data.DataTable Rows(string sql, params object[] values)
        {
            return TestDatabase.Run(sql, values, command =>
            {
                System.Data.DataTable table = new System.Data.DataTable();
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            });
        }
    }
}

namespace Tests
{
    /// <summary>
    /// Runs the collection "Soap clients" last: under Mono the first SOAP client call swaps the
    /// configuration system for the web one, and app settings read after it come back empty.
    /// </summary>
    public class SoapClientsLast : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> testCollections)
        {
            return System.Linq.Enumerable.OrderBy(testCollections, c => c.DisplayName == "Soap clients" ? 1 : 0);
        }
    }
}
