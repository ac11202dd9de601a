using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace Teltebex.PalSist.Data.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<Teltebex.PalSist.Data.DataAccess.PalSistContext>
    {
        public Configuration()
        {
            // Schema changes apply only through explicit code-based migrations; model drift
            // without one fails instead of altering.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Runs after each migration update; left empty, since InitialCreate adds the built-in rows.
        /// </summary>
        protected override void Seed(Teltebex.PalSist.Data.DataAccess.PalSistContext context)
        {
        }
    }
}
