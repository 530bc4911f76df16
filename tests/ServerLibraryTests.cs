/*
 * Exercises the server facades for companies, applications, categories, manifests, manifest items
 * and users against a database rebuilt from data/repository.xml. The rebuild runs in the
 * constructor, and xUnit creates a new instance for each test. Each test therefore starts fresh
 * with one stored company, Acme, which the tests address by primary key 1. NewItem creates, fills
 * and stores a manifest item for that company. The checks cover finders, counts, sorted DataViews,
 * and whether edits and deletes reach the tables, partly by reading rows directly through
 * TestDatabase.Execute.
 */
using System;
using System.Collections;
using System.Data;
using CymeTor.EverUpdate.DAO;
using CymeTor.EverUpdate.Facade;
using Ojb.Net.Facade.Query;
using Xunit;
using ItemType = CymeTor.EverUpdate.DAO.Lightweights.ItemType;

namespace Tests
{
    /// <summary>The server library's facades on a fresh SQLite database.</summary>
    public class ServerLibraryTests
    {
        private readonly CompanyFacade companies = new CompanyFacade();
        private readonly ApplicationFacade applications = new ApplicationFacade();
        private readonly CategoryFacade categories = new CategoryFacade();
        private readonly ManifestFacade manifests = new ManifestFacade();
        private readonly ManifestItemFacade items = new ManifestItemFacade();
        private readonly UserFacade users = new UserFacade();
        private readonly Company company;

        public ServerLibraryTests()
        {
            // Rebuilt for every test instance, so no test sees another's rows.
            TestDatabase.Create("data/repository.xml");
            // Acme is the first company stored, so it gets id 1, which later tests rely on.
            company = (Company)companies.NewCompany("Acme", "info@acme", "desk");
            companies.Update(company);
        }

        private ManifestItem NewItem(string name, ItemType type, string fileName, long size)
        {
            // The item type is passed as its int value.
            ManifestItem item = (ManifestItem)items.NewManifestItem(company, name, (int)type);
            item.FileName = fileName;
            item.FileSize = size;
            // "ann" is the creator the per-user counts and byte totals later match on.
            item.CreatedBy = "ann";
            items.Update(item);
            return item;
        }

        [Fact]
        public void CompaniesAreStoredAndFound()
        {
            companies.Update((Company)companies.NewCompany("Beta", "b@beta", "desk"));
            // Assert.Same: a finder returns the very object already in memory, not a copy.
            Assert.Same(company, companies.FindByName("Acme"));
            Assert.Equal("Beta", ((Company)companies.FindByEmail("b@beta")).Name);
            Assert.Same(company, companies.FindByPK(1));
            Assert.Equal(2, companies.FindAll().Count);
            // An empty Criteria counts every row.
            Assert.Equal(2, companies.GetCount(new Criteria()));
            // The direction is accepted in either case, "desc" or "ASC".
            DataView view = companies.GetDataSource("name", "desc");
            Assert.Equal("Beta", view[0]["Name"]);
            Assert.Equal("Acme", companies.GetDataSource("name", "ASC")[0]["Name"]);
        }

        [Fact]
        public void ApplicationsAreListedByCompany()
        {
            applications.Update((Application)applications.NewApplication(company, "Zeta"));
            // NewApplication takes either the company object or its id.
            applications.Update((Application)applications.NewApplication(1, "Alpha"));
            Assert.Equal(1, ((Application)Assert.Single(applications.FindByName("Zeta"))).CompanyId);
            // With false, Zeta comes before Alpha, so the list is in descending name order.
            IList byCompany = applications.GetListByCompany(1, "name", false);
            Assert.Equal("Zeta", ((Application)byCompany[0]).Name);
            DataView view = applications.GetDataSource(1, "name", "ASC");
            Assert.Equal("Alpha", view[0]["Name"]);
            // The Company column holds the Company object itself.
            Assert.Same(company, view[0]["Company"]);
            // Company id 0 lists applications of all companies: both rows here.
            Assert.Equal(2, applications.GetDataSource(0, "name", "DESC").Count);
            // No company 2 exists, so the list is empty.
            Assert.Empty(applications.GetListByCompany(2, "name", true));
        }

        [Fact]
        public void CategoriesFormATree()
        {
            // A root takes name and company; a child takes name, parent id and company.
            Category root = (Category)categories.NewCategory("Root", 1);
            categories.Update(root);
            // PrimaryKey is an array whose first element is the id, set by Update.
            int rootId = (int)root.PrimaryKey[0];
            categories.Update((Category)categories.NewCategory("Child", rootId, 1));
            IList tree = categories.GetTreeByCompany(1);
            Assert.Equal("Root", ((Category)tree[0]).Name);
            Assert.Equal("Child", ((Category)Assert.Single(categories.FindChildren(rootId))).Name);
            Assert.Equal(2, categories.GetCount(new Criteria()));
        }

        [Fact]
        public void ACategorysItemsAreSortedBothWays()
        {
            Category category = (Category)categories.NewCategory("Files", 1);
            ManifestItem undated = NewItem("b", ItemType.File, "b.dll", 20);
            // A null LastUpdate lets the later date sort show where undated items fall.
            undated.LastUpdate = null;
            items.Update(undated);
            // The registry entry has no file name and a size of 0.
            category.ManifestItems = new ArrayList { undated, NewItem("a", ItemType.LockedFile, "a.dll", 30), NewItem("reg", ItemType.RegistryEntry, null, 0) };
            // Updating the category stores its links to the already stored items.
            categories.Update(category);
            int id = (int)category.PrimaryKey[0];
            Assert.Equal("a.dll", items.FindByFileNameAndCategory(1, "a.dll", id).FileName);
            // id + 1 names no category, so nothing is found.
            Assert.Null(items.FindByFileNameAndCategory(1, "a.dll", id + 1));

            // Without sort arguments all three items come back, registry entry included, and a.dll
            // lands second.
            DataView byName = categories.GetSortedItemDataSource(1, id);
            Assert.Equal(3, byName.Count);
            Assert.Equal("a.dll", byName[1]["FileName"]);
            // Sorting size descending puts a.dll, 30 bytes, ahead of b.dll at 20.
            DataView bySize = categories.GetSortedItemDataSource(1, id, "Size", "desc");
            Assert.Equal("a.dll", bySize[0]["FileName"]);

            // The file-only view drops the registry entry, leaving 2 rows; a locked file still
            // counts as a file.
            DataView files = categories.GetSortedFileItemDataSource(1, id, "FileName", "asc");
            Assert.Equal(2, files.Count);
            Assert.Equal("a.dll", files[0]["FileName"]);
            Assert.Equal("b.dll", categories.GetSortedFileItemDataSource(1, id, "FileName", "desc")[0]["FileName"]);
            // Ascending by LastUpdate puts the undated b.dll first, so null sorts before any date.
            Assert.Equal("b.dll", categories.GetSortedFileItemDataSource(1, id, "LastUpdate", "asc")[0]["FileName"]);
            // Category 0 has no items.
            Assert.Equal(0, categories.GetSortedItemDataSource(1, 0).Count);
        }

        [Fact]
        public void AFileListHoldsEachFileLinkedFromBothSidesOnce()
        {
            // Each item is linked from both sides, item to category and category to item, yet the
            // list must hold each file once: 3 rows, not 6.
            Category category = (Category)categories.NewCategory("Files", 1);
            foreach (string name in new[] { "c.dll", "a.dll", "b.dll" })
            {
                ManifestItem item = (ManifestItem)items.NewManifestItem(company, name, (int)ItemType.File);
                item.FileName = name;
                item.FileSize = 10;
                item.Version = "1.1";
                item.AddCategory(category);
                category.AddItem(item);
            }
            categories.Update(category);
            int id = (int)category.PrimaryKey[0];

            DataView byName = categories.GetSortedFileItemDataSource(1, id, "FileName", "asc");
            Assert.Equal(new[] { "a.dll", "b.dll", "c.dll" }, new[] { byName[0]["FileName"], byName[1]["FileName"], byName[2]["FileName"] });
            Assert.Equal(3, byName.Count);
            // Sorting on a column where all rows are equal, Version 1.1, still gives 3 rows.
            Assert.Equal(3, categories.GetSortedFileItemDataSource(1, id, "Version", "desc").Count);
        }

        [Fact]
        public void AManifestHoldsItsItemsSorted()
        {
            Application application = (Application)applications.NewApplication(company, "App");
            applications.Update(application);
            // The first arguments are company 1 and application 1, the App just stored; reboot is
            // true and the creator is "ann".
            Manifest manifest = (Manifest)manifests.NewManifest(1, 1, "1.0", "1.1", "Patch", "Fixes", 100, true, "ann");
            // The items are assigned unsaved; Update of the manifest stores them, which is why the
            // item count for company 1 is 2.
            manifests.AssignManifestItemToManifest(manifest, items.NewManifestItem(company, "second", (int)ItemType.File));
            manifests.AssignManifestItemToManifest(manifest, items.NewManifestItem(1, "first", (int)ItemType.Run));
            manifests.Update(manifest);

            Assert.Equal(1, ((Manifest)Assert.Single(manifests.GetByApp(1))).AppId);
            Assert.Same(manifest, Assert.Single(manifests.FindByName("Patch")));
            // The item view can be requested by manifest id or by the manifest object.
            DataView asc = manifests.GetSortedManifestItemsDataSource((int)manifest.PrimaryKey[0], "Name", "ASC");
            Assert.Equal("first", asc[0]["Name"]);
            Assert.Equal("second", manifests.GetSortedManifestItemsDataSource(manifest, "Name", "DESC")[0]["Name"]);
            // Manifest 0 has no items.
            Assert.Equal(0, manifests.GetSortedManifestItemsDataSource(0).Count);
            DataView view = manifests.GetDataSource(1, "name", "ASC");
            Assert.Equal(true, view[0]["RebootRequired"]);
            Assert.Equal("App", ((Application)view[0]["Application"]).Name);
            Assert.Equal(1, manifests.GetCountForCompany(1));
            Assert.Equal(1, manifests.GetCountForUser("ann"));
            Assert.Equal(2, items.GetCountForCompany(1));
            // The one-argument overload lists manifests without a company filter.
            Assert.Equal(1, manifests.GetDataSource("name").Count);
        }

        [Fact]
        public void AnEditOfAnItemIsWrittenWithItsManifest()
        {
            applications.Update((Application)applications.NewApplication(company, "App"));
            Manifest manifest = (Manifest)manifests.NewManifest(1, 1, "1.0", "1.1", "Patch", "Fixes", 100, true, "ann");
            ManifestItem item = NewItem("old", ItemType.File, "a.dll", 1);
            manifests.AssignManifestItemToManifest(manifest, item);
            manifests.Update(manifest);
            item.Name = "new";
            // Only the manifest is updated, yet the renamed item must be written, so the
            // manifest's update carries its items' edits.
            manifests.Update(manifest);
            // Read straight from the table, past any objects held in memory.
            Assert.Equal("new", TestDatabase.Execute("SELECT name FROM ManifestItem"));
        }

        [Fact]
        public void TotalFileBytesAndCountsAddUp()
        {
            // An empty table totals 0 rather than failing.
            Assert.Equal(0, items.GetTotalFileBytes());
            NewItem("a", ItemType.File, "a.dll", 30);
            NewItem("b", ItemType.File, "b.dll", 12);
            // 30 + 12 = 42 bytes.
            Assert.Equal(42, items.GetTotalFileBytes());
            Assert.Equal(42, items.GetTotalFileBytesForUser("ann"));
            Assert.Equal(42, items.GetTotalFileBytesForCompany(1));
            // No company 2, so its total is 0.
            Assert.Equal(0, items.GetTotalFileBytesForCompany(2));
            Assert.Equal(2, items.GetCountForUser("ann"));
            Assert.Equal(2, items.GetCount(new Criteria()));
            // Each name matches one item: 1 + 1 = 2.
            Assert.Equal(2, items.FindByName("a").Count + items.FindByName("b").Count);
        }

        [Fact]
        public void UsersBelongToAnExistingCompany()
        {
            User user = (User)users.NewUser(1, "bob", "pw", "Admin", "Bob", "B", "Smith");
            users.Update(user);
            Assert.Same(user, users.FindByUserId("bob"));
            Assert.Same(user, users.FindByPK((int)user.PrimaryKey[0]));
            Assert.Equal("bob", users.GetDataSource(1, "userid", "asc")[0]["UserId"]);
            // The last name is checked in the table itself.
            Assert.Equal("Smith", TestDatabase.Execute("SELECT lastname FROM Users"));
            Assert.Equal(1, users.GetCount(new Criteria()));
            // An unknown company id throws a plain Exception with this message as soon as NewUser
            // is called, before any Update.
            Exception e = Assert.Throws<Exception>(() => users.NewUser(9, "eve", "pw", "User", null, null, null));
            Assert.Equal("Company with id, 9 not found", e.Message);
        }

        [Fact]
        public void DeleteThenPersistRemoves()
        {
            User user = (User)users.NewUser(1, "bob", "pw", "Admin", null, null, null);
            users.Update(user);
            // Delete alone removes nothing; the following Update writes the removal, after which
            // neither the finder nor the table has the row.
            users.Delete(user);
            users.Update(user);
            Assert.Null(users.FindByUserId("bob"));
            // COUNT(*) comes back as a long.
            Assert.Equal(0L, TestDatabase.Execute("SELECT COUNT(*) FROM Users"));
        }
    }
}
