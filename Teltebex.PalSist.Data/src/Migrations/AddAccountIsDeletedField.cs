/*
 * Entity Framework migration that adds a non-nullable IsDeleted flag to dbo.Accounts; Down drops
 * it, losing every stored value.
 */
namespace Teltebex.PalSist.Data.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddAccountIsDeletedField : DbMigration, IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAccountIsDeletedField));
        
        string IMigrationMetadata.Id {
            // Migrations orders and records applied migrations by this Id, whose prefix is a
            // timestamp.
            get { return "201403070953204_AddAccountIsDeletedField"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }

        public override void Up() {
            // The default lets a non-nullable column be added to a table that already has rows.
            AddColumn("dbo.Accounts", "IsDeleted", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down() {
            DropColumn("dbo.Accounts", "IsDeleted");
        }
    }
}
