namespace Teltebex.PalSist.Data.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed class AddEntityFrameWork6_1Upgrade : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddEntityFrameWork6_1Upgrade));
        
        string IMigrationMetadata.Id
        {
            get { return "201405200724103_AddEntityFrameWork6_1Upgrade"; }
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
        }
        
        public override void Down()
        {
        }
    }
}
