/*
 * Adds two short prefix columns, TrailerIDPrefix and NumberPrefix, to Accounts and removes them on
 * downgrade. The numeric prefix of its Id places it before the migrations that add the
 * auto-generation and default service fields.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddAccountPrefixFields : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddAccountPrefixFields));
        
        string IMigrationMetadata.Id
        {
            get { return "201307181109551_AddAccountPrefixFields"; }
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
            // Both columns are nullable and capped at four characters, so a prefix such as "ABCD"
            // fits but a five-character value does not.
            AddColumn("dbo.Accounts", "TrailerIDPrefix", c => c.String(maxLength: 4));
            AddColumn("dbo.Accounts", "NumberPrefix", c => c.String(maxLength: 4));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Accounts", "NumberPrefix");
            DropColumn("dbo.Accounts", "TrailerIDPrefix");
        }
    }
}
