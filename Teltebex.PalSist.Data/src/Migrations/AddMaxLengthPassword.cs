/*
 * Entity Framework migration that lifts the 20-character limit on dbo.Users.Password, leaving it
 * an unbounded string; Down restores the limit.
 */
namespace Teltebex.PalSist.Data.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed class AddMaxLengthPassword : DbMigration, IMigrationMetadata {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddMaxLengthPassword));
        
        string IMigrationMetadata.Id {
            get { return "201310091519028_AddMaxLengthPassword"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            // Reads the stored model snapshot from this class's resource file under the key
            // "Target".
            get { return Resources.GetString("Target"); }
        }

        public override void Up() {
            AlterColumn("dbo.Users", "Password", c => c.String());
        }
        
        public override void Down() {
            // Reverting can fail if any stored password is longer than 20 characters.
            AlterColumn("dbo.Users", "Password", c => c.String(maxLength: 20));
        }
    }
}
