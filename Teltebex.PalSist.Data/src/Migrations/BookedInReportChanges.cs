using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
    
namespace Teltebex.PalSist.Data.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed class BookedInReportChanges : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(BookedInReportChanges));

        string IMigrationMetadata.Id
        {
            get { return "201412271504429_BookedInReportChanges"; }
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
            AddColumn("dbo.Accounts", "FTPFileProtocol", c => c.Short(nullable: false));
            AddColumn("dbo.Accounts", "FTPEncryption", c => c.Short(nullable: false));
            AddColumn("dbo.Accounts", "FTPPortNumber", c => c.Int(nullable: false, defaultValue: 21));
            AddColumn("dbo.Accounts", "FTPHostName", c => c.String());
            AddColumn("dbo.Accounts", "FTPUserName", c => c.String());
            AddColumn("dbo.Accounts", "FTPPassword", c => c.String());
            AddColumn("dbo.Accounts", "FTPVerified", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "FTPUpload", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "CCTrackingEmail", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "BookedInWithEnable", c => c.Boolean(nullable: false));
            AddColumn("dbo.Consignments", "BookedInWith", c => c.String());
            AddColumn("dbo.Manifests", "RollKarteDossierNumber", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Manifests", "RollKarteDossierNumber");
            DropColumn("dbo.Consignments", "BookedInWith");
            DropColumn("dbo.Accounts", "BookedInWithEnable");
            DropColumn("dbo.Accounts", "CCTrackingEmail");
            DropColumn("dbo.Accounts", "FTPUpload");
            DropColumn("dbo.Accounts", "FTPVerified");
            DropColumn("dbo.Accounts", "FTPPassword");
            DropColumn("dbo.Accounts", "FTPUserName");
            DropColumn("dbo.Accounts", "FTPHostName");
            DropColumn("dbo.Accounts", "FTPPortNumber");
            DropColumn("dbo.Accounts", "FTPEncryption");
            DropColumn("dbo.Accounts", "FTPFileProtocol");
        }
    }
}
