/*
 * Creates the Pallets table, where each row is a pallet tied to one consignment, and drops it on
 * downgrade. Up declares the columns, primary key, foreign key and index in one fluent chain, and
 * Down removes them in reverse order.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddPalletTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddPalletTable));
        
        string IMigrationMetadata.Id
        {
            get { return "201305141116109_AddPalletTable"; }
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
                "dbo.Pallets",
                c => new
                    {
                        PalletID = c.Int(nullable: false, identity: true),
                        Number = c.Short(nullable: false),
                        Weight = c.Double(nullable: false),
                        Length = c.Double(nullable: false),
                        Width = c.Double(nullable: false),
                        Height = c.Double(nullable: false),
                        Volume = c.Double(nullable: false),
                        PONumber = c.String(),
                        ConsignmentID = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.PalletID)
                .ForeignKey("dbo.Consignments", t => t.ConsignmentID, cascadeDelete: true)
                .Index(t => t.ConsignmentID);
            
        }
        
        public override void Down()
        {
            DropIndex("dbo.Pallets", new[] { "ConsignmentID" });
            DropForeignKey("dbo.Pallets", "ConsignmentID", "dbo.Consignments");
            DropTable("dbo.Pallets");
        }
    }
}
