using System;
using System.Collections;
using System.Data;
using CymeTor.EverUpdate.DAO;
using Ojb.Net.Core.Cache;
using Ojb.Net.Facade.Persist;
using Ojb.Net.Facade.Query;
using Xunit;

namespace Tests
{
    /// <summary>The mapper's facade stand-in, on its own small mapping.</summary>
    public class FacadeTests
    {
        public FacadeTests()
        {
            TestDatabase.Create("data/facade-repository.xml");
        }

        private static Company NewCompany(string name)
        {
            Company company = new Company(name, name.ToLower() + "@example.com", "desk");
            PersistenceFacade.Persist(company);
            return company;
        }

        [Fact]
        public void ANewObjectIsStoredAndFoundByKeyAndCriteria()
        {
            Company company = NewCompany("Acme");
            Assert.Equal(1, company.PrimaryKey[0]);
            ObjectCacheFactory.ObjectCache.Clear();

            Company byKey = (Company)QueryFacade.FindObject(typeof(Company), new[] { 1 });
            Assert.Equal("acme@example.com", byKey.Email);
            Assert.Equal(company.CreateDate.Value.Date, byKey.CreateDate.Value.Date);
            Criteria criteria = new Criteria();
            criteria.AddEqualTo("email", "acme@example.com");
            Assert.Same(byKey, QueryFacade.FindObject(typeof(Company), criteria));
            Assert.Null(QueryFacade.FindObject(typeof(Company), new[] { 2 }));
        }

        [Fact]
        public void AnEditedObjectIsUpdatedAndADeletedOneDeleted()
        {
            Company company = NewCompany("Acme");
            company.Name = "Acme Ltd";
            company.IsEdited = true;
            PersistenceFacade.Persist(company);
            Assert.Equal("Acme Ltd", TestDatabase.Execute("SELECT name FROM Company WHERE id=1"));

            company.Delete();
            PersistenceFacade.Persist(company);
            Assert.Equal(0L, TestDatabase.Execute("SELECT COUNT(*) FROM Company"));
            Assert.Null(QueryFacade.FindObject(typeof(Company), new[] { 1 }));
        }

        [Fact]
        public void AReferenceSetsTheForeignKeyAndIsLoaded()
        {
            Company company = NewCompany("Acme");
            User user = new User(company, "bob", "pw", "Admin", null, null, null);
            PersistenceFacade.Persist(user);
            Assert.Equal(1L, TestDatabase.Execute("SELECT companyid FROM Users WHERE userid='bob'"));

            ObjectCacheFactory.ObjectCache.Clear();
            User loaded = (User)QueryFacade.FindObject(typeof(User), new[] { (int)user.PrimaryKey[0] });
            Assert.Equal("Acme", ((Company)loaded.Company).Name);
            Assert.Same(loaded, ((Company)loaded.Company).Users[0]);
        }

        [Fact]
        public void OneToManyAndManyToManyCollectionsAreStoredAndLoaded()
        {
            Company company = NewCompany("Acme");
            company.Users = new ArrayList { new User(null, "ann", "pw", "User", null, null, null) };
            company.IsEdited = true;
            PersistenceFacade.Persist(company);

            Category category = new Category("Tools", 1);
            category.ManifestItems = new ArrayList { new ManifestItem(company, "0"), new ManifestItem(company, "1") };
            PersistenceFacade.Persist(category);
            Assert.Equal(2L, TestDatabase.Execute("SELECT COUNT(*) FROM CategoryManifestItem WHERE categoryid=1"));

            ObjectCacheFactory.ObjectCache.Clear();
            Company loaded = (Company)QueryFacade.FindObject(typeof(Company), new[] { 1 });
            Assert.Equal("ann", ((User)Assert.Single(loaded.Users)).UserId);
            Category loadedCategory = (Category)QueryFacade.FindObject(typeof(Category), new[] { 1 });
            Assert.Equal(2, loadedCategory.ManifestItems.Count);
            Assert.Same(loadedCategory, ((ManifestItem)loadedCategory.ManifestItems[0]).Categories[0]);
        }

        [Fact]
        public void CountAndDataSetWithAnAggregate()
        {
            Company company = NewCompany("Acme");
            NewCompany("Beta");
            ManifestItem item = new ManifestItem(company, "0");
            item.FileSize = 40L;
            PersistenceFacade.Persist(item);
            item = new ManifestItem(company, "0");
            item.FileSize = 2L;
            PersistenceFacade.Persist(item);

            Criteria all = new Criteria();
            all.AddNotNull("id");
            Assert.Equal(2, QueryFacade.GetCount(typeof(Company), all, true));
            DataSet sum = QueryFacade.FindDataSet(typeof(IManifestItem), new Criteria(), new[] { "sum(filesize)" });
            Assert.Equal(42L, Convert.ToInt64(sum.Tables[0].Rows[0][0]));
            Assert.Equal(2, QueryFacade.FindDataSet(typeof(Company), new Criteria(), new string[0]).Tables[0].Rows.Count);
        }

        [Fact]
        public void ClearingTheCacheMakesTheNextFindReadTheDatabase()
        {
            Company company = NewCompany("Acme");
            TestDatabase.Execute("UPDATE Company SET name='Changed' WHERE id=1");
            Assert.Equal("Acme", ((Company)QueryFacade.FindObject(typeof(Company), new[] { 1 })).Name);
            ObjectCacheFactory.ObjectCache.Clear();
            Assert.Equal("Changed", ((Company)QueryFacade.FindObject(typeof(Company), new[] { 1 })).Name);
        }
    }
}
