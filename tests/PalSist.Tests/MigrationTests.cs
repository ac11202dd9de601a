/*
 * Builds the context's EDMX once in the static constructor, without any database, and checks it
 * three ways: the store tables and keys it maps, the model snapshot stored in each migration, and
 * the schema reached by replaying every migration's Up operations in Id order. StoreTables turns
 * any EDMX into a map of table names to column sets, so the replay result and the model can be
 * compared. Migrations creates fresh instances on every call. Table strips the dbo. prefix that
 * migration operations carry.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Data.DataAccess;
using Teltebex.PalSist.Data.DataAccess.SqlServer.Repositories;
using Xunit;

namespace PalSist.Tests
{
    /// <summary>
    /// The context's model and the migrations, checked with no database: the model is built with
    /// a fixed SQL Server manifest token.
    /// </summary>
    public class MigrationTests
    {
        /// <summary>
        /// Gives the token at once, so EF never opens a connection to ask the server which SQL
        /// Server version it is.
        /// </summary>
        private class ManifestToken : IManifestTokenResolver
        {
            public string ResolveManifestToken(System.Data.Common.DbConnection connection) { return "2008"; }
        }

        private static readonly XDocument model;

        static MigrationTests()
        {
            // The handler must be attached before EF loads its configuration, which happens when a
            // context is first used, so this step comes first.
            DbConfiguration.Loaded += (s, e) => e.ReplaceService<IManifestTokenResolver>((r, k) => new ManifestToken());
            // Forces PalSistContext's static constructor to run now, so anything it sets happens
            // before the null initializer below and cannot replace it later.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PalSistContext).TypeHandle);
            // With no initializer, creating the context never creates or checks a database.
            Database.SetInitializer<PalSistContext>(null);
            var text = new StringWriter();
            // WriteEdmx serialises the model the context builds, including the store part that the
            // tests read.
            using (var context = new PalSistContext())
            using (var writer = XmlWriter.Create(text))
                EdmxWriter.WriteEdmx(context, writer);
            model = XDocument.Parse(text.ToString());
        }

        private static readonly XNamespace ssdl = "http://schemas.microsoft.com/ado/2009/11/edm/ssdl";

        /// <summary>
        /// Table name to its columns, from the store part of an EDMX.
        /// </summary>
        private static Dictionary<string, SortedSet<string>> StoreTables(XDocument edmx)
        {
            // The first element under StorageModels is the store Schema; its namespace is read
            // from the document rather than fixed, so any EDMX version parses.
            var schema = edmx.Descendants().First(e => e.Name.LocalName == "StorageModels").Elements().First();
            XNamespace ns = schema.Name.Namespace;
            var types = schema.Elements(ns + "EntityType").ToDictionary(
                t => (string)t.Attribute("Name"),
                t => new SortedSet<string>(t.Elements(ns + "Property").Select(p => (string)p.Attribute("Name"))));
            // Each entity set is keyed by its Table attribute, or its Name when that attribute is
            // missing; EntityType is qualified, so for "X.Consignment" only "Consignment" is
            // looked up. Two sets on one table would make ToDictionary throw.
            return schema.Element(ns + "EntityContainer").Elements(ns + "EntitySet").ToDictionary(
                s => (string)s.Attribute("Table") ?? (string)s.Attribute("Name"),
                s => types[((string)s.Attribute("EntityType")).Split('.').Last()]);
        }

        private static List<DbMigration> Migrations()
        {
            // Every concrete DbMigration in the context's assembly is created anew on each call;
            // EF migration Ids begin with a timestamp, so ordinal order is the order in which the
            // migrations apply.
            return typeof(PalSistContext).Assembly.GetTypes()
                .Where(t => typeof(DbMigration).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (DbMigration)Activator.CreateInstance(t))
                .OrderBy(m => ((IMigrationMetadata)m).Id, StringComparer.Ordinal)
                .ToList();
        }

        private static XDocument Decompress(string target)
        {
            // A migration's Target is a base64 string of gzip-compressed EDMX, so it is decoded
            // and then decompressed before XML parsing.
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(target)), CompressionMode.Decompress))
                return XDocument.Load(gzip);
        }

        private static string Table(string name)
        {
            // Migration operations name tables as "dbo.Consignments"; stripping the prefix gives
            // "Consignments", the name used in the store model.
            return name.StartsWith("dbo.") ? name.Substring(4) : name;
        }

        [Fact]
        public void ModelMapsEveryEntityToItsTableAndKey()
        {
            var tables = StoreTables(model);
            // Ordinal order, so the singular names Company and Country sort among the plural ones;
            // a new or renamed table changes this list.
            Assert.Equal(new[] { "Accounts", "Addresses", "Company", "ConItemDefs", "Consignments", "Country", "Manifests", "Pallets", "ServiceSurcharges", "Users" },
                         tables.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Contains("CollectionAddressID", tables["Consignments"]);
            Assert.Contains("DeliveryAddressID", tables["Consignments"]);
            Assert.DoesNotContain("HasChanges", tables["Accounts"]);

            // Store entity types are those whose grandparent is StorageModels (EntityType, then
            // Schema, then StorageModels); the key taken is the first PropertyRef, so only the
            // first column of a composite key would be checked.
            var keys = model.Descendants().Where(e => e.Name.LocalName == "EntityType" && e.Parent.Parent.Name.LocalName == "StorageModels")
                .ToDictionary(e => (string)e.Attribute("Name"), e => (string)e.Descendants().First(k => k.Name.LocalName == "PropertyRef").Attribute("Name"));
            Assert.Equal("ConItemDefID", keys["ConItemDef"]);
            Assert.Equal("UserID", keys["User"]);
            Assert.Equal("CompanyID", keys["Company"]);
        }

        [Fact]
        public void ConItemDefsAreReadByTypeAndDeletedFlag()
        {
            using (var context = new PalSistContext())
            {
                // ToString on the EF query returns its SQL without running it, which the fixed
                // manifest token makes possible with no database.
                string sql = new SqlConItemDefRepository(context).GetConItemDefs(ConItemDefType.Parcel, false).ToString();
                Assert.Contains("FROM [dbo].[ConItemDefs]", sql);
                Assert.Contains("[ConItemDefType] = @p__linq__0", sql);
                Assert.Contains("[IsDeleted] <> 1", sql);
                Assert.Contains("ORDER BY [Project1].[Description]", sql);
            }
        }

        [Fact]
        public void EveryTargetLoadsAndTheLastIsTheModel()
        {
            var migrations = Migrations();
            // The count is fixed, so adding a migration means updating this number.
            Assert.Equal(20, migrations.Count);
            foreach (IMigrationMetadata migration in migrations)
                Assert.NotNull(Decompress(migration.Target).Root);

            var last = Decompress(((IMigrationMetadata)migrations.Last()).Target);
            // The last snapshot must match the current model exactly, so any model change that has
            // no migration fails here.
            Assert.True(XNode.DeepEquals(model.Root, last.Root), "The last migration's Target is not the current model.");
        }

        [Fact]
        public void MigrationsReplayedInOrderEndWithTheModelsTables()
        {
            // Replayed schema: table name to its column names, built only from the operations the
            // migrations record.
            var tables = new Dictionary<string, SortedSet<string>>();
            Action<string, string> column = (table, name) =>
                Assert.True(tables.ContainsKey(table) && tables[table].Contains(name), table + "." + name + " is not there");

            foreach (var migration in Migrations())
            {
                string id = ((IMigrationMetadata)migration).Id;
                // Up only records operations inside the migration object, and the non-public
                // Operations property is read through reflection; since Migrations() makes new
                // instances, no operation is recorded twice.
                migration.Up();
                var operations = (IEnumerable<MigrationOperation>)typeof(DbMigration)
                    .GetProperty("Operations", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(migration);
                foreach (var operation in operations)
                {
                    if (operation is CreateTableOperation create)
                    {
                        // Creating a table that already exists in the replay, or dropping one that
                        // does not, fails with the migration's Id in the message.
                        Assert.False(tables.ContainsKey(Table(create.Name)), id + " creates " + create.Name + " twice");
                        tables[Table(create.Name)] = new SortedSet<string>(create.Columns.Select(c => c.Name));
                    }
                    else if (operation is DropTableOperation dropTable)
                        Assert.True(tables.Remove(Table(dropTable.Name)), id + " drops " + dropTable.Name);
                    else if (operation is AddColumnOperation add)
                    {
                        Assert.True(tables.ContainsKey(Table(add.Table)), id + " adds to " + add.Table);
                        // SortedSet.Add returns false when the column is already there, which
                        // catches a column added twice.
                        Assert.True(tables[Table(add.Table)].Add(add.Column.Name), id + " adds " + add.Column.Name + " twice");
                    }
                    else if (operation is DropColumnOperation drop)
                    {
                        // A dropped column must exist at that point in the replay before it is
                        // removed.
                        column(Table(drop.Table), drop.Name);
                        tables[Table(drop.Table)].Remove(drop.Name);
                    }
                    else if (operation is AlterColumnOperation alter)
                        column(Table(alter.Table), alter.Column.Name);
                    else if (operation is RenameColumnOperation rename)
                    {
                        // A rename checks the old name, then swaps the old name for the new one in
                        // the table's column set.
                        column(Table(rename.Table), rename.Name);
                        tables[Table(rename.Table)].Remove(rename.Name);
                        tables[Table(rename.Table)].Add(rename.NewName);
                    }
                    else if (operation is AddForeignKeyOperation foreignKey)
                    {
                        foreach (var name in foreignKey.DependentColumns)
                            column(Table(foreignKey.DependentTable), name);
                        // The principal table must already exist when the key is added, so a
                        // migration that refers forward to a later table fails.
                        Assert.True(tables.ContainsKey(Table(foreignKey.PrincipalTable)), id + " refers to " + foreignKey.PrincipalTable);
                    }
                    else if (operation is CreateIndexOperation index)
                        foreach (var name in index.Columns)
                            column(Table(index.Table), name);
                    else if (operation is SqlOperation sql && sql.Sql.Contains("N'Romania'"))
                        Assert.EndsWith("N'+40')", sql.Sql);
                }
            }

            // Both sides are SortedSets with the same comparer, so joining them with commas
            // compares the column lists whatever order the migrations added the columns in.
            var expected = StoreTables(model);
            Assert.Equal(expected.Keys.OrderBy(k => k), tables.Keys.OrderBy(k => k));
            foreach (var table in expected)
                Assert.Equal(string.Join(",", table.Value), string.Join(",", tables[table.Key]));
        }
    }
}
