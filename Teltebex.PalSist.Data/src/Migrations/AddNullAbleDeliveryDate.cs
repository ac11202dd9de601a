/*
 * Loosens Consignments.DelDate to allow null when applied and makes it required again when
 * reverted. The metadata members give the migrator this step's Id and the stored model snapshot.
 */
namespace Teltebex.PalSist.Data.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddNullAbleDeliveryDate : DbMigration, IMigrationMetadata {
        public override void Up() {
            AlterColumn("dbo.Consignments", "DelDate", c => c.DateTime());
        }
        
        public override void Down() {
            // Reverting needs every row to hold a DelDate, since the column becomes NOT NULL
            // again.
            AlterColumn("dbo.Consignments", "DelDate", c => c.DateTime(nullable: false));
        }
        
        string IMigrationMetadata.Id {
            // The leading digits of the Id set this migration's place in the sequence.
            get { return "201304110829011_AddNullAbleDeliveryDate"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddNullAbleDeliveryDate));
    }
}
