/*
 * Code-based EF configuration that makes CustomConnectionFactory the default connection factory
 * for contexts.
 */
namespace Teltebex.PalSist.Data.DataAccess
{
    using System.Data.Entity;

    public class PalSistDbConfiguration : DbConfiguration
    {
        public PalSistDbConfiguration()
        {
            SetDefaultConnectionFactory(new CustomConnectionFactory());
        }
    }
}
