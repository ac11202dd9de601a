/*
 * Creates the Users table on upgrade and drops it on downgrade. Unlike the Pallets table it has no
 * foreign keys or indexes, so Down needs only a single DropTable.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddUserTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddUserTable));
        
        string IMigrationMetadata.Id
        {
            get { return "201310071336137_AddUserTable"; }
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
            CreateTable(
                "dbo.Users",
                c => new
                    {
                        UserID = c.Int(nullable: false, identity: true),
                        UserName = c.String(maxLength: 60),
                        LastName = c.String(maxLength: 20),
                        FirstName = c.String(maxLength: 20),
                        MiddleName = c.String(maxLength: 20),
                        Password = c.String(maxLength: 20),
                        IsActive = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.UserID);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.Users");
        }
    }
}
