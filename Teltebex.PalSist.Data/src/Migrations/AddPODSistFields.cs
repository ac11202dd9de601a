namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddPODSistFields : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddPODSistFields));
        
        string IMigrationMetadata.Id
        {
            get { return "201406251419134_AddPODSistFields"; }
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
            AddColumn("dbo.Accounts", "TMSAPIKey", c => c.String());
            AddColumn("dbo.Accounts", "TMSAPIKeyVerified", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "PODDelivery", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "Tracking", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "PODTrackingEmail", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "PODSistEmail", c => c.String(maxLength: 60));
            AddColumn("dbo.Accounts", "Notes", c => c.String());
            AddColumn("dbo.Company", "TMSAPIKey", c => c.String());
            AddColumn("dbo.Company", "TMSAPIKeyVerified", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "UniqueConID", c => c.String());
            AddColumn("dbo.Consignments", "CleanPOD", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "ClausedPOD", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "OutForDelivery", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "BookedIn", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "PODCollected", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "TrackingCompleted", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "EmailSent", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Consignments", "EmailSent");
            DropColumn("dbo.Consignments", "TrackingCompleted");
            DropColumn("dbo.Consignments", "PODCollected");
            DropColumn("dbo.Consignments", "BookedIn");
            DropColumn("dbo.Consignments", "OutForDelivery");
            DropColumn("dbo.Consignments", "ClausedPOD");
            DropColumn("dbo.Consignments", "CleanPOD");
            DropColumn("dbo.Consignments", "UniqueConID");
            DropColumn("dbo.Company", "TMSAPIKeyVerified");
            DropColumn("dbo.Company", "TMSAPIKey");
            DropColumn("dbo.Accounts", "Notes");
            DropColumn("dbo.Accounts", "PODSistEmail");
            DropColumn("dbo.Accounts", "PODTrackingEmail");
            DropColumn("dbo.Accounts", "Tracking");
            DropColumn("dbo.Accounts", "PODDelivery");
            DropColumn("dbo.Accounts", "TMSAPIKeyVerified");
            DropColumn("dbo.Accounts", "TMSAPIKey");
        }
    }
}
