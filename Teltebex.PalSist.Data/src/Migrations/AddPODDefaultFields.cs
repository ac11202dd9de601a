using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
using Teltebex.PalSist.Business.Model;
    
namespace Teltebex.PalSist.Data.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed class AddPODDefaultFields : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddPODDefaultFields));

        string IMigrationMetadata.Id
        {
            get { return "201407091300208_AddPODDefaultFields"; }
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
            AddColumn("dbo.Accounts", "PODFolder", c => c.String());
            AddColumn("dbo.Accounts", "IncludeManifestFolder", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "IncludePODNotFound", c => c.Boolean(nullable: false));
            AddColumn("dbo.Company", "ServerDirectory", c => c.String());
            AddColumn("dbo.Company", "DeleteHistoryDays", c => c.Int(nullable: false));

            Sql("UPDATE [dbo].[Company] SET [ServerDirectory] = '" + Company.DefaultServerDirectory + "'");
        }
        
        public override void Down()
        {
            DropColumn("dbo.Company", "DeleteHistoryDays");
            DropColumn("dbo.Company", "ServerDirectory");
            DropColumn("dbo.Accounts", "IncludePODNotFound");
            DropColumn("dbo.Accounts", "IncludeManifestFolder");
            DropColumn("dbo.Accounts", "PODFolder");
        }
    }
}
