/*
 * Adds one text column, DefaultService, to the Accounts table on upgrade and drops it on
 * downgrade, with the Id and Target snapshot supplied through the same metadata pattern as the
 * other migrations.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddAccountDefaultService : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAccountDefaultService));
        
        string IMigrationMetadata.Id
        {
            get { return "201307191149362_AddAccountDefaultService"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            // No length or nullability is given, so the column is nullable and unbounded, and
            // existing rows get null.
            AddColumn("dbo.Accounts", "DefaultService", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Accounts", "DefaultService");
        }
    }
}
