using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
    
namespace Teltebex.PalSist.Data.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed class AddPODSistDeltaField : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddPODSistDeltaField));

        string IMigrationMetadata.Id
        {
            get { return "201408191139206_AddPODSistDeltaField"; }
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
            AddColumn("dbo.Accounts", "Delta", c => c.DateTime());
            AddColumn("dbo.Accounts", "DeltaCollection", c => c.Boolean(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Accounts", "DeltaCollection");
            DropColumn("dbo.Accounts", "Delta");
        }
    }
}
