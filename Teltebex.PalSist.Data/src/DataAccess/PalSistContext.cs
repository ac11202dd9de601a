/*
 * Defines the Entity Framework code-first context: its entity sets, the column mapping for
 * consignment addresses, and an initializer that fills the service-surcharge and country lookup
 * tables. Connections come from CustomConnectionFactory through the PalSistDbConfiguration
 * attribute, so the context name becomes the database name. The static constructor registers
 * database initializers once, before the first context instance is used.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.Data.Migrations;

namespace Teltebex.PalSist.Data.DataAccess
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;

    /// <summary>
    /// Seeds only when it has just created the database; an existing database never receives these
    /// rows from this class.
    /// </summary>
    public class CreatePalSistWithSeedData : CreateDatabaseIfNotExists<PalSistContext>
    {
        /// <summary>
        /// Entities are only added here; the base initializer saves the changes after Seed returns,
        /// so all rows are written together.
        /// </summary>
        protected override void Seed(PalSistContext context)
        {
                // Service code A rows are all marked not available. SurchargeCode is unique across
                // all rows, and ShortText abbreviates Description.
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable,  SurchargeCode = "A", ShortText = "ND", Description = "Next Day Standard"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "C", ShortText = "COND", Description = "Collection - Premium"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "E", ShortText = "NDAM", Description = "Next Day AM"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "F", ShortText = "SAT", Description = "Saturday AM"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "H", ShortText = "TIMED", Description = "Timed Delivery (Pre-Booked)"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "I", ShortText = "RCC", Description = "Remote Contract Collection"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "A", ServiceStatus = (short)ServiceStatus.NotAvailable, SurchargeCode = "Y", ShortText = "ND9A", Description = "Next Day 9am"});
                // Service code B rows use another ServiceStatus member; the enum is cast to short
                // because that is the property's type.
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "B", ServiceStatus = (short)ServiceStatus.TNT, SurchargeCode = "B", ShortText = "ECON", Description = "Economy"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "B", ServiceStatus = (short)ServiceStatus.TNT, SurchargeCode = "D", ShortText = "COEC", Description = "Collection - Economy"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "B", ServiceStatus = (short)ServiceStatus.TNT, SurchargeCode = "J", ShortText = "ECAM", Description = "Economy AM"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "B", ServiceStatus = (short)ServiceStatus.TNT, SurchargeCode = "K", ShortText = "ECTIME", Description = "Economy Timed"});
                context.ServiceSurcharges.Add(new ServiceSurcharge { Region = 1, ServiceCode = "B", ServiceStatus = (short)ServiceStatus.TNT, SurchargeCode = "Z", ShortText = "SATEC", Description = "Saturday Economy AM"});

                // IDs 1–34 are given explicitly. In each Mask, a backslash comes before every 0 or
                // 9 inside the dialling-code prefix, keeping those digits apart from the unescaped
                // 0 and 9 characters that follow.
                context.Country.Add(new Country {CountryID = 1,  Description = "Austria",         ISO2 = "AT",  ISO3 = "AUT",  Mask = "+43 0999 000000",         DefaultCode = "+43"});
                context.Country.Add(new Country {CountryID = 2,  Description = "Belgium",         ISO2 = "BE",  ISO3 = "BEL",  Mask = "+32 099 000000",          DefaultCode = "+32" });
                context.Country.Add(new Country {CountryID = 3,  Description = "Bulgaria",         ISO2 = "BG",  ISO3 = "BGR",  Mask = "+35\\9 099 000000",        DefaultCode = "+359"});
                context.Country.Add(new Country {CountryID = 4,  Description = "Cyprus",         ISO2 = "CY",  ISO3 = "CYP",  Mask = "+357 009 000000",         DefaultCode = "+357"});
                context.Country.Add(new Country {CountryID = 5,  Description = "Czech Republic",         ISO2 = "CZ",  ISO3 = "CZE",  Mask = "+42\\0 099 000000",       DefaultCode = "+420"});
                context.Country.Add(new Country {CountryID = 6,  Description = "Denmark",         ISO2 = "DK",  ISO3 = "DNK",  Mask = "+45 000000",              DefaultCode = "+45"});
                context.Country.Add(new Country {CountryID = 7,  Description = "Estonia",         ISO2 = "EE",  ISO3 = "EST",  Mask = "+372 099 000000",         DefaultCode = "+372"});
                context.Country.Add(new Country {CountryID = 8,  Description = "Finland",         ISO2 = "FI",  ISO3 = "FIN",  Mask = "+358 099 000000",         DefaultCode = "+358"});
                context.Country.Add(new Country {CountryID = 9,  Description = "France",         ISO2 = "FR",  ISO3 = "FRA",  Mask = "+33 0 000000",            DefaultCode = "+33"});
                // Example: "+4\\9" is the string +4\9, escaping the 9 of +49, while "0009 00009
                // 099" after it carries no escapes.
                context.Country.Add(new Country {CountryID = 10, Description = "Germany",         ISO2 = "DE",  ISO3 = "DEU",  Mask = "+4\\9 0009 00009 099",    DefaultCode = "+49"});
                context.Country.Add(new Country {CountryID = 11, Description = "Greece",         ISO2 = "GR",  ISO3 = "GRC",  Mask = "+3\\0 0009 000000",       DefaultCode = "+30"});
                context.Country.Add(new Country {CountryID = 12, Description = "Hungary",         ISO2 = "HU",  ISO3 = "HUN",  Mask = "+36 09 000000",           DefaultCode = "+36"});
                context.Country.Add(new Country {CountryID = 13, Description = "Ireland",         ISO2 = "IE",  ISO3 = "IRL",  Mask = "+353 099 000000",         DefaultCode = "+353"});
                context.Country.Add(new Country {CountryID = 14, Description = "Italy",         ISO2 = "IT",  ISO3 = "ITA",  Mask = "+3\\9 099 000000",        DefaultCode = "+39"});
                context.Country.Add(new Country {CountryID = 15, Description = "Latvia",         ISO2 = "LV",  ISO3 = "LVA",  Mask = "+371 099 000000",         DefaultCode = "+371"});
                context.Country.Add(new Country {CountryID = 16, Description = "Lithuania",         ISO2 = "LT",  ISO3 = "LTU",  Mask = "+37\\0 009 000000",       DefaultCode = "+370"});
                context.Country.Add(new Country {CountryID = 17, Description = "Luxembourg",         ISO2 = "LU",  ISO3 = "LUX",  Mask = "+352 000000",             DefaultCode = "+352"});
                context.Country.Add(new Country {CountryID = 18, Description = "Malta",         ISO2 = "MT",  ISO3 = "MLT",  Mask = "+356 000000",             DefaultCode = "+356"});
                context.Country.Add(new Country {CountryID = 19, Description = "Netherlands",         ISO2 = "NL",  ISO3 = "NLD",  Mask = "+31 999 000000",          DefaultCode = "+31"});
                context.Country.Add(new Country {CountryID = 20, Description = "Poland",         ISO2 = "PL",  ISO3 = "POL",  Mask = "+48 009 000000",          DefaultCode = "+48"});
                context.Country.Add(new Country {CountryID = 21, Description = "Portugal",         ISO2 = "PT",  ISO3 = "PRT",  Mask = "+351 099 000000",         DefaultCode = "+351"});
                context.Country.Add(new Country {CountryID = 22, Description = "Romania",         ISO2 = "RO",  ISO3 = "ROU",  Mask = "+4\\0 0009 000000",       DefaultCode = "+40"});
                context.Country.Add(new Country {CountryID = 23, Description = "Slovakia",         ISO2 = "SK",  ISO3 = "SVK",  Mask = "+421 09 000000",          DefaultCode = "+421"});
                context.Country.Add(new Country {CountryID = 24, Description = "Slovenia",         ISO2 = "SI",  ISO3 = "SVN",  Mask = "+386 0 000000",           DefaultCode = "+386"});
                context.Country.Add(new Country {CountryID = 25, Description = "Spain",         ISO2 = "ES",  ISO3 = "ESP",  Mask = "+34 009 000000",          DefaultCode = "+34"});
                context.Country.Add(new Country {CountryID = 26, Description = "Sweden",         ISO2 = "SE",  ISO3 = "SWE",  Mask = "+46 009 000000",          DefaultCode = "+46"});
                context.Country.Add(new Country {CountryID = 27, Description = "Switzerland",         ISO2 = "CH",  ISO3 = "CHE",  Mask = "+41 (0) 0000 000000",     DefaultCode = "+41"});
                // Rows 28–34 all share GB/GBR and +44, so ISO codes are not unique in this table
                // and a lookup by ISO2 can return several rows.
                context.Country.Add(new Country {CountryID = 28, Description = "England",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 29, Description = "Scotland",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 30, Description = "Wales",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 31, Description = "Northern Ireland",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 32, Description = "Isle of Man",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 33, Description = "Channel Islands",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});
                context.Country.Add(new Country {CountryID = 34, Description = "UK",         ISO2 = "GB",  ISO3 = "GBR",  Mask = "+44 (0) 0000 000000",     DefaultCode = "+44"});

                base.Seed(context);
        }
    }
 
    /// <summary>
    /// Makes EF use PalSistDbConfiguration for this context, which routes every connection through
    /// CustomConnectionFactory.
    /// </summary>
    [DbConfigurationType(typeof(PalSistDbConfiguration))]
    public class PalSistContext : DbContext
    {
        static PalSistContext()
        {
            Database.SetInitializer(new CreatePalSistWithSeedData());

            // Applies any pending migrations from Configuration when the context first touches the
            // database.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<PalSistContext, Configuration>());
        }

        public DbSet<Consignment> Consignments { get; set; }

        public DbSet<ServiceSurcharge> ServiceSurcharges { get; set; }
        
        public DbSet<Account> Accounts { get; set; }

        public DbSet<Manifest> Manifests { get; set; }

        public DbSet<Address> Addresses { get; set; }

        public DbSet<Company> Company { get; set; }

        public DbSet<Country> Country { get; set; }

        public DbSet<Pallet> Pallets { get; set; }
        
        public DbSet<User> Users { get; set; } 

        public DbSet<ConItemDef> ConItemDefs { get; set; }

        /// <summary>
        /// Removing this convention stops EF from generating indexes on foreign-key columns when it
        /// builds the schema.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)        // Don't create index on FK's
        {
            modelBuilder.Conventions.Remove<ForeignKeyIndexConvention>();

            // Independent association: Consignment has no foreign-key property, Address has no
            // back-collection, and the column is named CollectionAddressID explicitly.
            modelBuilder.Entity<Consignment>()
                .HasOptional(c => c.Collection)
                .WithMany()
                .Map(c => { c.MapKey("CollectionAddressID"); });

            // The second link to the same Address type gets its own column, DeliveryAddressID, so
            // collection and delivery are stored separately.
            modelBuilder.Entity<Consignment>()
            .HasOptional(c => c.Delivery)
            .WithMany()
            .Map(c => { c.MapKey("DeliveryAddressID"); });
        }
    }
}
