using System.Windows.Controls;
using System.Windows.Data;
using Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// The pallets of a consignment: the grid shows the view in its DataContext; a pallet being
    /// added is marked IsNew until it is committed.
    /// </summary>
    public partial class PalletDetails : UserControl
    {
        public PalletDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// True while a row of the grid is being edited.
        /// </summary>
        public bool IsEditingRow { get; private set; }

        /// <summary>
        /// Starts a new pallet of the consignment and makes it the current row.
        /// </summary>
        public void AddPallet(Consignment consignment)
        {
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(dataGridPalletDetails.ItemsSource);
            if (view.IsEditingItem)
                view.CommitEdit();
            if (view.IsAddingNew)
                return;

            var pallet = (Pallet)view.AddNewItem(new Pallet { Consignment = consignment, IsNew = true });
            view.MoveCurrentTo(pallet);
            dataGridPalletDetails.ScrollIntoView(pallet);
        }

        /// <summary>
        /// Back to adding pallets to the consignment of the page that holds the grid, while that
        /// page is shown.
        /// </summary>
        public void BackintoAddMode()
        {
            var page = VisualTreeHelpers.FindAncestor<Page>(this);
            var consignment = page == null || !page.IsLoaded ? null : page.DataContext as Consignment;
            if (consignment != null)
                AddPallet(consignment);
        }

        private void dataGridPalletDetails_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            IsEditingRow = true;
        }

        private void dataGridPalletDetails_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            IsEditingRow = false;
        }
    }
}
