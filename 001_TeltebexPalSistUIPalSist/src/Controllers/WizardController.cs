using System;
using System.IO;
using Teltebex.PalSist.UI.PalSist.Forms;

namespace Teltebex.PalSist.UI.PalSist.Controllers
{
    /// <summary>
    /// What the manifest and trailer wizards share: the launcher they run in, the report preview
    /// page and the document it shows, and the help page for the page on show.
    /// </summary>
    public abstract class WizardController
    {
        //stores form reference        
        protected MainLauncherForm _mainLauncherForm;

        public ReportPreviewPage reportPreviewPage;

        //stores the current saved document location
        protected string fileSaved;

        public string HelpFileToDisplay;

        #region report printing

        /// <summary>
        /// cleans up the html file created for Report preview.
        /// </summary>
        public void CleanUpReportHelper()
        {
            if (!string.IsNullOrEmpty(fileSaved))
            {
                if (File.Exists(fileSaved))
                {
                    try
                    {
                        File.Delete(fileSaved);
                        fileSaved = string.Empty;
                        reportPreviewPage.reportPreview.Source = null;
                    }
                    catch(Exception ex)
                    {
                        // A failed delete is rethrown as NotImplementedException carrying the
                        // message and the inner exception of the original, so callers that catch
                        // IOException or UnauthorizedAccessException will not see it; fileSaved
                        // stays set in that case.
                        throw new NotImplementedException(ex.Message, ex.InnerException);
                    }
                }
            }
        }
        #endregion
    }
}
