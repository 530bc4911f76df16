/*
 * Tests that a DescriptorRepository loaded from XML gives class, field, reference and collection
 * descriptors wired to each other and to the mapped types. The first test reads the shared
 * data/repository.xml beside the test assembly. The second writes a small repository of its own to
 * a temporary file, so only the override rules are in play. There a reference override on a
 * derived class takes every value it leaves unset from the reference it overrides.
 */
using System;
using System.IO;
using CymeTor.EverUpdate.DAO;
using Ojb.Net.Mapping.Metadata;
using Xunit;

namespace Tests
{
    public class MetadataTests
    {
        private static DescriptorRepository Server()
        {
            // BaseDirectory makes the path independent of the working directory.
            return DescriptorRepository.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/repository.xml"));
        }

        [Fact]
        public void RepositoryReadFromXmlGivesTheDescriptors()
        {
            DescriptorRepository repository = Server();
            // Descriptors are looked up by the mapped CLR type.
            ClassDescriptor user = repository.GetDescriptorFor(typeof(User));
            Assert.Equal("Users", user.TableName);
            // Assert.Single also requires exactly one primary key field.
            Assert.Equal("id", Assert.Single(user.GetPrimaryKeyFieldDescriptors()).ColumnName);
            // A field descriptor must point back to the very descriptor that owns it.
            Assert.Same(user, user.GetFieldDescriptorByName("UserId").ClassDescriptor);

            IReferenceDescriptor company = user.GetReferenceDescriptorByName("company");
            Assert.Equal(typeof(Company), company.GetRelatedType());
            Assert.Equal("companyid", Assert.Single(company.GetForeignKeyFieldDescriptor()).ColumnName);

            CollectionDescriptor items = repository.GetDescriptorFor(typeof(Manifest)).CollectionDescriptors[0];
            // The manifest's first collection is many-to-many, joined through an indirection
            // table.
            Assert.True(items.IsMtoN);
            Assert.Equal("ManifestManifestItem", items.IndirectionTable);
            // The interface and its implementing class must resolve to the same descriptor
            // instance.
            Assert.Same(repository.GetDescriptorFor(typeof(ManifestItem)), repository.GetDescriptorFor(typeof(IManifestItem)));
        }

        [Fact]
        public void AnOverrideFallsBackToTheOverriddenReference()
        {
            // Derived overrides Base.company twice: the first override sets nothing, the second
            // only RelatedClassName, pointing at Other, whose class is User.
            string xml = @"<DescriptorRepository>
  <ClassDescriptor Id='Base' ClassName='CymeTor.EverUpdate.DAO.Application, CymeTor.EverUpdate' TableName='Application'>
    <FieldDescriptor Id='Base.id' FieldName='id' PrimaryKey='true' />
    <FieldDescriptor Id='Base.companyid' FieldName='companyid' />
    <ReferenceDescriptor Id='Base.company' FieldName='company' PropertyName='Company' RelatedClassName='Company' CascadeStore='true'><ForeignKeyFieldId>Base.companyid</ForeignKeyFieldId></ReferenceDescriptor>
  </ClassDescriptor>
  <ClassDescriptor Id='Derived' ClassName='CymeTor.EverUpdate.DAO.Application, CymeTor.EverUpdate' TableName='Application' BaseClassDescriptorId='Base'>
    <ReferenceDescriptorOverride Id='Base.company' />
    <ReferenceDescriptorOverride Id='Base.company' RelatedClassName='Other' />
  </ClassDescriptor>
  <ClassDescriptor Id='Company' ClassName='CymeTor.EverUpdate.DAO.Company, CymeTor.EverUpdate' TableName='Company' />
  <ClassDescriptor Id='Other' ClassName='CymeTor.EverUpdate.DAO.User, CymeTor.EverUpdate' TableName='Users' />
</DescriptorRepository>";
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            ClassDescriptor derived = DescriptorRepository.Load(file).GetClassDescriptorById("Derived");

            // ReferenceDescriptors keep the order of the XML, so index 0 is the empty override.
            ReferenceDescriptorOverride plain = (ReferenceDescriptorOverride)derived.ReferenceDescriptors[0];
            // Each unset value falls back to Base.company: related class, cascade flag, foreign
            // key id, its resolved column and the property name.
            Assert.Equal("Company", plain.RelatedClassName);
            Assert.True(plain.CascadeStore);
            Assert.Equal("Base.companyid", plain.ForeignKeyFieldId);
            Assert.Equal("companyid", plain.GetForeignKeyFieldDescriptor()[0].ColumnName);
            Assert.Equal("Company", plain.PropertyName);

            ReferenceDescriptorOverride renamed = (ReferenceDescriptorOverride)derived.ReferenceDescriptors[1];
            Assert.Equal("Other", renamed.RelatedClassName);
            // The related type comes from the Other descriptor's ClassName, so User, not Company.
            Assert.Equal(typeof(User), renamed.GetRelatedType());
        }
    }
}
