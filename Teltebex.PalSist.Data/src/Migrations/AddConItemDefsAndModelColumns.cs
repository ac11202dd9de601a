/*
 * Schema migration that adds the ConItemDefs table and two consignment columns, reshapes Pallets
 * and Users, and drops three account columns. Up keeps existing data through renames rather than
 * drop-and-add, and copies IsActive into IsDeleted before IsActive is removed. Down undoes each
 * step in reverse order and maps the flag back the other way. The Target model snapshot is read
 * from the resource set tied to this class.
 */
namespace Teltebex.PalSist.Data.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    /// <summary>
    /// Brings the schema to the model: the ConItemDefs table, the users' and pallets' columns as
    /// the entities name them, the consignments' delivery depot and date flag, and no account
    /// columns that nothing maps.
    /// </summary>
    public sealed class AddConItemDefsAndModelColumns : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Resolves resources by this class's type; Target is the one value read from it.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddConItemDefsAndModelColumns));
        
        /// <summary>
        /// The runner records this id in the migration history and orders migrations by it, so it
        /// must stay unchanged once the migration has been applied.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "202612141200000_AddConItemDefsAndModelColumns"; }
        }
        
        string IMigrationMetadata.Source
        {
            // No source model is given for this step.
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        public override void Up()
        {
            CreateTable(
                "dbo.ConItemDefs",
                c => new
                    {
                        ConItemDefID = c.Int(nullable: false, identity: true),
                        Description = c.String(maxLength: 50),
                        Weight = c.Double(nullable: false),
                        Length = c.Double(nullable: false),
                        Width = c.Double(nullable: false),
                        Height = c.Double(nullable: false),
                        IsEditable = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        ConItemDefType = c.Short(nullable: false),
                    })
                .PrimaryKey(t => t.ConItemDefID);
            
            AddColumn("dbo.Consignments", "DeliveryDepot", c => c.Short(nullable: false));
            AddColumn("dbo.Consignments", "SpecifyDelDate", c => c.Boolean(nullable: false));

            // Pallets count a quantity where the first table held a number; volume and PO number
            // give way to the loading metre and notes.
            RenameColumn("dbo.Pallets", "Number", "Quantity");
            // Existing Volume and PONumber values are lost; Down recreates both columns empty.
            DropColumn("dbo.Pallets", "Volume");
            DropColumn("dbo.Pallets", "PONumber");
            AddColumn("dbo.Pallets", "LoadingMetre", c => c.Double(nullable: false));
            AddColumn("dbo.Pallets", "Notes", c => c.String());

            // A user signs in with an email; an inactive user becomes a deleted one.
            RenameColumn("dbo.Users", "UserName", "Email");
            AddColumn("dbo.Users", "PasswordHint", c => c.String(maxLength: 20));
            // The explicit default of false makes every existing user live before the statement
            // after this one reads IsActive.
            AddColumn("dbo.Users", "IsDeleted", c => c.Boolean(nullable: false, defaultValue: false));
            // Runs before IsActive is dropped two steps later, so inactive users keep that state
            // as IsDeleted = 1; moving the drop above this statement would lose it.
            Sql("UPDATE [dbo].[Users] SET [IsDeleted] = 1 WHERE [IsActive] = 0");
            // MiddleName values are discarded; Down brings the column back without them.
            DropColumn("dbo.Users", "MiddleName");
            DropColumn("dbo.Users", "IsActive");

            // The values in these three account columns are lost; Down recreates the columns with
            // no data in them.
            DropColumn("dbo.Accounts", "DefaultService");
            DropColumn("dbo.Accounts", "Delta");
            DropColumn("dbo.Accounts", "DeltaCollection");
        }
        
        public override void Down()
        {
            AddColumn("dbo.Accounts", "DeltaCollection", c => c.Boolean(nullable: false));
            AddColumn("dbo.Accounts", "Delta", c => c.DateTime());
            AddColumn("dbo.Accounts", "DefaultService", c => c.String());
            AddColumn("dbo.Users", "IsActive", c => c.Boolean(nullable: false));
            AddColumn("dbo.Users", "MiddleName", c => c.String(maxLength: 20));
            // Rebuilds IsActive from IsDeleted while both columns exist: a deleted user gets 0 and
            // every other user gets 1. It must run before IsDeleted is dropped by the call after
            // it.
            Sql("UPDATE [dbo].[Users] SET [IsActive] = CASE WHEN [IsDeleted] = 1 THEN 0 ELSE 1 END");
            DropColumn("dbo.Users", "IsDeleted");
            DropColumn("dbo.Users", "PasswordHint");
            // Email turns back into UserName only after the columns added after that rename in Up
            // are gone, mirroring Up in reverse.
            RenameColumn("dbo.Users", "Email", "UserName");
            DropColumn("dbo.Pallets", "Notes");
            DropColumn("dbo.Pallets", "LoadingMetre");
            AddColumn("dbo.Pallets", "PONumber", c => c.String());
            AddColumn("dbo.Pallets", "Volume", c => c.Double(nullable: false));
            RenameColumn("dbo.Pallets", "Quantity", "Number");
            DropColumn("dbo.Consignments", "SpecifyDelDate");
            DropColumn("dbo.Consignments", "DeliveryDepot");
            // Any ConItemDefs rows are discarded along with the table.
            DropTable("dbo.ConItemDefs");
        }
    }
}
