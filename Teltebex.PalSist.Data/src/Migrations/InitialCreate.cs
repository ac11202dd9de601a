/*
 * First migration. Up creates the Accounts, Country, ServiceSurcharges, Manifests, Addresses,
 * Company and Consignments tables with their keys, cascade rules and indexes. It then seeds the
 * built-in service surcharges and countries with raw INSERT statements. Tables are created parents
 * first, so each ForeignKey call names a table that already exists. Seed rows take their IDs from
 * the identity columns, so the order of the inserts fixes those IDs. Down removes the schema in
 * three passes: indexes, then foreign keys, then tables. The IMigrationMetadata members give the
 * runner this step's id, its empty starting point and the model it leaves behind.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    /// <summary>
    /// The first schema step. Up builds seven tables, and Down drops them along with their keys and
    /// indexes.
    /// </summary>
    public sealed class InitialCreate : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Each table is created before or with every key aimed at it, so the whole set exists once
        /// Up ends. A rollback throws away all data in these tables.
        /// </summary>
        public override void Up()
        {
            // All text columns here are unbounded and nullable; nothing enforces a unique Code.
            // FuelSurcharge and Insurance keep two decimal places, so 12.345 is stored as 12.35 or
            // fails, depending on the provider.
            CreateTable(
                "Accounts",
                c => new
                    {
                        AccountID = c.Int(nullable: false, identity: true),
                        Code = c.String(),
                        Name = c.String(),
                        TrackTraceID = c.String(),
                        Password = c.String(),
                        FuelSurcharge = c.Decimal(nullable: false, precision: 18, scale: 2),
                        Insurance = c.Decimal(nullable: false, precision: 18, scale: 2),
                        UseAsCollectionAddress = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.AccountID);
            
            // This table name is singular, unlike most of the others. Every foreign key and drop
            // must spell it "Country" exactly.
            CreateTable(
                "Country",
                c => new
                    {
                        CountryID = c.Int(nullable: false, identity: true),
                        Description = c.String(),
                        ISO2 = c.String(maxLength: 2),
                        ISO3 = c.String(maxLength: 3),
                        Mask = c.String(),
                        RegEx = c.String(),
                        DefaultCode = c.String(),
                    })
                .PrimaryKey(t => t.CountryID);
            
            // ServiceCode allows one character and SurchargeCode two; longer values are rejected
            // on save.
            CreateTable(
                "ServiceSurcharges",
                c => new
                    {
                        ServiceSurchargeID = c.Int(nullable: false, identity: true),
                        Region = c.Short(nullable: false),
                        ServiceCode = c.String(maxLength: 1),
                        ServiceStatus = c.Short(nullable: false),
                        SurchargeCode = c.String(maxLength: 2),
                        ShortText = c.String(maxLength: 10),
                        Description = c.String(maxLength: 50),
                    })
                .PrimaryKey(t => t.ServiceSurchargeID);
            
            // Deleting an account cascades to its manifests and, through them, to their
            // consignments.
            CreateTable(
                "Manifests",
                c => new
                    {
                        ManifestID = c.Int(nullable: false, identity: true),
                        Number = c.String(maxLength: 10),
                        TrailerID = c.String(maxLength: 20),
                        Receipt = c.DateTime(nullable: false),
                        Notes = c.String(),
                        Completed = c.Boolean(nullable: false),
                        EmailSent = c.Boolean(nullable: false),
                        PaperWorkReceived = c.Boolean(nullable: false),
                        ConformsToManifest = c.Boolean(nullable: false),
                        ArrivalDate = c.DateTime(nullable: false),
                        ArrivalTime = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        AccountID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.ManifestID)
                .ForeignKey("Accounts", t => t.AccountID, cascadeDelete: true)
                .Index(t => t.AccountID);
            
            // Addresses cascade from both Accounts and Country. Deleting an account therefore
            // reaches its addresses by one path and its consignments through the manifests by
            // another. On SQL Server, Consignments being reachable by more than one cascading path
            // is what can make these constraints fail when the database is created. Postcode takes
            // at most ten characters, and PostcodeKey likewise.
            CreateTable(
                "Addresses",
                c => new
                    {
                        AddressID = c.Int(nullable: false, identity: true),
                        AddressType = c.Short(nullable: false),
                        AccountID = c.Int(nullable: false),
                        PostcodeKey = c.String(maxLength: 10),
                        Postcode = c.String(maxLength: 10),
                        Contact = c.String(),
                        CompanyName = c.String(),
                        Email = c.String(),
                        Telephone = c.String(),
                        Fax = c.String(),
                        Notes = c.String(),
                        AddressLine1 = c.String(),
                        AddressLine2 = c.String(),
                        AddressLine3 = c.String(),
                        AddressLine4 = c.String(),
                        AddressLine5 = c.String(),
                        Town = c.String(),
                        County = c.String(),
                        Udprn = c.String(),
                        IsDeleted = c.Boolean(nullable: false),
                        Web = c.String(),
                        CountryID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.AddressID)
                .ForeignKey("Accounts", t => t.AccountID, cascadeDelete: true)
                .ForeignKey("Country", t => t.CountryID, cascadeDelete: true)
                .Index(t => t.AccountID)
                .Index(t => t.CountryID);
            
            // Deleting a country removes its companies and addresses through the cascades.
            CreateTable(
                "Company",
                c => new
                    {
                        CompanyID = c.Int(nullable: false, identity: true),
                        ImportFileLocate = c.String(),
                        ExportFileLocate = c.String(),
                        DOCFileLocate = c.String(),
                        SMTPAddress = c.String(),
                        SMTPUsername = c.String(),
                        SMTPPassword = c.String(),
                        SMTPPort = c.Int(nullable: false),
                        SMTPSsl = c.Boolean(nullable: false),
                        ThirdPartyServiceCode = c.String(),
                        TrackTrace = c.String(),
                        StreetLevelKey = c.String(),
                        PremisesLevelKey = c.String(),
                        EmailDisclaimer = c.String(),
                        PostcodeKey = c.String(maxLength: 10),
                        Postcode = c.String(maxLength: 10),
                        Contact = c.String(),
                        CompanyName = c.String(),
                        Email = c.String(),
                        Telephone = c.String(),
                        Fax = c.String(),
                        Notes = c.String(),
                        AddressLine1 = c.String(),
                        AddressLine2 = c.String(),
                        AddressLine3 = c.String(),
                        AddressLine4 = c.String(),
                        AddressLine5 = c.String(),
                        Town = c.String(),
                        County = c.String(),
                        Udprn = c.String(),
                        IsDeleted = c.Boolean(nullable: false),
                        Web = c.String(),
                        CountryID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.CompanyID)
                .ForeignKey("Country", t => t.CountryID, cascadeDelete: true)
                .Index(t => t.CountryID);
            
            // A consignment must belong to one service surcharge and one manifest, since both key
            // columns are non-nullable. The two address keys are nullable, so either address may
            // be missing. Both point at Addresses, but only the surcharge and manifest keys
            // cascade. Deleting a surcharge or a manifest therefore deletes its consignments,
            // while an address row cannot be deleted while a consignment still refers to it.
            CreateTable(
                "Consignments",
                c => new
                    {
                        ConsignmentID = c.Int(nullable: false, identity: true),
                        Number = c.String(maxLength: 20),
                        Entered = c.DateTime(nullable: false),
                        CustReference = c.String(),
                        Notes = c.String(),
                        Lifts = c.Short(nullable: false),
                        Weight = c.Short(nullable: false),
                        Handball = c.Boolean(nullable: false),
                        TailLift = c.Boolean(nullable: false),
                        InsCurrency = c.Short(nullable: false),
                        InsCover = c.Decimal(nullable: false, precision: 18, scale: 2),
                        Full = c.Short(nullable: false),
                        Half = c.Short(nullable: false),
                        Quarter = c.Short(nullable: false),
                        DelDate = c.DateTime(nullable: false),
                        DelTime = c.Int(nullable: false),
                        BINReference = c.String(),
                        BINContact = c.String(),
                        BINRequest = c.Boolean(nullable: false),
                        Service = c.String(),
                        CustPrice = c.Decimal(nullable: false, precision: 18, scale: 2),
                        IsDeleted = c.Boolean(nullable: false),
                        ServiceSurchargeID = c.Int(nullable: false),
                        ManifestID = c.Int(nullable: false),
                        CollectionAddressID = c.Int(),
                        DeliveryAddressID = c.Int(),
                    })
                .PrimaryKey(t => t.ConsignmentID)
                .ForeignKey("ServiceSurcharges", t => t.ServiceSurchargeID, cascadeDelete: true)
                .ForeignKey("Manifests", t => t.ManifestID, cascadeDelete: true)
                .ForeignKey("Addresses", t => t.CollectionAddressID)
                .ForeignKey("Addresses", t => t.DeliveryAddressID)
                .Index(t => t.ServiceSurchargeID)
                .Index(t => t.ManifestID)
                .Index(t => t.CollectionAddressID)
                .Index(t => t.DeliveryAddressID);
            
            
            // The built-in service surcharges (IDs 1-12, which ServiceType and the timed delivery
            // checks name) and the countries (IDs 1-34, as CountryName), the same rows as
            // CreatePalSistWithSeedData, whose initializer MigrateDatabaseToLatestVersion replaces.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'A', N'ND', N'Next Day Standard')");
            // On a fresh table this row becomes ServiceSurchargeID 2, following the first insert
            // at 1, and the rest count up in order. Inserting, removing or reordering any of these
            // statements therefore shifts every later ID. The N prefix makes each literal Unicode,
            // to match the nvarchar columns that c.String creates on SQL Server. Every row sets
            // Region to 1 and leaves out the ID, letting the identity assign it.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'C', N'COND', N'Collection - Premium')");
            // Next Day AM takes ID 3; its ShortText of four characters is well inside the
            // ten-character limit.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'E', N'NDAM', N'Next Day AM')");
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'F', N'SAT', N'Saturday AM')");
            // The Timed Delivery row takes ID 5 on a fresh table; its Description, at under thirty
            // characters, fits the fifty-character column.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'H', N'TIMED', N'Timed Delivery (Pre-Booked)')");
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'I', N'RCC', N'Remote Contract Collection')");
            // ID 7, the last row with ServiceCode A and ServiceStatus 1.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'A', 1, N'Y', N'ND9A', N'Next Day 9am')");
            // First Economy row: ServiceCode changes to B and ServiceStatus to 2, and on a fresh
            // table it becomes ID 8.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'B', 2, N'B', N'ECON', N'Economy')");
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'B', 2, N'D', N'COEC', N'Collection - Economy')");
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'B', 2, N'J', N'ECAM', N'Economy AM')");
            // ECTIME is six characters, inside the ten that ShortText allows; this row takes ID
            // 11.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'B', 2, N'K', N'ECTIME', N'Economy Timed')");
            // Last surcharge row, ID 12. The Country inserts follow and number from 1 in their own
            // table.
            Sql("INSERT INTO [ServiceSurcharges] ([Region], [ServiceCode], [ServiceStatus], [SurchargeCode], [ShortText], [Description]) VALUES (1, N'B', 2, N'Z', N'SATEC', N'Saturday Economy AM')");
            // The Country rows use verbatim strings, so any backslash in a Mask is stored as
            // written rather than read as a C# escape. None of them sets RegEx, so that column is
            // null for every seeded country. Austria becomes CountryID 1, and each row after it
            // takes the next number.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Austria', N'AT', N'AUT', N'+43 0999 000000', N'+43')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Belgium', N'BE', N'BEL', N'+32 099 000000', N'+32')");
            // Bulgaria, ID 3. The backslash in its mask stays in the stored text, while
            // DefaultCode holds the plain prefix with no backslash.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Bulgaria', N'BG', N'BGR', N'+35\9 099 000000', N'+359')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Cyprus', N'CY', N'CYP', N'+357 009 000000', N'+357')");
            // Czech Republic, ID 5. Like Bulgaria before it and Germany, Greece, Italy, Lithuania
            // and Romania further down, its Mask keeps a backslash, which the verbatim string
            // passes through unchanged.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Czech Republic', N'CZ', N'CZE', N'+42\0 099 000000', N'+420')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Denmark', N'DK', N'DNK', N'+45 000000', N'+45')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Estonia', N'EE', N'EST', N'+372 099 000000', N'+372')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Finland', N'FI', N'FIN', N'+358 099 000000', N'+358')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'France', N'FR', N'FRA', N'+33 0 000000', N'+33')");
            // Germany, ID 10. Masks vary in length from country to country; the Mask column is
            // unbounded so any length fits, while ISO2 and ISO3 are held to two and three
            // characters.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Germany', N'DE', N'DEU', N'+4\9 0009 00009 099', N'+49')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Greece', N'GR', N'GRC', N'+3\0 0009 000000', N'+30')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Hungary', N'HU', N'HUN', N'+36 09 000000', N'+36')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Ireland', N'IE', N'IRL', N'+353 099 000000', N'+353')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Italy', N'IT', N'ITA', N'+3\9 099 000000', N'+39')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Latvia', N'LV', N'LVA', N'+371 099 000000', N'+371')");
            // Lithuania, ID 16; another mask that carries a backslash, while its three-digit
            // prefix is stored plainly in DefaultCode.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Lithuania', N'LT', N'LTU', N'+37\0 009 000000', N'+370')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Luxembourg', N'LU', N'LUX', N'+352 000000', N'+352')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Malta', N'MT', N'MLT', N'+356 000000', N'+356')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Netherlands', N'NL', N'NLD', N'+31 999 000000', N'+31')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Poland', N'PL', N'POL', N'+48 009 000000', N'+48')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Portugal', N'PT', N'PRT', N'+351 099 000000', N'+351')");
            // Romania, ID 22; the last of the seeded masks that contain a backslash.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Romania', N'RO', N'ROU', N'+4\0 0009 000000', N'+40')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Slovakia', N'SK', N'SVK', N'+421 09 000000', N'+421')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Slovenia', N'SI', N'SVN', N'+386 0 000000', N'+386')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Spain', N'ES', N'ESP', N'+34 009 000000', N'+34')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Sweden', N'SE', N'SWE', N'+46 009 000000', N'+46')");
            // Switzerland, ID 27. Its mask and those of the GB rows after it include a bracketed
            // (0). Like every mask here, it is stored only as text, and this migration checks
            // nothing against it.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Switzerland', N'CH', N'CHE', N'+41 (0) 0000 000000', N'+41')");
            // From here to the end, seven rows share ISO2 GB and ISO3 GBR and differ only in
            // Description, so a lookup by ISO code finds seven countries. Nothing in the table
            // makes the ISO columns unique. England takes ID 28, and the rows after it take 29 to
            // 34.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'England', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Scotland', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Wales', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Northern Ireland', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Isle of Man', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'Channel Islands', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
            // UK is the last seeded country and takes ID 34, which closes the range named above; a
            // row added after it would take 35 on a fresh table.
            Sql(@"INSERT INTO [Country] ([Description], [ISO2], [ISO3], [Mask], [DefaultCode]) VALUES (N'UK', N'GB', N'GBR', N'+44 (0) 0000 000000', N'+44')");
        }
        
        /// <summary>
        /// Names only the objects that Up created. The seeded rows need no separate statements,
        /// because they are dropped with their tables.
        /// </summary>
        public override void Down()
        {
            // Indexes go first: eight in all, one for each foreign-key column that Up indexed
            // across Company, Addresses, Manifests and Consignments. Each is identified by its
            // table and column list, so every pair must match exactly what Up passed to Index.
            DropIndex("Company", new[] { "CountryID" });
            DropIndex("Addresses", new[] { "CountryID" });
            DropIndex("Addresses", new[] { "AccountID" });
            // The AccountID index of Manifests goes here, ahead of the foreign key on that column
            // further down.
            DropIndex("Manifests", new[] { "AccountID" });
            // Consignments has four indexed key columns, and all four indexes are dropped before
            // any of its foreign keys.
            DropIndex("Consignments", new[] { "DeliveryAddressID" });
            DropIndex("Consignments", new[] { "CollectionAddressID" });
            DropIndex("Consignments", new[] { "ManifestID" });
            DropIndex("Consignments", new[] { "ServiceSurchargeID" });
            // Company and Addresses both point at Country, so both of these keys must be gone
            // before Country can be dropped.
            DropForeignKey("Company", "CountryID", "Country");
            // With Company's key to Country removed by the call before this one, this clears the
            // last key pointing at Country.
            DropForeignKey("Addresses", "CountryID", "Country");
            // Addresses and Manifests both point at Accounts; these two calls remove every key
            // into Accounts.
            DropForeignKey("Addresses", "AccountID", "Accounts");
            DropForeignKey("Manifests", "AccountID", "Accounts");
            // The collection and delivery keys of Consignments both point at Addresses. Each is
            // dropped by its own column name, and Addresses is free only once both are gone.
            DropForeignKey("Consignments", "DeliveryAddressID", "Addresses");
            DropForeignKey("Consignments", "CollectionAddressID", "Addresses");
            // Down undoes Up in reverse: indexes and foreign keys go before any table, so no table
            // is dropped while another table's key still points at it.
            DropForeignKey("Consignments", "ManifestID", "Manifests");
            // The eighth and last foreign key is removed here. No constraint then remains among
            // the seven tables, so each DropTable that follows succeeds on its own.
            DropForeignKey("Consignments", "ServiceSurchargeID", "ServiceSurcharges");
            // Company can go first because its only key, the one to Country, is already gone;
            // dropping a table also removes its primary key.
            DropTable("Company");
            // Country is dropped while Addresses still exists, which works only because the key
            // from Addresses to Country was removed above.
            DropTable("Country");
            // Addresses is dropped before Consignments even though Consignments pointed at it
            // twice; both of those keys went in the foreign-key pass.
            DropTable("Addresses");
            // Accounts goes before Manifests, which referred to it; that key was removed along
            // with the one from Addresses.
            DropTable("Accounts");
            DropTable("Manifests");
            // ServiceSurcharges goes together with its twelve seeded rows.
            DropTable("ServiceSurcharges");
            // Consignments is dropped last but holds keys to ServiceSurcharges, Manifests and
            // Addresses; this only works because those constraints were removed above, and putting
            // a DropTable before the DropForeignKey calls would fail.
            DropTable("Consignments");
        }
        
        /// <summary>
        /// These three members are explicit interface implementations, so the runner reads them
        /// only through IMigrationMetadata; they are not public members of the class.
        /// </summary>
        string IMigrationMetadata.Id
        {
            // The migration history records this id when Up runs and looks for it when deciding
            // what is still pending. Renaming it makes an applied database see this step as new
            // and try to create the tables again.
            get { return "201208171014123_InitialCreate"; }
        }
        
        /// <summary>
        /// Up therefore assumes that none of its seven tables exists yet, and every CreateTable
        /// runs against an empty schema.
        /// </summary>
        string IMigrationMetadata.Source
        {
            // No source model is given, so this step is diffed as the first one, from an empty
            // database.
            get { return null; }
        }
        
        /// <summary>
        /// The snapshot is stored inline here, while the later migration reads its Target from
        /// resources. It must be kept character for character, because the runner decodes it as it
        /// stands.
        /// </summary>
        string IMigrationMetadata.Target
        {
            // The compressed model snapshot that later migrations compare against to work out the
            // next schema change. It must match the model as it stood at this step; editing Up
            // without rebuilding this string leaves the next diff working from the wrong model.
            get { return "H4sIAAAAAAAEAO1d227kNhJ9X2D/odFPuwvE7ctMMAnsBI493jUyY3vdnuQxoLtpWxhdOpLasb9tH/aT9heW1IXiVWKJbKmN9IvhJqXDIlksVlHFqv/957/HP75E4eQZp1mQxCfTg7396QTHi2QZxI8n03X+8M2H6Y8//PUvxx+X0cvkl/q5Q/oceTPOTqZPeb76fjbLFk84QtleFCzSJEse8r1FEs3QMpkd7u9/mB3szzCBmBKsyeT4dh3nQYSLH+TnWRIv8Cpfo/BzssRhVpWTmnmBOrlCEc5WaIFPpj+jdJ3t3aBwHmT53jnKUfHndLHAWTadnIYBIkTNcfgApHD/O0rhlLVNWv9IqMxf715XuKDgZEoIzYLHOMJxzj9IHv0ZvwoFpOgmTVY4zV9v8YP6+uX5dDITIWYyBkPQv07pOplexvnR4XRytQ5DdB+SggcUZng6WX37/TxPUvxPHOMU5Xh5g/Icp2TyLpe46Fc1Pt+vvrUbou9m+4d0iGYojpMc5YQTlD5IFF+to3uc1qTO85Sw1XRyEbzg5SccP+ZPjNzP6KUuOSS89SUOCBOSd/J0jfnelb/bWyXThlO8rJsl7IHvCLdpBqkd52yd5WTyCBZhT2AnyL+OvbhKcpwN3uqn4CHPON46+BY8bL/i4PEpd8P4F4qX9ygMa5SfkiTEKAbj3KEgpF1yxbmMs7N1Shnh1a1jFCh5btbEOV4EESL9vEnJf5UU/jCdzBeIYupWdnsDF+tm1PqOPZWdLgj/XqM0b/rYD+Qch3TlOq9iglO+1y4v20F+urwaTxKQxonoz9EiH6PpW/z7GmfOK2iO0+dghMGjQvwm5Vr2vuIuM8JiOG82HMchmq/TxRNKH3H3Jt+O9xnFwQOZOjDOFXoOHosNvoPC6eQWh8WD2VOwKtWuPU5N+U194SJNotskFNUZ5bnf5gn5l85ZYvHwHf2b23ejHphO8psH9WTX9a3ksoegZJ4lYYgXpZ7VQSj/qJ7U5olWYrnHoOSSVRCQne21k9jmQT2pdX0roewhHZnHs0Z1b1XoFf7sodXrli1UtYcv/a3Q72/xY/GUyz5fdf2MSHjg5nDguDXUg076unbUednE9ejGoWs3npI0v8MvUO3gwNXOOsfZIg1WOccClk2/hzVtvZyZvO6xjPndErp87XfarVi2vcxyZ3a5S4kxhtNmjIY6D7jFC0zY1NmSGMciP0uilRf18mNExn9Oj64cgW4Q+fVrkn4tBvbZnTKyrz8kaZTdJY3C5YZ4mqbBM/JjQFZY7kakN0PhdLFI1jaHgPaaJlOsMn9Kca2ZtSrFtY5nS2rVdy2VDJQ91FAo1ynKpfKAk2JZU9BjI+JmF7oPWTPGVmxDPXQlD8eqKBq+UbL1Lb7SPxi8+7k3foOy7I8kXQ7e8MUah5zlv6njlzhbpyje4AHPlwyfZo1hfLpcpsW3JqAQN4u0EhDrRW9Vq5NpUpUicOV6nay1l2hVt/tItPLVXhKtefUNSLSKWkqpmz3Zd4eXl36S5XT9klEeWtuvmx663bFOyqmajuLXUbaXQrMfflMjyuzqKYmH7+8FRfhTfI6tBMqnIMYHYzZ+OGbjR2M2/m7Mxt8Pv6iTP6CHeT5kJ9nroDuUe7Nflqt0+M56OwX4Fd+PM1Ppq7+ThzZzHqD5ysa8STO2PxAp+tlKFntGJauqMpJV1zsdMdTt93JEY9MId0Kz5ICtUMj7f6LwsNDn19Bt0/VTEGkSulkeOTb5GWVfBx/aW/z4cXgV8Bw/oHWYD3BsBZABhdXRTwYUr/aTAezVNyADLqNVkuYXQYg/JQvug8Bw5tnLyAScX5+N2Pr8892NdGY2aNtfMsJxY5jltPHRDl+LxgnbuR0gUZR55u6G+xSkZO2Tgv7eHj5P4YefjTzFOP+En3EIP4vz8AkgxVGQ4Ww0AooTqvMgW4QoiMCuBx4GYHcQujsI3R2E7g5Cdwehu4PQ3UHo7iB06w5C204cqy1Vd+IoVWlc5sV6yInjaZYli6AgRvUTU692iB39GC8nkHse5fRJvmZk0tZhHqzCYEHoO5n+QxlPy2aYZ0TTjHo1RWzrQOwQaes6Lhl2clr4gZAmUbZAS3WSyXguxZLq8lgeoJDSmacoiHP1jCaIF8EKhYAeSRjak57uCwqUZta6XHOOVzimxzWA+fRHFmtdGuKuET2ecezbztXydwYThxk/OjRMxc457PnW6MTDodYfQLaNQw2028y+0csRxIuGKXEmYECu03/GUflDkfBeuE7eFwQ5XO0228p1Eu02k2788NWL66QpcSZgAK5TXKRNDGL2l244pPEEt2c8o5v1W5B3JuKHE3imaXkLEk97icBGnVOv2XrVFtULC90sPj4vtvXAhhvM9916a4PyPLmTMTBXcteobRhHd6faK2dqbmN3b/v7e3sHsoHXazTYPW0bUtVL215HQrnuvfFxEE1uM40G+5vvffmNHtRzvdX+FrQzA+3DaWeGKdk+7aw8dSm+0wQxTtl1nSK0GS2md7plFqGvzHGuvbjXHOPoFp7CbSKUbI7r8NQzkw7QWrrrwJqttQOk0lt0GExT7IJortioGLX46MBgK04zzFVNJ0IlCTQIVY2EwHGOdtI1AVa4V2wCsshsDjy3Y12UeVFZP8CTOg5Yw5my6BLHyWIMFd9Sddhaj4WsDoa4PnAM2DIyprMgHogtBm9jwNjXPAbabdDqmKL3GMh7n8Bp+vUGHwL1xrA6Bu0ms53RzBHPicSWUTCayZthBf397nZRojfh7I04V9GhmG02g+w4NnycpfbRMZkSEGPCdYQ05oPNcnQcoya8U/sI6c0LewPDdXQUk2JjYyN9vdMNS4u1YWVvCIOh1SWsDAwnIVt/R2QaLas7npWBfKuC45kh4u/xZ7RaBfEjFwG4KpnMy/C/Z9/M4XF9oxJjthBuL8v6N2spT1L0iKXaMlzBRZBmOY03fI/ox92zZaQ8Zqe/141p1Hh11mplsX6J/l++2BoNWVD/VfOnQrsgnaVPFP3G+kWlvj2hsZlRiFJzJBFqRREJtI5ibZXMnWbMOlwRD1aX2aN8rKMC8zCs0B5Higos9FCsAvSw9KkSOlgW2WNUkXt5jKrIHqMO3cuD1GX2KE3wXh6nKbVHasL38khNqT2SEMCXBxMqYHhlHF8ZrCy1RyoD9vIoZQlkvGnAXnGsaYk9AgvYy4OwQnscFrOXx2GFIJwy3JKEUxba44hhe3kwsQaEyBxrJTxWDqSvCq+rUFeV26OxELs8FCuESbgqZK4s3apiwDppnLyEhdIUg/snOIxoutrqUGJG5z9E8KhtHyioKiNto8qxobJ9K6euokpgpTCoRyL+tIauIyIL1aEbYpw5ruOV8oh1GZgPyzssGuLKCjhfV3FIdd2tqgCYYkBSAVOsAmA2gUYFvKYYIuG5i7milOcqtma9NecJ/taZ6fzEYn2ZX/Ur3TarkXMBQQX1rimGrOwqxqe4tKvCYTVxLmKnaP+wYoDV0gTtFOyWptgeSxO3k8fUVEP6rIbwlIw/pd4eXQjnycMKFWA8VccUKsbRcjgvHYEys/POaFKRHUD7E4qGM3YLmWh80+dAm9lf3mWhmyv9K8kdBGNCMcikJFG5GojAqC8vi3KiLoUYuUIoSNHaFapAJngd+FGywetieyxTiEce2PTM9ixHdmjtcT3qoj4WmJ3r0fSmcT02oR6F9WgKHmmBVQZi1KCVFZsVysZVxd9FFhYWXwHH04MBN3H1ZKPHsYZwBVhWgVgFUAnSKEAg6dhc0hVEY1MMkGb0+pggw2jBsEqmeCFWw+JVTS/EQyPiYU/EIyPiUU/Ed0bEdz0R3xsR34M4rbg5KjBZUQJZP+U1UHHplGWAPa281SlsYWXROIptcU1T/LJwDx6V0jlPGRi9z95oO7H5O27/T3laRKvPeIY3fY6z72MeIz8WMdUEVixKQAhHCgJIBpURz8RDFFoCOob8KO0gVRFkZLlgZOLIchVbtCI0gcocV4QW0WpFGN7s0GfUFWGIoNaGpUYjE3hRqQVoSUqYMUFhUmoBvCbGDxO4TawCHCbzUcGE42S+AobXRPqSAZsaGKLeAhZrgIhFTC4FrSiFIRVxuWSgohCgq+gDcwnKi/6RPucSplMJUM+lSFrCAEh1ABtKCZAl2FJKLdB24SNfKVYMX7mzIndW5M6K3FmROyvyz2RFih61RtdQwfu8hw+o8D7A25P6DZvdPDVe5uoAQg58lSN2/XU8jqje9BqvBnr2bW2llry7DIqrp5cZDR/FQkcBB0X2zHZitcaJvw+jNW/7YzPZXd+NyWq0zbCYfFfhDTBY54B0s5fi/y8/wuRoVcJ+M///yvdeuBRQjBZ18S9GKavuAcjO+OUjNOlb8hwsqSP+/DXLcVTy6fz38CwMCn+J+oHaD+Eu+YpjmmV2/8N0choGKCsvZYCuGbCw5Fm2DDWXDISQ7YYVYBu2vYURbEK3C6+XV1ADOi6dgdqh2XKFJMPxMyo+8SqZfYEBXmt//RJ1SUjN++R0lTz1RRr/FqGXvzuFRXVCqrz2S6QsQmFYzA84KGLptu8I03jtl0D3ARyj8dfvjyG46Tv2qfHSr7jId8LI0oHfeeSpDHIEYT78jjjMh99x3TEffk7wACFEz30P64133fcDx3z3+/M7c9v3QBHnuL8hhldCuTp0WXDt7s8mvGNrfxSt2q2Fs0sgo+hYlljWCWE6orJaqRjdPvbdekbHZPpWNmonfkcxp8lOoVVcDsD5H0Q/flcyRQ/+Ng0LTGjjzN/Wf7DipknEpUV+34FsvRAMAeasFoDZKb6b8Q1yZwTtGj5JnOe9V62d+eE7ag/+dGzOF7//hsU54fcH0Xjd9wfTedn3RxOc6x2nTnCs778fe1E0lOTa3ZTYZ0nXeaFbZkk3OZNaZEnX9si3zNHtNv1sZRT5ARId2z0Ayum6nMAkz/ZN6d6Nv/uGWjA5vtuuQPvFo3MZt1w85mPLzsWj1cZ9Lx7B8dxR/+shwDSsrqbE8qRGyBmvPMH6NNI1Saqc8ITEU24iTU4m5SaCmgRRW3K6qUvk5Avw0DfgkW/Ad74B3/thOi7ZkeO64hMYOUEJSYmckLwojVySIfcR4hMHeVQ+tyQj+Eb2z5YDhH5MwWXn9nN0wiff1iIeueTWduqskC/bCUmTAxuA99byWm+Ek035qN0UEEOOabfJ1uWNdkLU5IJ2xpPzOzsDejUC5TzMvc57xSzMvb7BtmVg9mSD+xkvbaZkN6PekP3YXeNXMxq7EbozyXYm2c4k25lkO5PsjZpknlKmqlkdSsKGT1yqDZ3dP7lPr4wyFgEJ+zgxTHqmuXpbyU1BSdfkr4bDpUDbBj5rCcgH8RHYKF+9tXRpkrEHy9e1JXxhjoEE+A61Ua6wvDIzMHt05o/bMccQzGF11WWbUs+yXDw8W9Rlg+xBoH3QFyMZIx8CXEVAjATa78ZOHmudpH105gFItTfLOiCptyWc053Ks0p4I+wfm8+yOSbnmMNKAT4Rboxzxk6Wbp8EdmzOYTmfBAos886+Ec4xB3wam3Oka6+cu6SYL0qePWMu165UruVl15Pp8j4hU16eUrXlQOtM9mqV61XXanduTrnpRo1SmmyqdE2Zc/rJTbD9XmmB1egaMOZTVPBrmazi1zVafGNSOZUVOlPN6lnAWx5aPfz2Jak1MbI+DYkqDAwmpCFigSKStyXRpryoxCwR29XtM785NKXFKMSe3q6Oe0yMud2d9pxVVxLnQrT/ts6CFsXoOaR7dhLACWOniJZ2tbYsowN20XN61n5dlHbktjyufhKwqoFWiP5L6Ayi8nsm0b6pQGAQNIhMXMriBrR+5jJ+SGodXKKofkT2bMQ5WtLYQWkePKBFTqppEKEgfpxOfkHhGlP/jXu8vIyv1/lqnZMu4+g+FAaDKvJt7RdZZkWaj68LB9LMRxcImQG9Dncd/7QOwiWj+0LztdgAQS2EyrGQzmVOHQwfXxnSlRJQ0ARUDR8zbO5wtAoJWHYdz9EzNtPWPYbiiB2fB+gxRRE/gmVJbVggerGyaYI0wL/RtEd+EnZdRi8//B83ODglh9AAAA=="; }
        }
    }
}
