/*
 * Exercises the business model's rules directly, with no database: consignment checks, weight and
 * lift limits that switch with the pallet distributor setting, pallet place figures and how they
 * roll up into consignment totals, manifest trailer checks, postcode formats, edit tracking and
 * change notifications. The model reads the distributor from a shared application setting. Each
 * test therefore starts and ends with it at 0, and test parallelisation is off for the assembly so
 * no two tests see each other's value. A helper builds a consignment that passes every check, and
 * tests then break it one part at a time.
 */
using System;
using System.Collections.ObjectModel;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.UI.PalSist.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PalSist.Tests
{
    /// <summary>
    /// The model's rules: consignment limits under both pallet distributors, pallet figures,
    /// manifest checks and postcode formats.
    /// </summary>
    public class ModelTests : IDisposable
    {
        public ModelTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one; a test
            // that switched to distributor 1 cannot leak into the next.
            Settings.Default.PalletDistributor = 0;
        }

        public void Dispose()
        {
            // Runs again on teardown, so an assertion failing halfway through a distributor-1 test
            // still leaves the shared setting at 0.
            Settings.Default.PalletDistributor = 0;
        }

        private static Address Address(string postcode)
        {
            // Every address made here is a delivery address in country 28, whose format the
            // postcodes used below satisfy.
            return new Address { Postcode = postcode, CountryID = 28, AddressType = (short)AddressType.Delivery };
        }

        private static Consignment CompleteConsignment(Manifest manifest, string number)
        {
            // Filled so every check passes under distributor 0: 2 lifts for one full and one half
            // pallet, 800 within the 1200 + 500 those two allow, a pallet type, a surcharge and
            // both addresses.
            var consignment = new Consignment
            {
                Manifest = manifest, IsAdded = true, Number = number, Lifts = 2, Weight = 800, Full = 1, Half = 1,
                ServiceSurchargeID = 1, Service = ServiceStatus.NotProcessed.ToString(), PalletType = "STD",
                Collection = Address("CV22 7QT"), Delivery = Address("B1 1AA")
            };
            // The duplicate-number check searches the manifest's consignments, so a consignment
            // has to be added before a twin can be found.
            manifest.Consignments.Add(consignment);
            return consignment;
        }

        [Fact]
        public void CompleteConsignmentIsValidAndMissingPartsAreReported()
        {
            var manifest = new Manifest();
            var consignment = CompleteConsignment(manifest, "C1");

            Assert.True(Consignment.ValidConsignment(manifest, consignment, true, true));
            // A valid consignment leaves Error as an empty string, not null.
            Assert.Equal(string.Empty, consignment.Error);

            consignment.Delivery = null;
            // With this surcharge ID the consignment is reported as an invalid timed delivery.
            consignment.ServiceSurchargeID = 5;
            Assert.False(Consignment.ValidConsignment(manifest, consignment, true, true));
            // UIMessage is static and holds the result of the last validation; the two faults are
            // joined with ' | ', surcharge first.
            Assert.Equal("Invalid Timed Delivery. | No Delivery Address", Consignment.UIMessage);

            var twin = CompleteConsignment(manifest, "C1");
            // A second consignment with number 'C1' in the same manifest fails, and the message is
            // read through the Number column indexer rather than Error.
            Assert.False(Consignment.ValidConsignment(manifest, twin, true, true));
            Assert.Contains("'C1' already in Manifest.", twin["Number"]);
        }

        [Fact]
        public void WeightAndLiftLimitsFollowThePalletDistributor()
        {
            // Constructing a consignment loads the current distributor's limits into the static
            // properties; the instance itself is thrown away.
            new Consignment();
            Assert.Equal(500, Consignment.HalfPalletWeightLimit);
            // 2 full and 1 half allow 2 x 1200 + 500 = 2900.
            Assert.Equal("Weight per pallet exceeded." + Environment.NewLine, Consignment.WeightError(3000, 3, 2, 1, 0, false));
            // Exactly 2900 passes, so the per-pallet limit is inclusive.
            Assert.Equal(string.Empty, Consignment.WeightError(2900, 3, 2, 1, 0, false));
            Assert.Equal("Cannot be zero." + Environment.NewLine, Consignment.LiftsError(0, false));
            // Under distributor 0 lifts must lie between 1 and 50.
            Assert.Equal("Total cannot be greater than 50." + Environment.NewLine, Consignment.LiftsError(51, false));

            // The static limits do not follow this change until the constructor runs again on the
            // next line.
            Settings.Default.PalletDistributor = 1;
            new Consignment();
            Assert.Equal(600, Consignment.HalfPalletWeightLimit);
            Assert.Equal(300, Consignment.QuarterPalletWeightLimit);
            // The same 3000 that failed per pallet now passes, because distributor 1 checks a
            // total limit that 24001 exceeds.
            Assert.Equal(string.Empty, Consignment.WeightError(3000, 3, 2, 1, 0, false));
            Assert.Equal("Weight limit exceeded." + Environment.NewLine, Consignment.WeightError(24001, 3, 2, 1, 0, false));
            // Zero lifts are accepted under distributor 1.
            Assert.Equal(string.Empty, Consignment.LiftsError(0, false));

            // Pall-Ex needs a pallet type, and lifts may be zero.
            var manifest = new Manifest();
            var consignment = CompleteConsignment(manifest, "P1");
            consignment.Lifts = 0;
            Assert.True(Consignment.ValidConsignment(manifest, consignment, false, false));
            consignment.PalletType = string.Empty;
            // Emptying only the pallet type turns a passing consignment into a failing one.
            Assert.False(Consignment.ValidConsignment(manifest, consignment, false, false));
        }

        [Fact]
        public void PalletFiguresAndConsignmentTotals()
        {
            var pallet = new Pallet();
            // A new pallet already counts as one quarter place before any figure is set.
            Assert.Equal(1, pallet.Quarter);

            // 450 each is a half; the length of 2.0 doubles the places, and 900 over 4 is a quarter.
            pallet.Length = 2.0;
            pallet.Quantity = 2;
            pallet.Weight = 900;
            Assert.Equal(4, pallet.Quarter);
            // The place lands in exactly one of quarter, half or full, so the other two stay at
            // zero.
            Assert.Equal(0, pallet.Half + pallet.Full);

            // 4.0 loading metre over 10 pallets is 0.4 each: one step a pallet.
            var loading = new Pallet { Quantity = 10, Weight = 400 };
            loading.LoadingMetre = 4.0;
            Assert.Equal(10, loading.Quarter);

            var consignment = new Consignment();
            var onConsignment = new Pallet { Consignment = consignment };
            // The pallet has to be both linked to the consignment and in its Pallets list; the
            // weight change then rolls up into the consignment's Full, Weight and Lifts.
            consignment.Pallets.Add(onConsignment);
            onConsignment.Weight = 700;
            Assert.Equal(1, consignment.Full);
            Assert.Equal(700, consignment.Weight);
            // 700 on one line counts as one full place and one lift.
            Assert.Equal(1, consignment.Lifts);

            // A cancelled first edit puts the pallet and the consignment totals back.
            System.ComponentModel.IEditableObject editable = onConsignment;
            editable.BeginEdit();
            onConsignment.Quantity = 2;
            onConsignment.Weight = 1500;
            editable.CancelEdit();
            Assert.Equal(700, onConsignment.Weight);
            Assert.Equal(700, consignment.Weight);
            Assert.Equal(1, consignment.Lifts);

            // A line heavier than a short holds is reported, not thrown.
            var heavy = new Pallet { Consignment = consignment, Quantity = 30, Weight = 36000 };
            // The text comes from the column indexer exactly, with no trailing newline, unlike the
            // consignment WeightError strings.
            Assert.Equal("Weight limit exceeded.", heavy["Weight"]);
        }

        [Fact]
        public void ManifestTrailerIDChecks()
        {
            // The uniqueness check searches the manifests already on the account.
            var account = new Account { Manifests = new Collection<Manifest>() };
            var receipt = new DateTime(2026, 12, 14, 9, 0, 0);
            account.Manifests.Add(new Manifest { ManifestID = 3, TrailerID = "TR0001", Receipt = receipt });

            var manifest = new Manifest { Account = account, Receipt = receipt.AddHours(2) };
            // A missing trailer ID is the first thing reported.
            Assert.Equal("Trailer ID required.", manifest["TrailerID"]);
            manifest.TrailerID = new string('A', 21);
            // 21 characters is one over the limit.
            Assert.Equal(Manifest.Maximum20Characters, manifest["TrailerID"]);
            manifest.TrailerID = "tr0001";
            // The match ignores case: 'tr0001' clashes with the stored 'TR0001' two hours apart.
            Assert.Equal(Manifest.TrailerIDAlreadyExists, manifest["TrailerID"]);
            manifest.Receipt = receipt.AddDays(1);
            // Moving the receipt a day on clears the clash; once every column passes, Error is
            // empty.
            Assert.Equal(string.Empty, manifest.Error);
            manifest.Receipt = null;
            // A null receipt is reported through Error.
            Assert.Equal("Receipt date required.", manifest.Error);
        }

        [Fact]
        public void PostcodeFormats()
        {
            // The last argument is false here; country 28 accepts the spaced form.
            Assert.Equal(string.Empty, PostcodeFormat.Message(28, "CV22 7QT", false));
            Assert.Equal(string.Empty, PostcodeFormat.Message(34, "CV22 7QT", true));
            // With the last argument true, country 28 rejects the unspaced form, and the message
            // starts with the pattern it expects.
            Assert.StartsWith("Postcode format must be AANN NAA", PostcodeFormat.Message(28, "CV227QT", true));
            // Country 13 accepts 'IE12 3' and, with the last argument true, rejects 'IE123'.
            Assert.Equal(string.Empty, PostcodeFormat.Message(13, "IE12 3", false));
            Assert.StartsWith("Postcode format must be IENN N", PostcodeFormat.Message(13, "IE123", true));
            Assert.Equal(string.Empty, PostcodeFormat.Message(10, "10115", true));
            // Country 10 accepts five digits, and four fail even with the last argument false.
            Assert.StartsWith("Postcode format must be NNNNN", PostcodeFormat.Message(10, "1011", false));

            // An address holds its postcode in the full format of its country.
            var address = new Address { CountryID = 28, Postcode = "CV22 7QT" };
            // An address checks its postcode against its own CountryID, through both the indexer
            // and Error.
            Assert.Equal(string.Empty, address["Postcode"]);
            address.Postcode = "CV227QT";
            Assert.StartsWith("Postcode format must be AANN NAA", address.Error);
        }

        [Fact]
        public void EditedRecordsKnowWhatChanged()
        {
            var user = new User { FirstName = "Ann", LastName = "Lee", Email = "ann@example.com", Password = "pw", PasswordHint = "hint" };
            System.ComponentModel.IEditableObject editable = user;
            editable.BeginEdit();
            // Straight after BeginEdit the snapshot matches the current values.
            Assert.True(user.NoBeginChangesExist());
            user.IsDeleted = true;
            Assert.False(user.NoBeginChangesExist());
            // DeletedChanged compares the value passed in with the snapshot taken by BeginEdit.
            Assert.True(user.DeletedChanged(user.IsDeleted));
            editable.CancelEdit();
            // Cancelling restores the snapshot.
            Assert.False(user.IsDeleted);

            user.ConfirmPassword = "other";
            // The confirm check stays silent until ValidateConfirm is set, so a mismatch shows
            // only once it is asked for.
            Assert.Equal(string.Empty, user["ConfirmPassword"]);
            user.ValidateConfirm = true;
            Assert.Equal("Passwords do not match.", user["ConfirmPassword"]);
        }

        [Fact]
        public void AddressAndCompanyRaiseFullAddressWhenAPartChanges()
        {
            var raised = new System.Collections.Generic.List<string>();
            var address = new Address();
            var company = new Company();
            address.PropertyChanged += (s, e) => raised.Add("Address." + e.PropertyName);
            company.PropertyChanged += (s, e) => raised.Add("Company." + e.PropertyName);
            address.Town = "Rugby";
            address.Contact = "Ann";
            company.Postcode = "CV21 1AA";
            // A change to a part raises its own name and then FullAddress, in that order; Contact
            // raises only itself, so it is not treated as an address part.
            Assert.Equal(new[] { "Address.Town", "Address.FullAddress", "Address.Contact", "Company.Postcode", "Company.FullAddress" }, raised);
            // With only the town set, FullAddress is the town alone, with nothing added for the
            // empty parts.
            Assert.Equal("Rugby", address.FullAddress);
        }
    }
}
