namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    using System.Linq;
    using System.Windows.Controls;
    using Teltebex.PalSist.Business.Model;

    /// <summary>
    /// The consignment's collection address: the account's own address, or one found with the
    /// search facility. The manifest wizard holds one page for each.
    /// </summary>
    public partial class CollectionAddressWizardPage : Page
    {
        public CollectionAddressWizardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets page up for the consignment's collection address. With useAccountAddress the
        /// account's own address is collected from and shown unchanged; otherwise the
        /// consignment's collection address is entered or searched for.
        /// </summary>
        public static void manifestWizardPage4_CheckBox(bool useAccountAddress, CollectionAddressWizardPage page, Manifest manifest, Consignment consignment)
        {
            Account account = manifest.Account;
            page.addresses.Account = account;

            Address accountAddress = useAccountAddress && account != null && account.Addresses != null
                ? account.Addresses.FirstOrDefault(a => a.AddressType == (short)AddressType.AccountAddress && !a.IsDeleted)
                : null;

            if (accountAddress != null)
            {
                page.addresses.AddressType = AddressType.AccountAddress;
                consignment.Collection = accountAddress;
                page.addresses.HideSearch();
                page.addresses.EditAddress(false);
                page.addresses.EditContact(false);
            }
            else
            {
                page.addresses.AddressType = AddressType.CollectionAddress;
                if (consignment.Collection == null || consignment.Collection.AddressType == (short)AddressType.AccountAddress)
                    consignment.Collection = new Address();
                consignment.Collection.AccountID = account == null ? 0 : account.AccountID;
                consignment.Collection.AddressType = (short)AddressType.CollectionAddress;
                page.addresses.ShowSearch();
                page.addresses.EditContact(true);
            }

            // The tag tells the country list's handler that the address is being set, not chosen.
            page.addresses.cboCountryList.Tag = "NoChange";
            page.addresses.DataContext = consignment.Collection;
            page.addresses.cboCountryList.Tag = null;
        }
    }
}
