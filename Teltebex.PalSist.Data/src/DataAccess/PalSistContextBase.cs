/*
 * Exposes one static PalSistContext, created at type initialization and shared by every caller.
 */
namespace Teltebex.PalSist.Data.DataAccess
{
    public class PalSistContextBase
    {
        private static PalSistContext _context = new PalSistContext();

        public static PalSistContext PalSistBaseContext
        {
            get { return _context; }
        }
    }
}
