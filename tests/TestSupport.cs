using System;
using System.IO;
using Mono.Data.Sqlite;
using Ojb.Net.Core.Cache;
using Ojb.Net.Mapping.Metadata;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
            using (SqliteConnection connection = new SqliteConnection("Data Source=tests.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                return command.ExecuteScalar();
            }
        }
    }
}
