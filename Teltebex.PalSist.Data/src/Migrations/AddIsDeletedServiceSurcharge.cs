/*
 * Makes the ServiceSurcharges table gain a required IsDeleted flag when applied and lose it when
 * reverted; Entity Framework's migrator reads the IMigrationMetadata members to identify this
 * step.
 */
namespace Teltebex.PalSist.Data.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddIsDeletedServiceSurcharge : DbMigration, IMigrationMetadata {
        public override void Up() {
            // The false default gives rows that already exist a value, so the NOT NULL column can
            // be added.
            AddColumn("dbo.ServiceSurcharges", "IsDeleted", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down() {
            DropColumn("dbo.ServiceSurcharges", "IsDeleted");
        }
        
        string IMigrationMetadata.Id {
            get { return "201305101027256_AddIsDeletedServiceSurcharge"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            // The model snapshot is read from the resources tied to this type.
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddIsDeletedServiceSurcharge));
    }
}
