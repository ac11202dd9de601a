namespace Teltebex.PalSist.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.2-31219")]
    public sealed class AddDepotHubNumberFields : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddDepotHubNumberFields));

        public override void Up()
        {
            AddColumn("dbo.Accounts", "DepotNumber", c => c.Short(nullable: false));
            AddColumn("dbo.Accounts", "HubNumber", c => c.Short(nullable: false));
            AddColumn("dbo.Consignments", "HubNumber", c => c.Short(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Consignments", "HubNumber");
            DropColumn("dbo.Accounts", "HubNumber");
            DropColumn("dbo.Accounts", "DepotNumber");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201502231626360_AddDepotHubNumberFields"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
