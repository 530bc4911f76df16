/*
 * Each record is made by a facade's New method, cast to its concrete type, filled in and saved
 * with Update. Later records take earlier ones as arguments, so the order company, application,
 * manifest, user must hold. The database file is removed and rebuilt from the schema first, so
 * every run starts empty.
 */
using System;
using System.Data;
using System.IO;
using CymeTor.EverUpdate.DAO;
using ItemType = CymeTor.EverUpdate.DAO.Lightweights.ItemType;
using CymeTor.EverUpdate.Facade;
using Mono.Data.Sqlite;

namespace CymeTor.EverUpdate.Example
{
	/// <summary>
	/// Creates a company, an application, a manifest with two items and a user through the
	/// facades on a new SQLite database made from the schema, and prints their data views.
	/// </summary>
	public class Program
	{
		public static void Main()
		{
			// File.Delete does nothing when the file is absent, so a first run works too.
			File.Delete("everupdate-example.db");
			using (SqliteConnection connection = new SqliteConnection("Data Source=everupdate-example.db"))
			{
				connection.Open();
				SqliteCommand command = connection.CreateCommand();
				// The schema path is resolved against the executable's folder, not the working
				// directory.
				command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/schema.sql"));
				command.ExecuteNonQuery();
			}

			CompanyFacade companies = new CompanyFacade();
			Company company = (Company)companies.NewCompany("Example Company", "updates@example.com", "Support desk");
			companies.Update(company);

			ApplicationFacade applications = new ApplicationFacade();
			Application application = (Application)applications.NewApplication(company, "Test App");
			application.Description = "The sample application";
			applications.Update(application);

			ManifestFacade manifests = new ManifestFacade();
			ManifestItemFacade items = new ManifestItemFacade();
			Manifest manifest = (Manifest)manifests.NewManifest(application, company, "1.0", "1.1", "Patch 1.1", "Fixes", 2048, false, "admin");
			IManifestItem file = items.NewManifestItem(company, "Main program", (int)ItemType.File);
			file.FileName = "app.exe";
			file.FileSize = 2000;
			file.TargetPath = @".\";
			file.Version = "1.1";
			IManifestItem setting = items.NewManifestItem(company, "Setting", (int)ItemType.RegistryEntry);
			setting.RegistryTarget = @"HKCU\Software\Example\Level";
			// Both items are assigned before the manifest is saved with Update.
			manifests.AssignManifestItemToManifest(manifest, file);
			manifests.AssignManifestItemToManifest(manifest, setting);
			manifests.Update(manifest);

			UserFacade users = new UserFacade();
			// The user is tied to the company through the company's key, read from PrimaryKey[0].
			// The role is passed as the enum member's name.
			User user = (User)users.NewUser((int)company.PrimaryKey[0], "admin", "secret", User.UserRole.Admin.ToString(), "Ada", "B", "Admin");
			users.Update(user);

			Print("Companies", companies.GetDataSource("name", "ASC"));
			Print("Applications", applications.GetDataSource(0, "name", "ASC"));
			Print("Manifests", manifests.GetDataSource((int)company.PrimaryKey[0], "name", "ASC"));
			Print("Manifest items", manifests.GetSortedManifestItemsDataSource((int)manifest.PrimaryKey[0]));
			Print("Users", users.GetDataSource(0, "userid", "ASC"));
		}

		private static void Print(string title, DataView view)
		{
			Console.WriteLine("== " + title);
			// Convert.ToString turns a null or DBNull field into an empty string, so a row with
			// missing values still prints every column.
			foreach (DataRowView row in view)
				Console.WriteLine(string.Join(" | ", Array.ConvertAll(row.Row.ItemArray, v => Convert.ToString(v))));
		}
	}
}
