namespace Teltebex.PalSist.Business.Services
{
    using Teltebex.PalSist.Data.DataAccess;

    /// <summary>
    /// The context a service reads through. lazyLoading sets the context's lazy loading.
    /// </summary>
    public abstract class ServiceBase
    {
        protected PalSistContext dc;

        protected ServiceBase(bool lazyLoading)
        {
            dc = new PalSistContext();
            dc.Configuration.LazyLoadingEnabled = lazyLoading;
        }

        protected ServiceBase(PalSistContext palSistContext)
        {
            dc = palSistContext;
        }
    }
}
