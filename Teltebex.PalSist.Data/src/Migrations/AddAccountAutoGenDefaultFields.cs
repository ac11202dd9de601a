/*
 * Adds three non-nullable columns to the Accounts table and drops them on downgrade. Entity
 * Framework reads the explicit IMigrationMetadata members to order this migration by its Id and to
 * compare models against the stored Target snapshot.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddAccountAutoGenDefaultFields : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Loads the resource set that shares this class's full name; it holds the serialized model
        /// snapshot that Target returns.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAccountAutoGenDefaultFields));
        
        string IMigrationMetadata.Id
        {
            get { return "201307191123277_AddAccountAutoGenDefaultFields"; }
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
            AddColumn("dbo.Accounts", "AutoGenTrailerID", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "AutoGenNumber", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "DefaultServiceSurchargeID", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            // Columns are dropped in the reverse of the order in which Up added them.
            DropColumn("dbo.Accounts", "DefaultServiceSurchargeID");
            DropColumn("dbo.Accounts", "AutoGenNumber");
            DropColumn("dbo.Accounts", "AutoGenTrailerID");
        }
    }
}
