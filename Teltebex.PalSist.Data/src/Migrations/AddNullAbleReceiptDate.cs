/*
 * Lets Manifests.Receipt hold null when applied and requires it again when reverted. The model
 * snapshot comes from resources keyed by this type.
 */
namespace Teltebex.PalSist.Data.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddNullAbleReceiptDate : DbMigration, IMigrationMetadata {
        public override void Up() {
            AlterColumn("dbo.Manifests", "Receipt", c => c.DateTime());
        }
        
        public override void Down() {
            // Rolling back works only once no row still has a null Receipt.
            AlterColumn("dbo.Manifests", "Receipt", c => c.DateTime(nullable: false));
        }
        
        string IMigrationMetadata.Id {
            get { return "201304101408023_AddNullAbleReceiptDate"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
        
        /// <summary>
        /// ResourceManager finds the resource set by this type's full name.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddNullAbleReceiptDate));
    }
}
