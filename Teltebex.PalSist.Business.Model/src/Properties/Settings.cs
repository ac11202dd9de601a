/*
 * Exposes the program's per-user settings through one shared instance. Each typed property reads
 * and writes a slot of ApplicationSettingsBase under its own name and casts the stored object back
 * to its type. A setting that was never saved takes the value in its DefaultSettingValue
 * attribute, converted from that text to the property's type. Writes change only the in-memory
 * values until Save is called on the instance, after which user-scoped values are stored per user.
 */
using System.Configuration;

namespace Teltebex.PalSist.UI.PalSist.Properties
{
    /// <summary>
    /// The program's user settings. It lives in the model assembly because Consignment and
    /// ManifestCSVReport read PalletDistributor, and the program references the model.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialised. The field is built once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller shares this one object, so a value set in one place is seen everywhere at
        /// once.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }


        /// <summary>
        /// 0 selects the first CSV layout and weight limits, 1 Pall-Ex.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int PalletDistributor
        {
            // The string key must equal the property name, because the base class finds the
            // setting by it; a different key throws at run time.
            get { return (int)this["PalletDistributor"]; }
            // The value is boxed on write, and the getter's cast needs the stored object to be an
            // int. That holds as long as only this setter writes the key.
            set { this["PalletDistributor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HideInitialErrors
        {
            // The default text "False" is converted to a bool when nothing is saved; the same
            // happens for every bool setting below.
            get { return (bool)this["HideInitialErrors"]; }
            set { this["HideInitialErrors"] = value; }
        }

        /// <summary>
        /// The SQL Server instance the user chose; empty for the default one.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ServerName
        {
            // The cast to string succeeds for any saved text, including an empty one, so callers
            // get the text as stored without trimming.
            get { return (string)this["ServerName"]; }
            set { this["ServerName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double WindowScale
        {
            get { return (double)this["WindowScale"]; }
            set { this["WindowScale"] = value; }
        }

        /// <summary>
        /// 1 is 100%.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public decimal DefaultWindowScale
        {
            // The unboxing cast requires the stored object to be a decimal; the default text "1"
            // converts to 1m.
            get { return (decimal)this["DefaultWindowScale"]; }
            set { this["DefaultWindowScale"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ScaleWindowSizeChanges
        {
            get { return (bool)this["ScaleWindowSizeChanges"]; }
            set { this["ScaleWindowSizeChanges"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CancelExit
        {
            get { return (bool)this["CancelExit"]; }
            set { this["CancelExit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UserLoginModule
        {
            get { return (bool)this["UserLoginModule"]; }
            set { this["UserLoginModule"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LogoEmail
        {
            get { return (string)this["LogoEmail"]; }
            set { this["LogoEmail"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TrailerReceiptText
        {
            get { return (string)this["TrailerReceiptText"]; }
            set { this["TrailerReceiptText"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool PreviewReports
        {
            // It is separate from Wiz2PreviewReports, which has the same default, so changing one
            // leaves the other as it was.
            get { return (bool)this["PreviewReports"]; }
            set { this["PreviewReports"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UsePalletDefinitions
        {
            // UsePalletDefinitions and UseParcelDefinitions are stored separately, and nothing
            // here links them, so both or neither may be on.
            get { return (bool)this["UsePalletDefinitions"]; }
            set { this["UsePalletDefinitions"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseParcelDefinitions
        {
            get { return (bool)this["UseParcelDefinitions"]; }
            set { this["UseParcelDefinitions"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowSplashScreen
        {
            get { return (bool)this["ShowSplashScreen"]; }
            set { this["ShowSplashScreen"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowCombinedAddressField
        {
            get { return (bool)this["ShowCombinedAddressField"]; }
            set { this["ShowCombinedAddressField"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz1ClosePalSistWhenFinished
        {
            // The Wiz1, Wiz2 and Wiz3 groups each keep their own flags, so a setting with the same
            // suffix in two groups is two independent stored values.
            get { return (bool)this["Wiz1ClosePalSistWhenFinished"]; }
            set { this["Wiz1ClosePalSistWhenFinished"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz1EnablePartialManifestSaving
        {
            get { return (bool)this["Wiz1EnablePartialManifestSaving"]; }
            set { this["Wiz1EnablePartialManifestSaving"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz1RecieptDateInitiallyBlank
        {
            // The name is used as it stands. Renaming the property changes the key, and values
            // saved under the old name would then no longer be read.
            get { return (bool)this["Wiz1RecieptDateInitiallyBlank"]; }
            set { this["Wiz1RecieptDateInitiallyBlank"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz1RollKarteDossierNumber
        {
            get { return (bool)this["Wiz1RollKarteDossierNumber"]; }
            set { this["Wiz1RollKarteDossierNumber"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz2ClosePalSistWhenFinished
        {
            get { return (bool)this["Wiz2ClosePalSistWhenFinished"]; }
            set { this["Wiz2ClosePalSistWhenFinished"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz2EnablePartialManifestSaving
        {
            get { return (bool)this["Wiz2EnablePartialManifestSaving"]; }
            set { this["Wiz2EnablePartialManifestSaving"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Wiz2PreviewReports
        {
            get { return (bool)this["Wiz2PreviewReports"]; }
            set { this["Wiz2PreviewReports"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SelectFromReceiptDate
        {
            // It is independent of Wiz3SelectFromReceiptDate; each is read and written under its
            // own key.
            get { return (bool)this["SelectFromReceiptDate"]; }
            set { this["SelectFromReceiptDate"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz3ClosePalSistWhenFinished
        {
            get { return (bool)this["Wiz3ClosePalSistWhenFinished"]; }
            set { this["Wiz3ClosePalSistWhenFinished"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz3MultipleEmailAddresses
        {
            get { return (bool)this["Wiz3MultipleEmailAddresses"]; }
            set { this["Wiz3MultipleEmailAddresses"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wiz3SelectFromReceiptDate
        {
            get { return (bool)this["Wiz3SelectFromReceiptDate"]; }
            set { this["Wiz3SelectFromReceiptDate"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoImportCSV
        {
            get { return (bool)this["AutoImportCSV"]; }
            set { this["AutoImportCSV"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoLocalToWebSearch
        {
            get { return (bool)this["AutoLocalToWebSearch"]; }
            set { this["AutoLocalToWebSearch"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool RefreshPostcodeCredit
        {
            get { return (bool)this["RefreshPostcodeCredit"]; }
            set { this["RefreshPostcodeCredit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ShowAddressType
        {
            get { return (bool)this["ShowAddressType"]; }
            set { this["ShowAddressType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LoadingMetre
        {
            get { return (bool)this["LoadingMetre"]; }
            set { this["LoadingMetre"] = value; }
        }

        /// <summary>
        /// Base address of the address look-up web service (PostcodeAnywhereAddressService).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:8090/")]
        public string AddressLookupUrl
        {
            // It is stored as plain text, and nothing here checks that it forms a well-formed
            // address before callers use it.
            get { return (string)this["AddressLookupUrl"]; }
            set { this["AddressLookupUrl"] = value; }
        }
    }
}
