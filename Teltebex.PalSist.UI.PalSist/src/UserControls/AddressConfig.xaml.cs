/*
 * Looks up an address by postcode or street, either in stored local addresses or through a web
 * address service, and fills the control's bound text boxes, with manual entry as a fallback.
 * Typing in postcodeKey clears the form and filters a saved search history. Return or the search
 * button fills dgPostcodeList, and picking a row loads the address, sometimes through a building
 * list while the parent list waits in dgPostcodeList_Store. Field writes are pushed to their
 * binding sources at once. When cboCountryList.Tag is set to NoChange, a country sync does not
 * reset the form. The credit balance loads on a background thread.
 */
namespace Teltebex.PalSist.UI.PalSist.UserControls
{
	using global::System;
	using global::System.Windows;
	using global::System.Windows.Controls;
	using global::System.Windows.Data;
	using global::System.Windows.Documents;
	using global::System.Windows.Input;
	using global::System.Windows.Media;
	using global::System.Windows.Media.Animation;
	using global::System.Windows.Shapes;
	using global::System.ComponentModel;
	using global::System.Collections.ObjectModel;
	using global::System.Xml;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using global::System.Media;
	using global::System.Xml.Serialization;
	using global::System.Windows.Threading;
	using global::System.Threading;
	using global::System.Runtime.InteropServices;
	using global::System.Diagnostics;
	using global::System.Windows.Media.Imaging;
	using global::System.IO;
	using global::System.Globalization;
	using global::Teltebex.PalSist.Business.Model;
	using global::Teltebex.PalSist.Business.Services;
	using global::System.Data;
	using global::System.IO.Compression;
	using global::Microsoft.VisualBasic;
	using global::System.Windows.Controls.Primitives;
	using global::System.Windows.Navigation;
	using global::System.Xaml;
	using global::Xceed.Wpf.Toolkit;
	using global::Teltebex.PalSist.UI.PalSist.CustomClasses;
	using global::Teltebex.PalSist.UI.PalSist.Validation;
	using global::Teltebex.PalSist.UI.PalSist.Properties;
	using global::System.Reflection;
	
	
	public partial class AddressConfig : UserControl
	{
		
		/// <summary>
		/// One service instance, created in the constructor after the design-mode return and reused
		/// for every web lookup, building list and credit query. CheckCreditBalance calls it from
		/// creditThread, while the search handlers call it on the UI thread.
		/// </summary>
		Teltebex.PalSist.Business.Services.PostcodeAnywhereAddressService UserControlPostcodeAnywhereAddressService;
		
		/// <summary>
		/// Passed only by manualEntry_Checked when it retrieves the first grid row; every other
		/// service call passes premisesLevelKey. Both keys are read from App.Company, or set to
		/// fixed literal strings when App.Company is null.
		/// </summary>
		private string streetLevelKey;
		
		private string premisesLevelKey;
		
		/// <summary>
		/// One-shot timer for the grid's type-ahead buffer, which is kept in dgPostcodeList.Tag. It
		/// starts only when the buffer is empty, so the 3000 ms window counts from the first typed
		/// character, not the latest. Typing 1 and then 2 a second later gives 12, and at three
		/// seconds the tick empties the buffer so the next key starts afresh.
		/// </summary>
		private DispatcherTimer _postcodeKeyTimer;

		/// <summary>
		/// Static, and replaced by a new thread each time UserControl_Loaded runs with a country
		/// selected.
		/// </summary>
		private static Thread creditThread;

		#region AutoComplete
		/// <summary>
		/// History file in a PalSist subfolder under the local application data folder. It is
		/// static, like entries, so every instance of the control reads and writes the same
		/// history.
		/// </summary>
		static string file = System.IO.Path.Combine(
			System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PalSist"),
			@"postcodeKeyAutoComplete.xml");

		/// <summary>
		/// One remembered search key in the postcode-key history, written to and read from the
		/// history file by XmlSerializer. CountryID holds either the selected country's ID or 28
		/// for the group of IDs from 28 up. Street separates street keys from postcode keys.
		/// CollectionViewSource_Filter and postcodeKey_save both match on these three values.
		/// </summary>
		public class AutoCompleteEntry
        {
			string displayString;

            public string DisplayString
            {
                get { return displayString; }
                set
                {
					 displayString = value;					
                }
            }

			public int CountryID { get; set; }
			
			public bool Street { get; set; }
        }
		#endregion 
		
		/// <summary>
		/// Parent list saved by Buildings_Fill while the grid shows a building list of IntList
		/// rows; a non-null value means a building list is on screen. dgPostcodeList_Select,
		/// manualEntry_Checked and postcodeKey_TextChanged put it back into the grid with its saved
		/// index, then set this to null.
		/// </summary>
		private List<AddressFind> dgPostcodeList_Store;
		
		private int dgPostcodeList_StoreSelectedIndex;
		
		/// <summary>
		/// Set to false in the constructor and passed through to every service call.
		/// </summary>
		private bool debugMode;
		
		/// <summary>
		/// Together with Account, restricts LocalSearch to addresses of this account and this type.
		/// While Account is null, LocalSearch finds nothing.
		/// </summary>
		public Teltebex.PalSist.Business.Model.AddressType AddressType { get; set; }
		
		public Teltebex.PalSist.Business.Model.Account Account { get; set; }

		/// <summary>
		/// Set true just before the code itself writes an autocomplete entry into postcodeKey. The
		/// autocomplete part of postcodeKey_TextChanged then skips refiltering for that one change
		/// and sets this back to false, so picking an entry does not reopen the list on its own
		/// text.
		/// </summary>
		private bool inhibitTextChange;

		/// <summary>
		/// View source taken from the control's resources. Its Source is set to the history list
		/// the first time postcodeKey_TextChanged runs with an empty grid. Each View.Refresh reruns
		/// CollectionViewSource_Filter over every entry.
		/// </summary>
		System.Windows.Data.CollectionViewSource cvs;
		
		/// <summary>
		/// Counts the entries accepted during one refresh of cvs. It must be reset to 0 before each
		/// View.Refresh, because the filter accepts only while it is below 10. With 15 matches, the
		/// first 10 in list order show and the other 5 are rejected.
		/// </summary>
		int maxViewCount;
		
		/// <summary>
		/// Static history shared by all instances. populate and read load it from the file, and
		/// save writes it back whole.
		/// </summary>
		private static ObservableCollection<AutoCompleteEntry> entries;

		public AddressConfig()
		{
			this.InitializeComponent();

			// The autocomplete list stays hidden until typed text has matching history.
			this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Hidden;

			inhibitTextChange = false;

			cvs = this.Resources["dataViewSource"] as System.Windows.Data.CollectionViewSource;

			maxViewCount = 0;

			// In the designer the constructor stops here, so the keys, service, timer and search
			// mode are never set. LocalSearch and postcodeKey_TextChanged check design mode again
			// before doing any work.
			if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
           
			if (App.Company != null)
			{
			    this.streetLevelKey = App.Company.StreetLevelKey;
			    this.premisesLevelKey = App.Company.PremisesLevelKey;
			}
			else
			{
				this.streetLevelKey = "STREET-LEVEL-KEY-PLACEHOLDER";
			    this.premisesLevelKey = "PREMISES-LEVEL-KEY-PLACEHOLDER";
			}

			this.debugMode = false;

			UserControlPostcodeAnywhereAddressService = new PostcodeAnywhereAddressService();

			this._postcodeKeyTimer = new DispatcherTimer
			{ 
				Interval = new TimeSpan(0, 0, 0, 0, 3000),
				IsEnabled = false
			};

			this._postcodeKeyTimer.Tick += this._postcodeKeyTimer_Tick;

			// The control starts in postcode search mode.
			this.postcodeSearch.IsChecked = true;

			if (this.debugMode)
			{
				var searchResultFind = new PostcodeAnywhereAddressService();

				this.dgPostcodeList.ItemsSource = searchResultFind.ReturnAddressUKFind(string.Empty, "ZZ99 9ZZ", this.debugMode);
			}

			#region Customisations
				// Settings decide which optional fields show. The address type field is hidden
				// when ShowAddressType is false. The web and fax fields and their labels are
				// hidden when PalletDistributor is 1.
				if (Settings.Default.ShowAddressType == false)
				{
					this.addressType.Visibility = Visibility.Hidden;
				}

				if (Settings.Default.PalletDistributor == 1)
				{
					this.lblWeb.Visibility = Visibility.Hidden;
					this.web.Visibility = Visibility.Hidden;
					this.lblFax.Visibility = Visibility.Hidden;
					this.fax.Visibility = Visibility.Hidden;
				}
			#endregion
		}

		/// <summary>
		/// Runs on creditThread. The service call itself runs on that background thread, while each
		/// change to a control goes through Dispatcher.Invoke, because WPF controls may only be
		/// touched on the thread that owns them. The ??? text shows until the balance arrives.
		/// </summary>
		public void CheckCreditBalance()
		{

			CreditBalance creditbalance = new CreditBalance();
				Dispatcher.Invoke(new Action(() => creditBalance.Text = "??? Credits"));

			creditbalance = UserControlPostcodeAnywhereAddressService.ReturnCreditBalance(this.premisesLevelKey, this.debugMode, Settings.Default.RefreshPostcodeCredit);

			UpdateCreditDisplay(creditbalance);

		}

		/// <summary>
		/// Both writes are marshalled to the UI thread. For a numeric Balance, the ### format drops
		/// leading zeros and prints nothing for zero, so 1234 shows 1234 Credits and 0 shows only
		/// the word Credits. Percentage is scaled by 100, so 0.42 sets the bar to 42.
		/// </summary>
		private void UpdateCreditDisplay(CreditBalance creditbalance)
		{
				Dispatcher.Invoke(new Action(() => this.creditBalance.Text = string.Format("{0:###} Credits", creditbalance.Balance)));

				Dispatcher.Invoke(new Action(() => this.creditBar.Value = creditbalance.Percentage * 100));
		}

		/// <summary>
		/// Blanks every address and contact field and calls UpdateSource after each write, so the
		/// bound model holds the empty value at once rather than when the binding's own trigger
		/// fires. Telephone and fax are reset to the selected country's DefaultCode instead of
		/// being emptied, and they keep their old text when no country is selected. Notes,
		/// addressID and companyNameFull are left as they are.
		/// </summary>
		private void ClearAddress()
		{
			Country country = (Country)this.cboCountryList.SelectedItem;

		    this.companyName.Text = string.Empty;
		    this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.lblCompanyName.Visibility = Visibility.Hidden;
			this.companyName.Visibility = Visibility.Hidden;

		    this.addressLine1.Text = string.Empty;
		    this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.addressLine2.Text = string.Empty;
		    this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.addressLine3.Text = string.Empty;
		    this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.addressLine4.Text = string.Empty;
		    this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.addressLine5.Text = string.Empty;
		    this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.town.Text = string.Empty;
		    this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.county.Text = string.Empty;
		    this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.postcode.Text = string.Empty;
		    this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.contact.Text = string.Empty;
		    this.contact.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            if (country != null)
            {
                this.telephone.Text = country.DefaultCode;
				this.telephone.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			    this.fax.Text = country.DefaultCode;
				this.fax.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            }

		    this.email.Text = string.Empty;
		    this.email.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.web.Text = string.Empty;
		    this.web.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    this.udprn.Text = string.Empty;
		    this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();

		    this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
		}

		/// <summary>
		/// Turns address editing on or off, but the company name follows its own rule. With a
		/// DataContext, it is enabled when it is empty and the postcode binding has no error;
		/// otherwise it takes isEnabled. Without a DataContext it is disabled. So
		/// EditAddress(false) after a lookup with no company name leaves only that field open. Its
		/// label and box are shown exactly when it is enabled.
		/// </summary>
		public void EditAddress(bool isEnabled)
		{
			if (this.companyName.DataContext != null)
			{
				this.companyName.IsEnabled = string.IsNullOrEmpty(this.companyName.Text) &&
				                             !this.postcode.GetBindingExpression(TextBox.TextProperty).HasError
					? true
					: isEnabled;
			}
			else
			{
				this.companyName.IsEnabled = false;
			}
			this.addressLine1.IsEnabled = isEnabled;
			this.addressLine2.IsEnabled = isEnabled;
			this.addressLine3.IsEnabled = isEnabled;
			this.addressLine4.IsEnabled = isEnabled;
			this.addressLine5.IsEnabled = isEnabled;
			this.town.IsEnabled = isEnabled;
			this.county.IsEnabled = isEnabled;

			if (this.companyName.IsEnabled)
			{
				this.lblCompanyName.Visibility = Visibility.Visible;
				this.companyName.Visibility = Visibility.Visible;
			}
			else
            {
				this.lblCompanyName.Visibility = Visibility.Hidden;
				this.companyName.Visibility = Visibility.Hidden;
			}
		}

		public void EditContact(bool isEnabled)
		{
		    this.contact.IsEnabled = isEnabled;
			this.telephone.IsEnabled = isEnabled;
			this.fax.IsEnabled = isEnabled;
			this.email.IsEnabled = isEnabled;
			this.web.IsEnabled = isEnabled;
			this.notes.IsEnabled = isEnabled;
		}

		/// <summary>
		/// Focuses the last-column cell of the selected row, or of row 0 when nothing is selected,
		/// and only while the grid is visible. GetCell can return null, in which case focus stays
		/// where it is.
		/// </summary>
		private void dgFocusCell(DataGrid dataGrid)
		{
			int intRow = 0;

			if (dataGrid.SelectedIndex != -1)
			{
				 intRow = dataGrid.SelectedIndex;
			}

		    if (dataGrid.Visibility == System.Windows.Visibility.Visible)
			{
				DataGridCell cell = DataGridHelper.GetCell(dataGrid, intRow, dataGrid.Columns.Count - 1);
				if (cell != null)
				{
					cell.Focus();
				}
			}
		}

		/// <summary>
		/// Shows the grid when open is true, hides it when false, and toggles it when null. Within
		/// this method the grid and the addressError and email controls are always set to opposite
		/// states. The list button is shown and enabled only when the grid has items, and the
		/// autocomplete list is hidden then. With no items the button is hidden, but its IsEnabled
		/// is left alone.
		/// </summary>
		private void dgOpen(DataGrid dataGrid, Button button, bool? open)
		{
			if (open != null)
			{
				if (open == false)
				{
					dataGrid.Visibility = Visibility.Hidden;
					this.addressError.Visibility = Visibility.Visible;
				    this.email.Visibility = Visibility.Visible;
				}
				else
				{
					 dataGrid.Visibility = Visibility.Visible;
					 this.addressError.Visibility = Visibility.Hidden;
				     this.email.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				if (dataGrid.Visibility == System.Windows.Visibility.Visible)
				{
					dataGrid.Visibility = Visibility.Hidden;
					this.addressError.Visibility = Visibility.Visible;
				    this.email.Visibility = Visibility.Visible;
				}
				else
				{
					 dataGrid.Visibility = Visibility.Visible;
					 this.addressError.Visibility = Visibility.Hidden;
				     this.email.Visibility = Visibility.Hidden;
				}
			}

			if (dataGrid.HasItems)
			{
				 button.Visibility = Visibility.Visible;
				 button.IsEnabled = true;
                 if (this.dgpostcodeKeyAutoComplete.Visibility == Visibility.Visible)
                              this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Hidden;
			}
			else
			{
				 button.Visibility = Visibility.Hidden;
			}

		}

		/// <summary>
		/// Searches the stored addresses of Account and AddressType whose postcode, with spaces
		/// removed, contains the key with spaces removed. Countries with ID 28 or above match any
		/// address in that range; other countries match exactly. A key of AB1 2 becomes AB12 and
		/// matches a stored postcode of AB1 2CD, and the Contains test is case-sensitive. A key
		/// shorter than two trimmed characters only empties the list.
		/// </summary>
		private void LocalSearch()
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				Mouse.OverrideCursor = null;
				return;
			}

			this.ClearAddress();

			this.EditContact(false);

			var country = (Country)this.cboCountryList.SelectedItem;

			// The grid may still hold a street or building list, which is not reused here.
			var dataGridAddressFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

			if (this.postcodeKey.IsLoaded && this.postcodeKey.Text.Trim().Length >= 2)
			{
				if (dataGridAddressFinds == null)
				{
				    dataGridAddressFinds = new List<AddressFind>();
					this.dgPostcodeList.ItemsSource = dataGridAddressFinds;
				}
          
				dataGridAddressFinds.Clear();

				IEnumerable<Business.Model.Address> addresses = null;

				var addressService = new AddressService(true);

				if (this.Account != null)
				{
					if (country.CountryID >= 28)
					{
						addresses = addressService.GetAddresses().Where(
							a => a.Postcode.Replace(" ", string.Empty).Contains(this.postcodeKey.Text.Replace(" ", string.Empty)) &&
							a.AccountID == this.Account.AccountID &&
							a.AddressType == (int)this.AddressType && a.CountryID >= 28).OrderBy(a => a.CompanyName + a.AddressLine1);
					}
					else
					{
						addresses = addressService.GetAddresses().Where(
							a => a.Postcode.Replace(" ", string.Empty).Contains(this.postcodeKey.Text.Replace(" ", string.Empty)) &&
							a.AccountID == this.Account.AccountID &&
							a.AddressType == (int)this.AddressType && a.CountryID == country.CountryID).OrderBy(a => a.CompanyName + a.AddressLine1);
					}
				}

				if (addresses != null && addresses.Count() > 0)
				{
					foreach (var item in addresses)
					{
						dataGridAddressFinds.Add(new AddressFind {
							Id = item.AddressID.ToString(),
							Place = item.CompanyName.Trim() + (item.CompanyName.Length > 0 ? " " : string.Empty),
							SearchType = 1,
							StreetAddress =
								item.CompanyName.Trim() + (item.CompanyName.Length > 0 ? " " : string.Empty) +
								item.AddressLine1.Trim() + (item.AddressLine1.Length > 0 ? " " : string.Empty) +
								item.AddressLine2.Trim() + (item.AddressLine2.Length > 0 ? " " : string.Empty) +
								item.AddressLine3.Trim() + (item.AddressLine3.Length > 0 ? " " : string.Empty) +
								item.AddressLine4.Trim() + (item.AddressLine4.Length > 0 ? " " : string.Empty) +
								item.AddressLine5.Trim() + (item.AddressLine5.Length > 0 ? " " : string.Empty) +
								item.Town.Trim() + " " + item.Postcode.Trim(),
							PostalCode = item.Postcode.Trim()
						});
					}
				}
			}
			else
			{
				if (dataGridAddressFinds != null)
				{
				    dataGridAddressFinds.Clear();
				}
			}

			// The grid's source is a plain List, which raises no change notifications, so the
			// clear and adds above only show after Items.Refresh.
			this.dgPostcodeList.Items.Refresh();

			// With results, error code 0 is written and the first row is selected. With none and a
			// key of two or more characters, code 1 is written unless HideInitialErrors is set.
			// When AutoLocalToWebSearch is on and PostcodeFormat.Message returns an empty message
			// for the key, searchWeb is checked to move to web search. An empty message from
			// PostcodeFormat.Message counts as a well-formed key throughout this control.
			if (this.dgPostcodeList.HasItems)
			{
				this.addressError.Text = "0";
				this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
				this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, true);
				this.dgPostcodeList.SelectedIndex = 0;
			}
			else
			{
                if (this.postcodeKey.IsLoaded && this.postcodeKey.Text.Trim().Length >= 2)
                {
                    if (!Settings.Default.HideInitialErrors)
						this.addressError.Text = "1";
					else
						this.addressError.Text = "0";
	                this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
	                if (Settings.Default.AutoLocalToWebSearch && string.IsNullOrEmpty(PostcodeFormat.Message(((Country)cboCountryList.SelectedItem).CountryID, this.postcodeKey.Text)))
						this.searchWeb.IsChecked = true;
				}
                else
                {
                    this.addressError.Text = "0";
                    this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
                this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
			}
		}

        /// <summary>
        /// Runs the search chosen by the mode buttons, only when a country is selected, manual
        /// entry is off and postcode or street mode is on. Web searches for countries with ID 28 or
        /// above go to ReturnAddressUKFind in either mode. Other countries use the postal-code
        /// lookup in postcode mode and the street list in street mode. With searchWeb off,
        /// LocalSearch does the work instead.
        /// </summary>
        private void AddressSearch()
        {
            var country = (Country)this.cboCountryList.SelectedItem;

			if (country != null && !this.manualEntry.IsChecked.Value)
			{
				if (this.postcodeSearch.IsChecked.Value || this.streetSearch.IsChecked.Value)
				{
					if (this.searchWeb.IsChecked.Value)
					{
							this.ClearAddress();
							this.EditContact(false);

							if (country.CountryID >= 28)
							{
								var postcodeFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

								if (postcodeFinds == null)
								{
									postcodeFinds = new List<AddressFind>();

									this.dgPostcodeList.ItemsSource = postcodeFinds;
								}

								// Results are sorted by StreetAddress, then copied into the grid's
								// existing list, which is reused when it holds AddressFind rows.
								var addressFinds = this.UserControlPostcodeAnywhereAddressService.ReturnAddressUKFind(
									this.premisesLevelKey, this.postcodeKey.Text.ToString(), this.debugMode)
									.OrderBy(s => s.StreetAddress);

								postcodeFinds.Clear();

								foreach (var addressFind in addressFinds)
								{
									postcodeFinds.Add(addressFind);
								}

								this.dgPostcodeList.Items.Refresh();
							}
							else
							{
                                if (this.postcodeSearch.IsChecked.Value)
                                {
                                    var postcodeFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

                                    if (postcodeFinds == null)
                                    {
                                        postcodeFinds = new List<AddressFind>();
                                        this.dgPostcodeList.ItemsSource = postcodeFinds;
                                    }

                                    var addressFinds = this.UserControlPostcodeAnywhereAddressService.ReturnAddressIntByPostalCodeResults(
                                        this.premisesLevelKey, country.ISO2, this.postcodeKey.Text.ToString(), -1, this.debugMode);

                                    postcodeFinds.Clear();

                                    foreach (var addressFind in addressFinds)
                                    {
                                        postcodeFinds.Add(addressFind);
                                    } 

                                    this.dgPostcodeList.Items.Refresh();
                                }
                                else if (this.streetSearch.IsChecked.Value)
                                {
                                    // Street lists hold IntList rows, so this cast yields null
                                    // when the grid still holds AddressFind rows, and a fresh list
                                    // then replaces them. A key under four trimmed characters is
                                    // not sent, and the grid keeps whatever it held.
                                    var postcodeList = this.dgPostcodeList.ItemsSource as List<IntList>;

                                    if (this.postcodeKey.IsLoaded && this.postcodeKey.Text.Trim().Length >= 4)
                                    {
                                        if (postcodeList == null)
                                        {
                                            postcodeList = new List<IntList>();
                                            this.dgPostcodeList.ItemsSource = postcodeList;
                                        }

                                        // Typographic right single quotes are sent as plain
                                        // apostrophes, so O’Connell Street is searched as
                                        // O'Connell Street.
                                        var addressFinds = this.UserControlPostcodeAnywhereAddressService.ReturnAddressIntListStreets(
                                            this.premisesLevelKey, country.ISO2, this.postcodeKey.Text.ToString().Replace('’', '\''), this.debugMode);

                                        postcodeList.Clear();

                                        foreach (var addressFind in addressFinds)
                                        {
                                            postcodeList.Add(addressFind);
                                        }

                                        this.dgPostcodeList.Items.Refresh();
                                    }
                                }
							}

							// When there are results, code 0 is written and the first row is
							// selected. Otherwise postcode mode writes 2 and street mode writes 6.
							if (this.dgPostcodeList.HasItems)
							{
								this.addressError.Text = "0";
								this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
								this.dgPostcodeList.SelectedIndex = 0;
							}
							else
							{
								if (this.postcodeSearch.IsChecked.Value)
								{
									this.addressError.Text = "2";
								}
								else if (this.streetSearch.IsChecked.Value)
								{
									this.addressError.Text = "6";
								}
								this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
							}
					}
                    else
                    {
						this.LocalSearch();
					}
				}

			}
		}

		/// <summary>
		/// Ends the type-ahead window. The timer is disabled so it fires once, and the buffer in
		/// the grid's Tag is emptied.
		/// </summary>
		private void _postcodeKeyTimer_Tick(object sender, EventArgs e)
        {
            this._postcodeKeyTimer.IsEnabled = false;

			this.dgPostcodeList.Tag = null;
		}

        private void postcodeKey_Loaded(object sender, RoutedEventArgs e)
        {
            this.postcodeKey.Focus();
        }

        /// <summary>
        /// Acts only on edits made while the box has focus, is loaded and enabled, and
        /// cboCountryList.Tag is null, so text set from code while focus is elsewhere is ignored.
        /// Each accepted edit clears the form. In local mode it reruns LocalSearch; in web mode it
        /// decides whether the rows in the grid still fit the new text. The history autocomplete at
        /// the end runs only while the grid is empty.
        /// </summary>
        private void postcodeKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            var sendercTextBox = sender as cTextBox;

			if (DesignerProperties.GetIsInDesignMode(this))
			{
				Mouse.OverrideCursor = null;
			}
			else if (sendercTextBox.IsFocused && sendercTextBox.IsLoaded && sendercTextBox.IsEnabled && this.cboCountryList.Tag == null)
			{
				this.ClearAddress();
				this.EditContact(false);

				if (this.manualEntry.IsChecked.Value)
				{
				}
				else if (this.postcodeSearch.IsChecked.Value || this.streetSearch.IsChecked.Value)
                {
                    // Street keys are converted to title case as they are typed. Postcode keys are
                    // upper-cased by the text box's CharacterCasing instead.
                    if (!this.postcodeSearch.IsChecked.Value)
					{
						this.TextBoxToProperCase(sendercTextBox);
					}

                    if (this.localdata.IsChecked.Value)
					{
			 			Mouse.OverrideCursor = Cursors.Wait;

						this.LocalSearch();

			 			Mouse.OverrideCursor = null;
					}
					else
					{
						// Typing while a building list is shown first puts the parent street list
						// back, so the checks below test that list.
						if (this.dgPostcodeList_Store != null)
						{
							this.dgPostcodeList.ItemsSource = this.dgPostcodeList_Store;

							this.dgPostcodeList.Items.Refresh();

							this.dgPostcodeList.SelectedIndex = this.dgPostcodeList_StoreSelectedIndex;

							this.dgPostcodeList_Store = null;
						}

						if (this.dgPostcodeList.HasItems)
						{
							// For postcode results, the first row's PostalCode is compared with
							// the text. An empty text, or text that is not part of that postcode,
							// drops the rows. Text that is still part of it keeps the rows unless
							// it fails PostcodeFormat. After a search for AB1 2CD, deleting the D
							// leaves AB1 2C, which AB1 2CD contains, so the rows stay only if
							// PostcodeFormat.Message returns empty for AB1 2C.
							if (!this.streetSearch.IsChecked.Value)
							{
								var firstCurrentPostCode = string.Empty;
								var addressFindTop = this.dgPostcodeList.Items[0] as AddressFind;
								if (addressFindTop != null)
								{
									firstCurrentPostCode = addressFindTop.PostalCode;
								}

									if ((!string.IsNullOrEmpty(sendercTextBox.Text.ToString())
									     && !firstCurrentPostCode.Contains(sendercTextBox.Text.ToString()))
									    || string.IsNullOrEmpty(sendercTextBox.Text.ToString()))
									{
										this.dgPostcodeList.ItemsSource = null;
										this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);

										// Error code when rows are dropped: 0 for an empty box, 2
										// in postcode mode only when the text fails
										// PostcodeFormat, and 6 in street mode.
										if (string.IsNullOrEmpty(sendercTextBox.Text.ToString()))
										{
											this.addressError.Text = "0";
										}
										else if (this.postcodeSearch.IsChecked.Value)
										{
											if (!string.IsNullOrEmpty(PostcodeFormat.Message(((Country)this.cboCountryList.SelectedItem).CountryID, sendercTextBox.Text)))
											{
												this.addressError.Text = "2";
											}
											else
											{
												this.addressError.Text = "0";
											}
										}
										else if (this.streetSearch.IsChecked.Value)
										{
											this.addressError.Text = "6";
										}

											this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
									}
									else
									{
										if (!string.IsNullOrEmpty(PostcodeFormat.Message(((Country)this.cboCountryList.SelectedItem).CountryID, sendercTextBox.Text)))
										{
											this.dgPostcodeList.ItemsSource = null;
											this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
										}
									}
							}
							else
							{
								// In street mode every edit drops the rows and resets the code to
								// 0.
								this.dgPostcodeList.ItemsSource = null;
								this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
								this.addressError.Text = "0";

								this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
							}
						}
						else
						{
							this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
							this.addressError.Text = "0";

							this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
						}
					}
				}


				// auto complete postal code key
				if (!this.dgPostcodeList.HasItems)
				{
                    // The history is loaded from the file lazily, on the first edit that reaches
                    // this point.
                    if (this.cvs.Source == null)
						this.cvs.Source = populate();

					// Unless the text came from an autocomplete pick, the counter is reset and the
					// filter rerun. The list shows only when some entry passes and the box is not
					// empty. No entry is left selected, so Up and Down start from either end.
					if (!inhibitTextChange)
                    {

						maxViewCount = 0;
                        cvs.View.Refresh();

                        if (cvs.View.Cast<AutoCompleteEntry>().ToList().Count > 0 && !string.IsNullOrEmpty(sendercTextBox.Text))
                        {	                            
				    	    this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Visible;
                        }
                        else
                        {
				            this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Hidden;
                        }

                        this.dgpostcodeKeyAutoComplete.SelectedIndex = -1;

						sendercTextBox.TypedText = sendercTextBox.Text;
					}
                    else
                    {
						inhibitTextChange = false;
					}
				}
                else
                {
				    this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Hidden;
                }
			}
		}

		/// <summary>
		/// Arrow keys step through the autocomplete list while it is visible, wrapping at both
		/// ends. With three entries, Down from no selection goes to 0 and Down from 2 goes back to
		/// 0. Up from no selection goes to 2, and Up from 0 gives -1, which leaves the text as it
		/// is. Each step sets inhibitTextChange before writing the entry into the box, and puts the
		/// caret at the end.
		/// </summary>
		private void postcodeKey_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var _dgpostcodeKeyAutoComplete = ((this.dgpostcodeKeyAutoComplete.Visibility == Visibility.Visible) ? true : false);

            if ((e.Key == Key.Down || e.Key == Key.Up) && _dgpostcodeKeyAutoComplete)
            {
                if (e.Key == Key.Down)
                {
                    if (this.dgpostcodeKeyAutoComplete.Items.Count == this.dgpostcodeKeyAutoComplete.SelectedIndex + 1)
                    {
                        this.dgpostcodeKeyAutoComplete.SelectedIndex = 0;
                    }
                    else
                    {
                        this.dgpostcodeKeyAutoComplete.SelectedIndex++;
                    }
                }
                else
                {
                    if (this.dgpostcodeKeyAutoComplete.SelectedIndex == -1)
                    {
                        this.dgpostcodeKeyAutoComplete.SelectedIndex = this.dgpostcodeKeyAutoComplete.Items.Count - 1;
                    }
                    else
                    {
                        this.dgpostcodeKeyAutoComplete.SelectedIndex--;
                    }
                }

                this.inhibitTextChange = true;

				if (this.dgpostcodeKeyAutoComplete.SelectedIndex != -1)
				{
					this.postcodeKey.Text = ((AutoCompleteEntry)this.dgpostcodeKeyAutoComplete.SelectedItem).DisplayString;

	                this.postcodeKey.Select(this.postcodeKey.Text.ToString().Length, 0);
				}

                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                e.Handled = true;
                this.postcodeKey_Search();
            }
            else if (Key.Tab == e.Key)
            {
                // Tab is handled here so focus can skip fields. Forward Tab goes into the result
                // grid when it is open. Otherwise, while the postcode binding has no validation
                // error, it goes to the company name when shown, then to contact when enabled.
                e.Handled = true;

                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    if (this.dgPostcodeList.Visibility == Visibility.Visible)
                    {
                        this.dgFocusCell(this.dgPostcodeList);
                    }
                    else
                    {
                        var success = !this.postcode.GetBindingExpression(TextBox.TextProperty).HasError;

                        if (success)
                        {
                            if (this.companyName.Visibility == System.Windows.Visibility.Visible)
                            {
                                this.companyName.Focus();
                            }
                            else if(this.contact.IsEnabled)
                            {
                                this.contact.Focus();
                            }
                            else
                            {
                                this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            } 
                        }
                        else
                        {
                            this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                }
            }
            else if (Key.Up == e.Key || Key.Down == e.Key)
            {
                // Up and Down with no autocomplete list move between fields. Unlike Tab, Down
                // checks the key itself with PostcodeFormat rather than the postcode binding. It
                // picks contact when a company name is already filled in, and company name
                // otherwise.
                e.Handled = true;

                if (Key.Up == e.Key)
                {
                    this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                }
                else
                {
                    if (this.dgPostcodeList.Visibility == Visibility.Visible)
                    {
                        this.dgFocusCell(this.dgPostcodeList);
                    }
                    else
                    {
                        bool success = string.IsNullOrEmpty(PostcodeFormat.Message(((Country)this.cboCountryList.SelectedItem).CountryID, postcodeKey.Text));

                        if (success)
                        {
                            if (!string.IsNullOrEmpty(this.companyName.Text.ToString()))
                            {
                                this.contact.Focus();
                            }
                            else
                            {
                                this.companyName.Focus();
                            }
                        }
                        else
                        {
                            this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        }
                    }
                }
            }
        }

		private void btnPostcodeKey_Click(object sender, RoutedEventArgs e)
		{
			e.Handled = true;

            this.postcodeKey_Search();
		}

		/// <summary>
		/// When the grid already has rows, it is only reopened and focused, with no new search, so
		/// a new search needs the rows cleared first, as typing or a mode change does. Otherwise a
		/// search runs when the key passes PostcodeFormat, or always in street mode, and manual
		/// entry is enabled only after a web search. A key that fails the format writes 4 for a
		/// local key under two characters, 3 in web mode, and 1 otherwise.
		/// </summary>
		private void postcodeKey_Search()
		{
		    if (this.dgPostcodeList.HasItems)
			{
				this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, true);
				this.dgFocusCell(this.dgPostcodeList);
			}
			else
			{
				bool success = string.IsNullOrEmpty(PostcodeFormat.Message(((Country)cboCountryList.SelectedItem).CountryID, postcodeKey.Text))
					|| this.streetSearch.IsChecked.Value;

				if (success)
				{
					Mouse.OverrideCursor = Cursors.Wait;
					this.AddressSearch();
					if (this.searchWeb.IsChecked.Value)
					{
						this.manualEntry.IsEnabled = true;
					}
					else
					{
						this.manualEntry.IsEnabled = false;
					}
					Mouse.OverrideCursor = null;
				}
				else
				{
				    if (this.postcodeKey.Text.Trim().Length < 2 && this.localdata.IsChecked.Value)
					{
						this.addressError.Text = "4";
						this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
					}
					else if (this.searchWeb.IsChecked.Value)
					{
						this.addressError.Text = "3";
						this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
					}
					else
					{
						if (!this.dgPostcodeList.HasItems)
						{
							this.addressError.Text = "1";
							this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
						    if (Settings.Default.AutoLocalToWebSearch && string.IsNullOrEmpty(PostcodeFormat.Message(((Country)cboCountryList.SelectedItem).CountryID, this.postcodeKey.Text)))
								this.searchWeb.IsChecked = true;
						}
						else
						{
							this.addressError.Text = "0";
							this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
						}
					}
				}

			    // After the search the grid opens with its first cell focused, or stays closed and
			    // focus moves to the next control.
			    if (this.dgPostcodeList.HasItems)
				{
					this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, true);
					this.dgFocusCell(this.dgPostcodeList);
				}
				else
				{
					this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
					this.postcodeKey.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
			}
		}

        /// <summary>
        /// Type-ahead for the result grid: typed characters build up in the grid's Tag until the
        /// timer empties it. Adding a string to a null Tag gives just that string, so the first key
        /// starts the buffer. With rows 10 Mill Lane and 12 Mill Lane, typing 1 selects the first,
        /// then 2 selects the second. A buffer that matches nothing leaves e.Handled false, and the
        /// key goes on to the grid.
        /// </summary>
        private void dgPostcodeList_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
			if (this.dgPostcodeList.Tag == null)
			{
				// Setting IsEnabled, then Stop and Start, restarts the interval from now. This
				// runs only for the first key of a buffer.
				this._postcodeKeyTimer.IsEnabled = true;

				this._postcodeKeyTimer.Stop();
				this._postcodeKeyTimer.Start();
			}

			this.dgPostcodeList.Tag += e.Text;

			string dgPostcodeListKey = this.dgPostcodeList.Tag.ToString();

			foreach (object addressFind in ((DataGrid)sender).Items)
			{
				// Case-insensitive prefix match against StreetAddress, which street and building
				// rows (IntList) show too. The first matching row in grid order is selected and
				// scrolled into view, then the loop stops.
				string streetAddress = addressFind is AddressFind ? ((AddressFind)addressFind).StreetAddress : ((IntList)addressFind).StreetAddress;
				if (streetAddress.StartsWith(dgPostcodeListKey, StringComparison.CurrentCultureIgnoreCase))
				{
					e.Handled = true;
					((DataGrid)sender).SelectedIndex = ((DataGrid)sender).Items.IndexOf(addressFind);
				    ((DataGrid)sender).ScrollIntoView(addressFind);

					DataGridCell cell = null;

					if (((DataGrid)sender).SelectedIndex != -1)
					{
						 cell = DataGridHelper.GetCell((DataGrid)sender, ((DataGrid)sender).SelectedIndex, ((DataGrid)sender).Columns.Count - 1);
					}
					if (cell != null)
					{
						cell.Focus();
					}
					break;
				}
			}
        }

        /// <summary>
        /// doOpen is true when the grid was visible before the toggle, that is, when it is being
        /// closed. So focus moves into the grid only when it has just been shown. e.Handled stops
        /// the bubbling mouse-down from reaching the button.
        /// </summary>
        private void btnPostcodeList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
			e.Handled = true;

			bool doOpen = false;

			if (this.dgPostcodeList.Visibility == System.Windows.Visibility.Visible)
				doOpen = true;

			this.dgOpen(this.dgPostcodeList, (Button)sender, null);

			if (!doOpen)
				this.dgFocusCell(this.dgPostcodeList);
        }

        /// <summary>
        /// A click selects the address only when it is released over the first-column cell of the
        /// selected row. Other releases are left to the grid.
        /// </summary>
        private void dgPostcodeList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
			DataGridCell cell = null;

			if (((DataGrid)sender).SelectedIndex != -1)
			{
				cell = DataGridHelper.GetCell((DataGrid)sender, ((DataGrid)sender).SelectedIndex, 0);
			}

			 if (cell != null && cell.IsMouseOver)
			 {
				 e.Handled = true;

				 dgPostcodeList_Select();
			 }
        }

        /// <summary>
        /// Return picks the selected row, or moves on when none is selected. Forward Tab, while the
        /// postcode binding is valid, leaves the grid for contact or company name and closes it;
        /// with a binding error, focus moves down and the grid is collapsed. Up always goes back to
        /// postcodeKey, so it never moves between rows, while Down is left to the grid's own
        /// navigation.
        /// </summary>
        private void dgPostcodeList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
			if (Key.Return == e.Key)
			{
				e.Handled = true;

				if (((DataGrid)sender).SelectedIndex != -1)
				{
					this.dgPostcodeList_Select();
				}
				else
				{
					var element = e.OriginalSource as UIElement;
					element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
				}
			}
			else if (Key.Tab == e.Key)
			{
				e.Handled = true;

				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
				{
					this.postcodeKey.Focus();
				}
				else
				{
					var success = !this.postcode.GetBindingExpression(TextBox.TextProperty).HasError;

					if (success)
					{
						if (!string.IsNullOrEmpty(this.companyName.Text.ToString()))
						{
							this.contact.Focus();
						}
						else
						{
							this.companyName.Focus();
						}
						this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
					}
                    else
                    {
						var element = this.dgPostcodeList;

						element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));

						this.dgPostcodeListCollapseHelper();
					}
				}
			}
			else if (Key.Up == e.Key || Key.Down == e.Key)
			{
				if (Key.Up == e.Key)
				{
					e.Handled = true;
					this.postcodeKey.Focus();
				}
			}
        }

		/// <summary>
		/// Loads the chosen row into the form according to its kind. SearchType 1 rows come from
		/// LocalSearch and are reloaded by Id from the local store, with their contact details.
		/// SearchType 2 rows are web results: for countries with ID 28 or above the full address is
		/// retrieved by Id; otherwise the row is a street, filled at street level and followed by
		/// its building list. Other SearchType values only clear the form.
		/// </summary>
		private void dgPostcodeList_SelectItem(object _item)
        {
			var country = (Country)this.cboCountryList.SelectedItem;
			
			this.ClearAddress();
			
			if (this.manualEntry.IsChecked.Value)
			{
			}
			else if (this.postcodeSearch.IsChecked.Value || this.streetSearch.IsChecked.Value)
			{
				var addressFind = _item as AddressFind;
				
				if (addressFind != null)
				{
                    if (addressFind.SearchType == 1)
					{
						Mouse.OverrideCursor = Cursors.Wait;

						var addressService = new AddressService(true);

						var address = addressService.GetAddresses().Where(a => a.AddressID == Convert.ToInt32(addressFind.Id)).SingleOrDefault();

						this.addressID.Text = address.AddressID.ToString();
						this.addressID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
						this.companyName.Text = address.CompanyName;
                        this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.addressLine1.Text = address.AddressLine1;
                        this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.addressLine2.Text = address.AddressLine2;
                        this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.addressLine3.Text = address.AddressLine3;
                        this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.addressLine4.Text = address.AddressLine4;
                        this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.addressLine5.Text = address.AddressLine5;
                        this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.town.Text = address.Town;
                        this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.county.Text = address.County;
                        this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();
						this.udprn.Text = address.Udprn.ToString();
						this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                        this.postcode.Text = address.Postcode;
                        this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();

						// NoChange makes cboCountryList_SelectionChanged ignore the selection
						// change below, which would otherwise clear the fields just filled. The
						// tag is set back to null straight after.
						this.cboCountryList.Tag = "NoChange";

						foreach (var countryItem in this.cboCountryList.Items)
						{
							if (((Country)countryItem).CountryID == address.CountryID)
							{
								this.cboCountryList.SelectedIndex = this.cboCountryList.Items.IndexOf(countryItem);
								break;
							}
						}

						this.cboCountryList.Tag = null;

                        this.contact.Text = address.Contact;
                        this.contact.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.email.Text = address.Email;
                        this.email.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.telephone.Text = address.Telephone;
                        this.telephone.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.fax.Text = address.Fax;
                        this.fax.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        this.web.Text = address.Web;
                        this.web.GetBindingExpression(TextBox.TextProperty).UpdateSource();

						this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();

                        // The stored record is complete, so the address fields are locked and the
                        // contact fields opened. Focus jumps to contact when a company name is
                        // present.
                        this.EditContact(true);
						this.EditAddress(false);

						if (!string.IsNullOrEmpty(this.companyName.Text.ToString()))
						{
							this.contact.Focus();
						}

						Mouse.OverrideCursor = null;
					}
					else if (addressFind.SearchType == 2)
					{
						if (country.CountryID >= 28)
						{
							Mouse.OverrideCursor = Cursors.Wait;

							var addressResult = this.UserControlPostcodeAnywhereAddressService.ReturnUKRetrieveById(
								this.premisesLevelKey, addressFind.Id, this.debugMode);

                            // A web result is not a stored record, so its ID is 0 unless
                            // UpdateAddressAndSaveIfExistsLocally finds a matching local copy.
                            this.addressID.Text = "0";
                            this.addressID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.companyName.Text = addressResult.CompanyName;
                            this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.addressLine1.Text = addressResult.AddressLine1;
                            this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.addressLine2.Text = addressResult.AddressLine2;
                            this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.addressLine3.Text = addressResult.AddressLine3;
                            this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.addressLine4.Text = addressResult.AddressLine4;
                            this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.addressLine5.Text = addressResult.AddressLine5;
                            this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.town.Text = addressResult.Town;
                            this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.county.Text = addressResult.County;
                            this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.udprn.Text = addressResult.Udprn.ToString();
                            this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                            this.postcode.Text = addressResult.Postcode;
                            this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();

							this.cboCountryList.Tag = "NoChange";

							foreach (var countryItem in this.cboCountryList.Items)
							{
								if (((Country)countryItem).CountryID == addressResult.CountryID)
								{
									this.cboCountryList.SelectedIndex = this.cboCountryList.Items.IndexOf(countryItem);
									break;
								}
							}

							this.cboCountryList.Tag = null;

							this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();

							// These two writes are not pushed to the source.
							// UpdateAddressAndSaveIfExistsLocally then sets telephone and fax
							// again, from a local copy or the country default, and pushes them.
							this.telephone.Text = country.DefaultCode;

							this.fax.Text = country.DefaultCode;

							this.UpdateAddressAndSaveIfExistsLocally(country);

							this.EditContact(true);
							this.EditAddress(false);

							if (!string.IsNullOrEmpty(this.companyName.Text.ToString()))
							{
								this.contact.Focus();
							}

							Mouse.OverrideCursor = null;
						}
						else
						{
							this.BuildingList_Street(addressFind, addressFind.Street);

							List<IntList> buildingsFind = null;

							if (((AddressFind)this.dgPostcodeList.SelectedItem).Buildings == null)
							{
								buildingsFind = this.UserControlPostcodeAnywhereAddressService
									.ReturnAddressIntListBuildings(this.premisesLevelKey, addressFind.Id, this.debugMode);

								if (buildingsFind.Count != 0)
								{
									this.Buildings_Fill(buildingsFind);
								}
							}
							else
							{
								buildingsFind = ((AddressFind)this.dgPostcodeList.SelectedItem).Buildings;
								if (buildingsFind.Count != 0) 
								{
									this.Buildings_Fill(buildingsFind);
								}
							}
						}
					}
				}
                else
                {
					// Reached only for street-list rows, because building rows are handled by
					// dgPostcodeList_Select while dgPostcodeList_Store is set and never arrive
					// here. The street's addresses replace the IntList rows, so the cast gives
					// null and a new AddressFind list is made.
					if (this.streetSearch.IsChecked.Value)
					{
						var intList = this.dgPostcodeList.SelectedItem as IntList;

						if (intList != null)
						{
							var postcodeFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

							if (postcodeFinds == null)
							{
								postcodeFinds = new List<AddressFind>();
								this.dgPostcodeList.ItemsSource = postcodeFinds;
							}

							var addressFinds = this.UserControlPostcodeAnywhereAddressService.ReturnAddressIntRetrieveByStreet(
								this.premisesLevelKey, country.ISO2, intList.StreetAddress, -1, this.debugMode);

							postcodeFinds.Clear();

							foreach (var streetAddressFind in addressFinds)
							{
								postcodeFinds.Add(streetAddressFind);
							}

							this.dgPostcodeList.Items.Refresh();
						}
					}
                }
			}
		}

        /// <summary>
        /// Resets the search whenever a country is picked: the form, key, rows and error code are
        /// cleared, and postcode mode is restored. It does nothing while the tag is set by code
        /// syncing the country, or while the combo box is disabled. The key's tooltip is the
        /// country's format message, with trailing line breaks trimmed.
        /// </summary>
        public void cboCountryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cboCountryList.SelectedItem != null && this.cboCountryList.Tag == null)
            {
                if (this.cboCountryList.IsEnabled)
                {
                    var country = (Country)this.cboCountryList.SelectedItem;
                    this.ClearAddress();
                    this.EditContact(false);

                    this.postcodeKey.Text = string.Empty;
                    this.postcodeKey.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                    this.dgPostcodeList.ItemsSource = null;
                    this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);

                    this.postcodeSearch.IsChecked = true;

                    this.addressError.Text = "0";
                    this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.postcodeKey.ToolTip = PostcodeFormat.Message(((Country)cboCountryList.SelectedItem).CountryID, string.Empty, true).TrimEnd(new char[] { '\r', '\n' });
                }
			}
        }

        /// <summary>
        /// IsLoaded skips the check made while the control is still loading. Switching to local
        /// data empties any AddressFind rows, closes the grid and disables manual entry, which only
        /// a web search turns back on.
        /// </summary>
        private void localdata_Checked(object sender, RoutedEventArgs e)
        {
            if (this.localdata.IsLoaded)
            {
                var postcodeFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

                if (postcodeFinds != null)
                {
                    postcodeFinds.Clear();
                    this.dgPostcodeList.Items.Refresh();
                }

                this.manualEntry.IsEnabled = false;

                this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);
                this.addressError.Text = "0";
                this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.postcodeKeyFocus();
            }
        }

		/// <summary>
		/// Switching to web search empties any AddressFind rows and closes the grid. With
		/// AutoLocalToWebSearch on, the error code is kept, so a code written by the local search
		/// that switched modes stays visible.
		/// </summary>
		private void searchWeb_Checked(object sender, RoutedEventArgs e)
		{
            if (this.searchWeb.IsLoaded)
            {
                var postcodeFinds = this.dgPostcodeList.ItemsSource as List<AddressFind>;

                if (postcodeFinds != null)
                {
                    postcodeFinds.Clear();
                    this.dgPostcodeList.Items.Refresh();
                }

				this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);

				if (!Settings.Default.AutoLocalToWebSearch)
				{
					this.addressError.Text = "0";
					this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();
				}

                this.postcodeKeyFocus();
            }
		}

		private void manualEntry_Checked(object sender, RoutedEventArgs e)
		{
            var country = (Country)this.cboCountryList.SelectedItem;

			this.addressError.Text = "0";

			this.lblAddressEntry.Visibility = Visibility.Visible;
			this.txtAddressEntry.Visibility = Visibility.Visible;
			this.rectAddressEntry.Visibility = Visibility.Visible;

			this.dgOpen(this.dgPostcodeList, this.btnPostcodeList, false);

			this.btnPostcodeList.Visibility = Visibility.Hidden;

			// combining a BuildingList with a Address Manual Entry
			if (this.dgPostcodeList_Store != null)
			{
				this.dgPostcodeList.ItemsSource = this.dgPostcodeList_Store;

				this.dgPostcodeList.Items.Refresh();

				this.dgPostcodeList.SelectedIndex = this.dgPostcodeList_StoreSelectedIndex;

				this.dgPostcodeList_Store = null;
			}

            if (country.CountryID >= 28)
            {
                Business.Model.Address address = null;

                if (this.dgPostcodeList.HasItems)
                {
                    address = this.UserControlPostcodeAnywhereAddressService.ReturnUKRetrieveById(
                        this.streetLevelKey, ((AddressFind)this.dgPostcodeList.Items[0]).Id, this.debugMode);
                }
                else
                {
					address = new Business.Model.Address();
                }

                this.addressID.Text = "0";
                this.addressID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.companyName.Text = address.CompanyName;
                this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine1.Text = address.AddressLine1;
                this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine2.Text = address.AddressLine2;
                this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine3.Text = address.AddressLine3;
                this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine4.Text = address.AddressLine4;
                this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine5.Text = address.AddressLine5;
                this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.town.Text = address.Town;
                this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.county.Text = address.County;
                this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.udprn.Text = address.Udprn.ToString();
                this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();

				// A missing postcode falls back to the typed key, and the postcode box is opened
				// for editing. A retrieved postcode leaves the box as it was.
				if (this.dgPostcodeList.HasItems)
				{
					if (string.IsNullOrEmpty(address.Postcode))
					{
						this.postcode.Text = this.postcodeKey.Text;

						this.postcode.IsEnabled = true;
					}
					else
					{
						this.postcode.Text = address.Postcode;
					}
				}
				else
				{
					this.postcode.Text = this.postcodeKey.Text;

					this.postcode.IsEnabled = true;
				}
				
				this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();


				this.cboCountryList.Tag = "NoChange";

                foreach (var countryItem in this.cboCountryList.Items)
                {
                    if (((Country)countryItem).CountryID == address.CountryID)
                    {
                        this.cboCountryList.SelectedIndex = this.cboCountryList.Items.IndexOf(countryItem);
                        break;
                    }
                }

				this.cboCountryList.Tag = null;

                this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();

                this.telephone.Text = country.DefaultCode;

                this.fax.Text = country.DefaultCode;
				
                this.UpdateAddressAndSaveIfExistsLocally(country);
            }
            else
            {
                this.companyName.Text = string.Empty;
                this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                if (this.dgPostcodeList.HasItems && this.dgPostcodeList.SelectedIndex != -1)
                {
                    this.addressLine1.Text = ((AddressFind)this.dgPostcodeList.SelectedItem).Street;
                    this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                    this.addressLine2.Text = ((AddressFind)this.dgPostcodeList.SelectedItem).District;
                    this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();

					this.town.Text = ((AddressFind)this.dgPostcodeList.SelectedItem).City;
					this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
					
					// Without a PostalCode on the row, the key is used only when it passes
					// PostcodeFormat; otherwise the postcode is left empty. Either way, the box is
					// opened for editing.
					if (string.IsNullOrEmpty(((AddressFind)this.dgPostcodeList.SelectedItem).PostalCode))
					{
						if (string.IsNullOrEmpty(PostcodeFormat.Message(((Country)this.cboCountryList.SelectedItem).CountryID, this.postcodeKey.Text)))
						{
							this.postcode.Text = this.postcodeKey.Text;
						}
						else
						{
							this.postcode.Text = string.Empty;
						}
						
						this.postcode.IsEnabled = true;
					}
					else
					{
						this.postcode.Text = ((AddressFind)this.dgPostcodeList.SelectedItem).PostalCode;
					}

                    this.udprn.Text = ((AddressFind)this.dgPostcodeList.SelectedItem).Id;
                    this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    
					this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
                else
                {
                    this.addressLine1.Text = string.Empty;
                    this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.addressLine2.Text = string.Empty;
                    this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.town.Text = string.Empty;
                    this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.udprn.Text = string.Empty;
                    this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.postcode.Text = this.postcodeKey.Text;
                    this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
					this.postcode.IsEnabled = true;
				}

                this.addressLine3.Text = string.Empty;
                this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine4.Text = string.Empty;
                this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.addressLine5.Text = string.Empty;
                this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.county.Text = string.Empty;
                this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();

                this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
            }

            // In manual mode the full company name field replaces the short one and takes focus.
            this.EditAddress(true);

			this.lblCompanyName.Visibility = Visibility.Hidden;
            this.companyName.Visibility = Visibility.Hidden;
			this.lblCompanyNameFull.Visibility = Visibility.Visible;
			this.companyNameFull.Visibility = Visibility.Visible;

			this.companyNameFull.Focus();

			this.EditContact(true);

			this.addressError.Visibility = Visibility.Hidden;
			this.postcodeKey.IsEnabled = false;
			this.btnPostcodeKey.IsEnabled = false;
			this.searchDataType.IsEnabled = false;
		}

		/// <summary>
		/// Postcode keys are forced to upper case as they are typed, and the tooltip shows the
		/// country's format message.
		/// </summary>
		private void postcodeSearch_Checked(object sender, RoutedEventArgs e)
		{
            this.postcodeKey.CharacterCasing = CharacterCasing.Upper;

            Country country = this.cboCountryList.SelectedItem as Country;
            if (country != null)
            {
                this.postcodeKey.ToolTip = PostcodeFormat.Message(country.CountryID, string.Empty, true).TrimEnd(new char[] { '\r', '\n' });
            }
            
            this.searchSelect();

            this.postcodeKeyFocus();
        }

		private void streetSearch_Checked(object sender, RoutedEventArgs e)
		{
            this.postcodeKey.CharacterCasing = CharacterCasing.Normal;

            this.postcodeKey.ToolTip = this.streetSearch.ToolTip;

			this.searchSelect();

            this.postcodeKeyFocus();
		}

		/// <summary>
		/// Leaves manual entry and returns the form to search mode. The manual panel is hidden, the
		/// form cleared and locked, and the search inputs enabled, while the postcode box is locked
		/// again. Street search runs only on the web, so choosing it checks searchWeb and disables
		/// local data.
		/// </summary>
		private void searchSelect()
		{
			this.lblAddressEntry.Visibility = Visibility.Hidden;
			this.txtAddressEntry.Visibility = Visibility.Hidden;
			this.rectAddressEntry.Visibility = Visibility.Hidden;

			this.ClearAddress();
			this.EditAddress(false);
			this.lblCompanyNameFull.Visibility = Visibility.Hidden;
			this.companyNameFull.Visibility = Visibility.Hidden;
			this.EditContact(false);
			this.addressError.Visibility = Visibility.Visible;
			this.postcodeKey.IsEnabled = true;
			this.postcode.IsEnabled = false;
			this.btnPostcodeKey.IsEnabled = true;
			this.searchDataType.IsEnabled = true;

			if (this.dgPostcodeList.HasItems)
			{
				this.btnPostcodeList.Visibility = Visibility.Visible;
			}
			else
			{
				this.btnPostcodeList.Visibility = Visibility.Hidden;
			}
			
			if (this.streetSearch.IsChecked.Value)
			{
				this.searchWeb.IsChecked = true;
				this.localdata.IsEnabled = false;
			}
			else
			{
				this.localdata.IsEnabled = true;
			}

		}

		private void BuildingList_Street(AddressFind _addressFindPostcode, string _addressLine1)
		{
			this.companyName.Text = string.Empty;
			this.companyName.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.addressLine1.Text = _addressLine1;
			this.addressLine1.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.addressLine2.Text = _addressFindPostcode.District;
			this.addressLine2.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.addressLine3.Text = string.Empty;
			this.addressLine3.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.addressLine4.Text = string.Empty;
			this.addressLine4.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.addressLine5.Text = string.Empty;
			this.addressLine5.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.town.Text = _addressFindPostcode.City;
			this.town.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.county.Text = string.Empty;
			this.county.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.udprn.Text = _addressFindPostcode.Id;
			this.udprn.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.postcode.Text = _addressFindPostcode.PostalCode;
			this.postcode.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			this.fullAddress.GetBindingExpression(TextBlock.TextProperty).UpdateSource();
		}

		/// <summary>
		/// Swaps the building list into the grid and keeps the street list and its selection in
		/// dgPostcodeList_Store, for dgPostcodeList_Select to put back. The cast needs the grid's
		/// current source to be a List&lt;AddressFind&gt;. The first cell is focused when it can be
		/// found, and row 0 is selected.
		/// </summary>
		private void Buildings_Fill(List<IntList> _buildingFinds)
		{
			this.dgPostcodeList_Store = (List<AddressFind>)this.dgPostcodeList.ItemsSource;
			this.dgPostcodeList_StoreSelectedIndex = this.dgPostcodeList.SelectedIndex;
			this.dgPostcodeList.ItemsSource = _buildingFinds;
			this.dgPostcodeList.Items.Refresh();

			DataGridCell cell = null;
				cell = DataGridHelper.GetCell(this.dgPostcodeList, 0, 0);
			if (cell != null)
			{
				cell.Focus();
			}

			this.dgPostcodeList.SelectedIndex = 0;
		}

		/// <summary>
		/// Saves the key to the history, then loads the selected row. While no building list is
		/// showing, the row goes to dgPostcodeList_SelectItem. For countries with ID 28 or above,
		/// the grid then simply closes and focus moves on. Picking a street that opens a building
		/// list sets the store but also marks the row processed, so neither branch below runs and
		/// the building list stays open. Picking a street-list entry runs neither branch either,
		/// leaving its addresses in the grid.
		/// </summary>
		private void dgPostcodeList_Select()
		{
            var element = this.dgPostcodeList;
            var country = (Country)this.cboCountryList.SelectedItem;

			bool isProcessedAddressFromPostOrStreet = false;

			this.postcodeKey_save(this.postcodeKey);

			if (this.dgPostcodeList_Store == null) // requires no building list lookup
			{
				AddressFind addressFind = this.dgPostcodeList.SelectedItem as AddressFind;
				if (addressFind != null)
				{
					dgPostcodeList_SelectItem(addressFind);
					isProcessedAddressFromPostOrStreet = true;
				}
				else
				{
					IntList intList = this.dgPostcodeList.SelectedItem as IntList;
					if (intList != null)
					{
						dgPostcodeList_SelectItem(intList);
					}
				}
			}

            if (this.postcodeSearch.IsChecked.Value || this.streetSearch.IsChecked.Value)
			{
					if (country != null && country.CountryID >= 28)
					{
						this.dgPostcodeListCollapseHelper();
						element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
					}
					else
					{
						// Buildings list processing
						if (this.dgPostcodeList_Store != null && !isProcessedAddressFromPostOrStreet)
						{
							this.dgPostcodeListCollapseHelper();
							var addressLine1 = ((IntList)this.dgPostcodeList.SelectedItem).StreetAddress;
							this.dgPostcodeList.ItemsSource = this.dgPostcodeList_Store;
							this.dgPostcodeList.Items.Refresh();
							this.dgPostcodeList.SelectedIndex = this.dgPostcodeList_StoreSelectedIndex;
							this.dgPostcodeList_Store = null;

							this.BuildingList_Street((AddressFind)this.dgPostcodeList.SelectedItem, addressLine1);

							this.UpdateAddressAndSaveIfExistsLocally(country);

							this.EditAddress(false);
							this.EditContact(true);

							this.dgPostcodeListCollapseHelper();
							element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
						}
						else if (this.dgPostcodeList_Store == null & isProcessedAddressFromPostOrStreet)
						{
							this.UpdateAddressAndSaveIfExistsLocally(country);

							this.EditAddress(false);
							this.EditContact(true);

							// Code 5 is written after an AddressFind row that opened no building
							// list has been loaded.
							this.addressError.Text = "5";
							this.addressError.GetBindingExpression(TextBox.TextProperty).UpdateSource();

							this.dgPostcodeListCollapseHelper();
							element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
						}
					}
			}
		}

		/// <summary>
		/// Locks the search inputs and both search-mode buttons, and hides the error display.
		/// </summary>
		public void DisableSearch()
		{
		    this.postcodeKey.IsEnabled = false;
			this.btnPostcodeKey.IsEnabled = false;
			this.searchDataType.IsEnabled = false;
			this.addressError.Visibility = Visibility.Hidden;

			this.postcodeSearch.IsEnabled = false;
			this.streetSearch.IsEnabled = false;

		}

        /// <summary>
        /// Title-cases the box in the current culture and restores the caret and selection, which
        /// setting Text would otherwise lose. TextInfo.ToTitleCase leaves words that are all upper
        /// case alone, so mill lane becomes Mill Lane, but MILL lane becomes MILL Lane.
        /// </summary>
        private void TextBoxToProperCase(cTextBox txt)
        {
            int curCursorLoc = txt.SelectionStart;
            int curSelLength = txt.SelectionLength;

            CultureInfo CI = Thread.CurrentThread.CurrentCulture;
            TextInfo TI = CI.TextInfo;

            txt.Text = TI.ToTitleCase(txt.Text);

            txt.Select(curCursorLoc, curSelLength);
        }

        /// <summary>
        /// Only with a country selected: the key tooltip is set, and a new background thread
        /// fetches the credit balance, so the load itself does not wait on the service.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var country = this.cboCountryList.SelectedItem as Country;
            if (country != null)
            {
                 this.postcodeKey.ToolTip = PostcodeFormat.Message(country.CountryID, string.Empty, true).TrimEnd(new char[] {'\r', '\n'});

                    creditThread = new Thread(CheckCreditBalance);
                    creditThread.Start();
            }

        }

        /// <summary>
        /// Opens the whole address for editing from outside the control. UpdateLayout runs a layout
        /// pass, so the newly visible companyNameFull is arranged before it is given focus.
        /// </summary>
        public void addressFullEdit()
        {
            this.lblAddressEntry.Visibility = Visibility.Visible;
            this.txtAddressEntry.Visibility = Visibility.Visible;
            this.rectAddressEntry.Visibility = Visibility.Visible;

            this.EditAddress(true);

            this.lblCompanyName.Visibility = Visibility.Hidden;
            this.companyName.Visibility = Visibility.Hidden;
			this.lblCompanyNameFull.Visibility = Visibility.Visible;
			this.companyNameFull.Visibility = Visibility.Visible;

            this.UpdateLayout();
        
            this.companyNameFull.Focus();
        }

        /// <summary>
        /// Reverses addressFullEdit: hides the manual panel, locks the address, and shows the short
        /// company name only when EditAddress left it enabled.
        /// </summary>
        public void addressCancelEdit()
        {
            this.lblAddressEntry.Visibility = Visibility.Hidden;
            this.txtAddressEntry.Visibility = Visibility.Hidden;
            this.rectAddressEntry.Visibility = Visibility.Hidden;
            this.EditAddress(false);
            if (this.companyName.IsEnabled)
            {
                this.lblCompanyName.Visibility = Visibility.Visible;
                this.companyName.Visibility = Visibility.Visible;
            }
            else
            {
                this.lblCompanyName.Visibility = Visibility.Hidden;
                this.companyName.Visibility = Visibility.Hidden; 
            }
			this.lblCompanyNameFull.Visibility = Visibility.Hidden;
			this.companyNameFull.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// HideSearch and ShowSearch switch the same ten search and credit controls off and on.
        /// </summary>
        public void HideSearch()
        {
            this.lblSearch.Visibility = Visibility.Hidden;
            this.lblSearchKey.Visibility = Visibility.Hidden;
            this.postcodeKey.Visibility = Visibility.Hidden;
            this.btnPostcodeKey.Visibility = Visibility.Hidden;
            this.lblCountry.Visibility = Visibility.Hidden;
            this.cboCountryList.Visibility = Visibility.Hidden;
            this.searchType.Visibility = Visibility.Hidden;
            this.searchDataType.Visibility = Visibility.Hidden;
            this.creditBar.Visibility = Visibility.Hidden;
            this.creditBalance.Visibility = Visibility.Hidden;
        }

        public void ShowSearch()
        {
            this.lblSearch.Visibility = Visibility.Visible;
            this.lblSearchKey.Visibility = Visibility.Visible;
            this.postcodeKey.Visibility = Visibility.Visible;
            this.btnPostcodeKey.Visibility = Visibility.Visible;
            this.lblCountry.Visibility = Visibility.Visible;
            this.cboCountryList.Visibility = Visibility.Visible;
            this.searchType.Visibility = Visibility.Visible;
            this.searchDataType.Visibility = Visibility.Visible;
            this.creditBar.Visibility = Visibility.Visible;
            this.creditBalance.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Focuses the key box with the caret at the end of its text and nothing selected.
        /// </summary>
        private void postcodeKeyFocus()
        {
            this.postcodeKey.Focus();
            this.postcodeKey.Select(this.postcodeKey.Text.Length, 0);
        }

		/// <summary>
		/// Callers first write the retrieved address into the fields with UpdateSource, so the
		/// bound Address already holds it when GetLocalAddressIfExists is asked for a match. That
		/// Address is the DataContext itself or, when the DataContext is a ListCollectionView, its
		/// current item. A match supplies addressID and the contact fields. With no match or no
		/// bound Address, telephone and fax get the country's DefaultCode and addressID stays 0.
		/// </summary>
		private void UpdateAddressAndSaveIfExistsLocally(Country country)
		{
			this.addressID.Text = "0";
            this.addressID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			   
            Business.Model.Address address = null;
            address = this.DataContext as Business.Model.Address;
            if (address == null && this.DataContext is System.Windows.Data.ListCollectionView)
            {
                address = (this.DataContext as System.Windows.Data.ListCollectionView).CurrentItem as Business.Model.Address;
            }
        
            Business.Model.Address updatedAddress = null;
            AddressService addressService = null;

            if (address != null)
            {
                addressService = new AddressService(true);
                updatedAddress = addressService.GetLocalAddressIfExists(address);
            }

			if (updatedAddress != null)
			{
                this.addressID.Text = updatedAddress.AddressID.ToString();
                this.addressID.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.contact.Text = updatedAddress.Contact;
                this.contact.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.email.Text = updatedAddress.Email;
                this.email.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.telephone.Text = updatedAddress.Telephone;
                this.telephone.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.fax.Text = updatedAddress.Fax;
                this.fax.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.web.Text = updatedAddress.Web;
                this.web.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			}
			else
			{
                this.telephone.Text = country.DefaultCode;
                this.telephone.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			    this.fax.Text = country.DefaultCode;
                this.fax.GetBindingExpression(TextBox.TextProperty).UpdateSource();
			}
		}

        /// <summary>
        /// Runs once per history entry on each refresh of cvs. An entry passes when it starts with
        /// the key (ignoring case), belongs to the same country or country group, has the right
        /// Street flag for the mode, and the accepted count is below 10. Postcode mode also needs
        /// the key to reach postcodeKey.Threshold characters; street mode does not. With no country
        /// selected, 28 is assumed, which puts the filter in the group of IDs from 28 up.
        /// </summary>
        void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            //The view source cannot read the UI level combobox and text box values,
            //To get the values it must be a UserControl. (MVVM pattern seems to be the way)
            AutoCompleteEntry entry = e.Item as AutoCompleteEntry;
            bool IsInternational = false;
            int CountryID = 28;
            if (cboCountryList.SelectedItem != null) CountryID = ((Country)cboCountryList.SelectedItem).CountryID;
            if (CountryID >= 28)
            {
                IsInternational = true;
            }
            if (postcodeSearch.IsChecked.Value)
            {
                if (!string.IsNullOrEmpty(postcodeKey.Text) &&
                    entry.DisplayString.StartsWith(postcodeKey.Text, StringComparison.InvariantCultureIgnoreCase) &&
                    ((IsInternational) ? 
                        entry.CountryID >= 28 : 
                        entry.CountryID == CountryID) &&
                    !entry.Street &&
                    maxViewCount < 10 &&
                    (postcodeKey.Text.Length >= postcodeKey.Threshold))
                {
                    maxViewCount++;
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else if (streetSearch.IsChecked.Value)
            {
                if (!string.IsNullOrEmpty(postcodeKey.Text) &&
                    entry.DisplayString.StartsWith(postcodeKey.Text, StringComparison.InvariantCultureIgnoreCase) &&
                    ((IsInternational) ? 
                        entry.CountryID >= 28 : 
                        entry.CountryID == CountryID) &&
                    entry.Street &&
                    maxViewCount < 10)
                {
                    maxViewCount++;
                    e.Accepted = true;
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }
        
		/// <summary>
		/// Finds the row under the released mouse and selects it. It then writes the row's text
		/// into the key with inhibitTextChange set, hides the list and moves focus to the next
		/// control. Releases outside a cell do nothing.
		/// </summary>
		private void dgpostcodeKeyAutoComplete_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			DataGridCell dcell = DataGridHelper.CellClicked(sender, e);

			if (dcell != null)
			{
				DataGridRow drow = VisualTreeHelpers.FindAncestor<DataGridRow>(dcell);
				this.dgpostcodeKeyAutoComplete.SelectedIndex = this.dgpostcodeKeyAutoComplete.Items.IndexOf(drow.Item);

				this.inhibitTextChange = true;
                this.postcodeKey.Text = ((AutoCompleteEntry)this.dgpostcodeKeyAutoComplete.SelectedItem).DisplayString;
				this.dgpostcodeKeyAutoComplete.Visibility = Visibility.Hidden;
				this.dgpostcodeKeyAutoComplete.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

        /// <summary>
        /// Right-click deletes a history entry. ListCollectionView.Remove takes it out of the
        /// collection behind the grid, and save writes entries back to the file. The counter is
        /// reset before the view is refreshed, so up to ten entries show again.
        /// </summary>
        private void dgpostcodeKeyAutoComplete_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			DataGridCell dcell = DataGridHelper.CellClicked(sender, e);

			if (dcell != null)
			{
                System.Windows.Data.ListCollectionView lv = System.Windows.Data.CollectionViewSource.GetDefaultView(this.dgpostcodeKeyAutoComplete.ItemsSource) as System.Windows.Data.ListCollectionView;
				lv.Remove((AutoCompleteEntry)dcell.DataContext);
				save();
                this.maxViewCount = 0;
                cvs.View.Refresh();
			}
			e.Handled = true;
		}

        /// <summary>
        /// Adds the current key to the history when a result is picked. Postcode keys are stored
        /// only when they pass PostcodeFormat; street keys are stored as typed, with Street set.
        /// For IDs of 28 and up the entry is stored under 28, so a key saved while ID 31 is
        /// selected is later offered for any ID from 28 up. Duplicate checks compare text exactly,
        /// case included, and each addition rewrites the file.
        /// </summary>
        void postcodeKey_save(cTextBox ctextBox)
        {
            bool IsInternational = false;
            int countryID = 28;
            if (cboCountryList.SelectedItem != null) 
			countryID = ((Country)cboCountryList.SelectedItem).CountryID;

            if (countryID >= 28)
            {
                IsInternational = true;
            }
            if (entries == null)
            {
                // The history is not loaded yet if no edit has reached the autocomplete code;
                // populate reads it or creates an empty one.
                populate();
            }
            if (postcodeSearch.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(PostcodeFormat.Message( 
					countryID,
					ctextBox.Text
					)))
                {
                    if (IsInternational)
                    {
                        if (entries.Any(a => a.DisplayString.Equals(ctextBox.Text,StringComparison.InvariantCulture) && a.CountryID >= 28) == false)
                        {
                            entries.Add(new AutoCompleteEntry { DisplayString = ctextBox.Text, CountryID = 28 });
							save();
                        }
                    }
                    else
                    {
                        if (entries.Any(a => a.DisplayString.Equals(ctextBox.Text, StringComparison.InvariantCulture) && a.CountryID == countryID) == false)
                        {
                            entries.Add(new AutoCompleteEntry { DisplayString = ctextBox.Text, CountryID = countryID });
							save();
                        }
                    }
                }
            }
            else if (streetSearch.IsChecked.Value)
            {
                if (IsInternational)
                {
                    if (entries.Any(a => a.DisplayString.Equals(ctextBox.Text, StringComparison.InvariantCulture) && a.CountryID >= 28 && a.Street == true) == false)
                    {
                        entries.Add(new AutoCompleteEntry { DisplayString = ctextBox.Text, CountryID = 28, Street = true });
						save();
                    }
                }
                else
                {
                    if (entries.Any(a => a.DisplayString.Equals(ctextBox.Text, StringComparison.InvariantCulture) && a.CountryID == countryID && a.Street == true) == false)
                    {
                        entries.Add(new AutoCompleteEntry { DisplayString = ctextBox.Text, CountryID = countryID, Street = true });
						save();
                    }
                }
            }
       }

		/// <summary>
		/// Writes the whole history as XML. Any failure, such as an unwritable folder, is passed to
		/// ErrorEmail.SendError and not rethrown, so the in-memory list and the file can then
		/// differ.
		/// </summary>
		static void save()
        {
            try
            {
				System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.ObjectModel.ObservableCollection<AutoCompleteEntry>));
				// StreamWriter replaces the whole file each time, so every save writes the full
				// current list. The PalSist folder is made first on a new machine.
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
				using (System.IO.StreamWriter writer = new
					System.IO.StreamWriter(file))
				{
					serializer.Serialize(writer, entries);
				}

            }
            catch (Exception e)
            {
				Teltebex.PalSist.Business.Services.ErrorEmail.SendError(e);
            }
        }

        static bool read()
        {
			FileInfo fileinfo;

			long length = 0;
			// Returns true when a non-empty file was read into the list. Returns false when the
			// file is missing, zero length or can't be read, so populate starts an empty list.
			if (File.Exists(file)) // is the file created yet?
            {
				fileinfo = new FileInfo(file);
				length = fileinfo.Length;

            }
            if (length > 0)
            {
                try
                {
					// DTD processing is prohibited and no resolver is set, so the reader rejects
					// DTDs and fetches nothing external. On a failed read, entries keeps its
					// earlier value, and the return value reports whether that is null.
					System.Xml.Serialization.XmlSerializer xmlser = new System.Xml.Serialization.XmlSerializer(typeof(System.Collections.ObjectModel.ObservableCollection<AutoCompleteEntry>));
					using (System.IO.StreamReader readerObject = new
						   System.IO.StreamReader(file))
					using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(readerObject,
						   new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
					{
						entries = (xmlser.Deserialize(xmlReader)) as
								 System.Collections.ObjectModel.ObservableCollection<AutoCompleteEntry>;
					}
                }
                catch (Exception e)
                {
					Teltebex.PalSist.Business.Services.ErrorEmail.SendError(e);
                }
                return entries != null;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Loads the history into entries. When that fails, it starts an empty list and saves it at
		/// once, which also creates the file. Each call rereads the file and replaces entries.
		/// </summary>
		ObservableCollection<AutoCompleteEntry> populate()
		{
			if (!read())
			{
                entries = new ObservableCollection<AutoCompleteEntry>();
				save();
			}

			return entries;
		}

		/// <summary>
		/// Keeps the email validator in step with the address type, taken from the first word of
		/// the addressType box, so tracking applies only to Customer addresses. For other types,
		/// text over 60 characters is cut back with a beep: pasting 65 characters leaves the first
		/// 60, and the TextChanged raised by that cut sees CharRemoved set and only clears it. An
		/// empty box is pushed to the source at once. A validation error is cleared while the text
		/// is non-empty.
		/// </summary>
		private void email_TextChanged(object sender, TextChangedEventArgs e)
		{
			var addressType = this.getAddressTypeFromDescription(this.addressType.Text);

			this.emailValidator.EmailTracking = (addressType == AddressType.Customer);
			this.emailValidator.AddressType = (int)addressType;
            
			var textBox = sender as cTextBox;

			var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);

			if (!textBox.CharRemoved)
			{
				if (textBox.Text.Length == 0)
				{
					bindingExpression.UpdateSource();
				}

				if (addressType != AddressType.Customer)
				{
					if (textBox.Text.Length > 60)
					{
						textBox.CharRemoved = true;
						textBox.Text = textBox.Text.Substring(0, 60);
						textBox.Select(textBox.Text.Length, 0);
						SystemSounds.Beep.Play();
					}
				}
			}
			else
			{
				textBox.CharRemoved = false;
			}

			if (bindingExpression.HasError && textBox.Text.Length > 0)
			{
				System.Windows.Controls.Validation.ClearInvalid(bindingExpression);
			}
		}

		/// <summary>
		/// Trims the address when the box loses focus and pushes it to the source. Tracking applies
		/// to Customer addresses or to any non-empty address, and UpdateSource runs the binding's
		/// validation with those settings.
		/// </summary>
		private void email_LostFocus(object sender, RoutedEventArgs e)
		{
			var textBox = sender as cTextBox;

			textBox.Text = textBox.Text.Trim();

			var addressType = this.getAddressTypeFromDescription(this.addressType.Text);

			this.emailValidator.EmailTracking = (addressType == AddressType.Customer || !string.IsNullOrEmpty(textBox.Text));
			this.emailValidator.AddressType = (int)addressType;

			var textBoxBE = textBox.GetBindingExpression(TextBox.TextProperty);

			textBoxBE.UpdateSource();
		}

		/// <summary>
		/// Hides the grid and shows email, but unlike dgOpen(false) leaves addressError and the
		/// list button as they are.
		/// </summary>
		private void dgPostcodeListCollapseHelper()
		{
			this.dgPostcodeList.Visibility = Visibility.Hidden;
			this.email.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Parses the first space-separated word, upper-cased and matched ignoring case, as an
		/// AddressType. Null or empty text gives Unknown. A description such as Customer delivery
		/// gives Customer.
		/// </summary>
		private AddressType getAddressTypeFromDescription(string text)
		{
			AddressType addressType = AddressType.Unknown;

			if (!string.IsNullOrEmpty(text))
			{
				Enum.TryParse(text.Split(new char[] {' '})[0].ToUpper(), true, out addressType);
			}

			return addressType;
		}
    }
}
