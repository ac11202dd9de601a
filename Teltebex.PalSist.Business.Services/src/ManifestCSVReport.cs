/*
 * Turns a manifest's consignments into a CSV export. The public Generate opens the target file and
 * passes a writer to the private Generate. That method builds an in-memory DataTable whose column
 * set depends on the PalletDistributor setting, adds one row per non-deleted consignment, and
 * hands the table to the inherited ProduceCSV. The first layout mostly copies fields as they stand
 * and fills many columns with empty strings. The second trims and caps text through limitFieldSize
 * and CountryUK and turns the delivery time into hours and minutes. removeBlankLines and
 * combineAddressFields pack an address, with its town and county, into at most five entries.
 */
namespace Teltebex.PalSist.Business.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;

    using Teltebex.PalSist.Business.Model;

    /// <summary>
    /// Exports a manifest's consignments to CSV in one of two column layouts, chosen by the
    /// PalletDistributor setting. Every column is typed as string.
    /// </summary>
    public class ManifestCSVReport : ReportBase
    {
        
        

        /// <summary>
        /// FileMode.Create replaces an existing file. The writer is disposed before the stream,
        /// which flushes buffered text to disk.
        /// </summary>
        public void Generate(string outputFilename, Manifest manifest)
        {
            // A missing directory or an invalid path throws here, before the company lookup or any
            // consignment is read.
            using (FileStream fs = new FileStream(outputFilename, FileMode.Create))
            {
                // A StreamWriter built on a stream writes UTF-8 with no byte-order mark, so
                // non-ASCII characters in names and addresses arrive as multi-byte UTF-8
                // sequences.
                using (StreamWriter fileout = new StreamWriter(fs))
                {
                    // This resolves to the private TextWriter overload, because StreamWriter
                    // derives from TextWriter. If that call throws before writing starts, the file
                    // has already been created or truncated and is left empty.
                    Generate(fileout, manifest);
                }
            }
        }

        /// <summary>
        /// The whole table is built in memory before any text is written. A failure while filling
        /// rows therefore leaves the output empty rather than half-written.
        /// </summary>
        private void Generate(TextWriter output, Manifest manifest)
        {
          // The table lives only for this call. Each branch below adds its own column set and the
          // two are never mixed, so both layouts can use names such as Weight and TailLift.
          DataTable _output = new DataTable();
          // Company is read once per export. Only the first layout uses it, for Collection_Depot.
          CompanyService companyService = new CompanyService(true);
          // The company is fetched for both layouts but is only dereferenced in the first, at
          // Collection_Depot. A null company therefore throws only when that layout reaches a
          // non-deleted consignment.
          Company company = companyService.GetCompany();
          // Zero selects the first layout. Any other value, including a negative one, selects the
          // second.
          int palletDistributor = Teltebex.PalSist.UI.PalSist.Properties.Settings.Default.PalletDistributor;
          
          // The setting is read on every call, so each export uses whatever value the settings
          // object holds at that moment.
          if (palletDistributor == 0)
          {
              // The order of Columns.Add fixes the table's column order. Rows are filled by name,
              // so a new column needs both an Add here and an assignment below, or its cells stay
              // DBNull.
              _output.Columns.Add("UniqueConID", System.Type.GetType("System.String"));
              // Of the columns from UniqueConID to Transaction, only Number, CustRef, Code and
              // Name receive data. The other seven are filled with empty strings.
              _output.Columns.Add("CarrierName", System.Type.GetType("System.String"));
              _output.Columns.Add("Number", System.Type.GetType("System.String"));
              _output.Columns.Add("ImportID", System.Type.GetType("System.String"));
              _output.Columns.Add("Entered", System.Type.GetType("System.String"));
              _output.Columns.Add("CustRef", System.Type.GetType("System.String"));
              _output.Columns.Add("ConsignmentDescription", System.Type.GetType("System.String"));
              _output.Columns.Add("TransferAccountcode", System.Type.GetType("System.String"));
              _output.Columns.Add("Code", System.Type.GetType("System.String"));
              _output.Columns.Add("Name", System.Type.GetType("System.String"));
              _output.Columns.Add("Transaction", System.Type.GetType("System.String"));

              // In the load group, Lifts, Weight and the Full, Half and Quarter counts are numbers
              // turned into text. Handball and TailLift become yes or no, and Type4, Type5 and
              // Returns stay empty.
              _output.Columns.Add("Lifts", System.Type.GetType("System.String"));
              _output.Columns.Add("Weight", System.Type.GetType("System.String"));
              _output.Columns.Add("Handball", System.Type.GetType("System.String"));
              _output.Columns.Add("TailLift", System.Type.GetType("System.String"));
              _output.Columns.Add("InsuranceCurrency", System.Type.GetType("System.String"));
              _output.Columns.Add("InsuranceCover", System.Type.GetType("System.String"));
              _output.Columns.Add("Full", System.Type.GetType("System.String"));
              _output.Columns.Add("Half", System.Type.GetType("System.String"));
              _output.Columns.Add("Quarter", System.Type.GetType("System.String"));

              _output.Columns.Add("Type4", System.Type.GetType("System.String"));
              _output.Columns.Add("Type5", System.Type.GetType("System.String"));
              _output.Columns.Add("Returns", System.Type.GetType("System.String"));

              // In the collection block, Collection_Depot is the only value taken from the
              // company. Address, contact and postcode come from item.Collection, while the
              // service, surcharge, due date, reference, contact-name and zone columns stay empty.
              _output.Columns.Add("Collection_Depot", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Service_Code", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Surcharge_Code", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Service_Surcharge_ShortText", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Service_Surcharge_Text", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Duedate", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Duetime", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Reference", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_contact_name", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_PostcodeKey", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Contact", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Telephone", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_CompanyName", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_AddressLine1", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_AddressLine2", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_AddressLine3", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_AddressLine4", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_AddressLine5", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Town", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_County", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Country_Printable", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Postcode", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Zone", System.Type.GetType("System.String"));
              _output.Columns.Add("Customer_Collection_zone", System.Type.GetType("System.String"));

              // Unlike the collection block, the delivery block fills its service and surcharge
              // columns and its due date and time, from item.ServiceSurcharge, DelDate and
              // DelTime.
              _output.Columns.Add("Delivery_Depot", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Service_Code", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Surcharge_Code", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Service_Surcharge_ShortText", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Service_Surcharge_Text", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Duedate", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Duetime", System.Type.GetType("System.String"));
              _output.Columns.Add("BIN_Reference", System.Type.GetType("System.String"));
              _output.Columns.Add("BIN_Contact", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_PostcodeKey", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Contact", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Telephone", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_CompanyName", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_AddressLine1", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_AddressLine2", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_AddressLine3", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_AddressLine4", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_AddressLine5", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Town", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_County", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Country_Printable", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Postcode", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Zone", System.Type.GetType("System.String"));
              _output.Columns.Add("Customer_Delivery_zone", System.Type.GetType("System.String"));
              // From Bar_Codes to LastPODTypeStatus, only Manifest_Note and BINRequest carry data.
              // The charge, invoice, proof-of-delivery, truck and hub columns are empty strings.
              _output.Columns.Add("Bar_Codes", System.Type.GetType("System.String"));
              _output.Columns.Add("Manifest_Note", System.Type.GetType("System.String"));
              _output.Columns.Add("Notes", System.Type.GetType("System.String"));
              _output.Columns.Add("Collect_Deliver", System.Type.GetType("System.String"));
              _output.Columns.Add("Currency", System.Type.GetType("System.String"));
              _output.Columns.Add("Consignment_Revenue", System.Type.GetType("System.String"));
              _output.Columns.Add("Customer_Price", System.Type.GetType("System.String"));
              _output.Columns.Add("Hub_Charge", System.Type.GetType("System.String"));
              _output.Columns.Add("Primary_Delivery_Charge", System.Type.GetType("System.String"));
              _output.Columns.Add("Primary_Collection_Charge", System.Type.GetType("System.String"));
              _output.Columns.Add("Other_Credit_Debits", System.Type.GetType("System.String"));
              _output.Columns.Add("Paying_Depot", System.Type.GetType("System.String"));
              _output.Columns.Add("Invoice_Number", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Name", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Notes", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Date", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Time", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Batch_Number", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPOD_Image_Filename", System.Type.GetType("System.String"));
              _output.Columns.Add("Truck_Record_In", System.Type.GetType("System.String"));
              _output.Columns.Add("Truck_Record_Out", System.Type.GetType("System.String"));
              _output.Columns.Add("BINRequest", System.Type.GetType("System.String"));
              _output.Columns.Add("Hub_Used", System.Type.GetType("System.String"));
              _output.Columns.Add("LastPODTypeStatus", System.Type.GetType("System.String"));
              _output.Columns.Add("Collection_Address_ISO", System.Type.GetType("System.String"));
              _output.Columns.Add("Delivery_Address_ISO", System.Type.GetType("System.String"));

              // Deleted consignments are skipped. A manifest with none left still yields a table
              // with columns but no rows.
              foreach (var item in manifest.Consignments)
              {
                  // The test compares with false. If IsDeleted is a nullable flag, a null value
                  // also skips the consignment.
                  if (item.IsDeleted == false)
                  {
                      // NewRow gives a row that has the table's columns but is not yet part of the
                      // table. If any assignment below throws before Rows.Add, the row is
                      // discarded.
                      DataRow row = _output.NewRow();

                      row["UniqueConID"] = String.Empty;
                      row["CarrierName"] = String.Empty;
                      // Number is written as it stands. The second layout writes the same value
                      // under OrderNo.
                      row["Number"] = item.Number;
                      row["ImportID"] = String.Empty;
                      row["Entered"] = String.Empty;
                      // CustReference is copied without trimming or a length cap. The same holds
                      // for every text field in this layout, unlike the capped address fields of
                      // the second layout.
                      row["CustRef"] = item.CustReference;
                      row["ConsignmentDescription"] = String.Empty;
                      row["TransferAccountcode"] = String.Empty;
                      // Account comes from the manifest argument, so it is the same on every row.
                      row["Code"] = manifest.Account.Code;
                      row["Name"] = manifest.Account.Name;
                      row["Transaction"] = String.Empty;
                      row["Lifts"] = item.Lifts.ToString();
                      // ToString() with no culture follows the machine's current culture. If
                      // Weight is a fractional type, a machine using a comma as decimal separator
                      // writes 12,5 for 12.5, whereas the dates are pinned to the invariant
                      // culture.
                      row["Weight"] = item.Weight.ToString();
                      // Anything other than true, including null on a nullable flag, is written as
                      // "no".
                      row["Handball"] = item.Handball == true ? "yes" : "no";
                      row["TailLift"] = item.TailLift == true ? "yes" : "no";
                      // InsCurrency is cast to the Currency enum. A number with no matching member
                      // is written as digits.
                      row["InsuranceCurrency"] = ((Currency)item.InsCurrency).ToString();
                      // InsCover is assigned without conversion, unlike the counts around it,
                      // which go through ToString().
                      row["InsuranceCover"] = item.InsCover;
                      row["Full"] = item.Full.ToString();
                      row["Half"] = item.Half.ToString();
                      row["Quarter"] = item.Quarter.ToString();
                      row["Type4"] = String.Empty;
                      row["Type5"] = String.Empty;
                      row["Returns"] = String.Empty;

                      row["Collection_Depot"] = company.ThirdPartyServiceCode;
                      row["Collection_Service_Code"] = String.Empty;
                      row["Collection_Surcharge_Code"] = String.Empty;
                      row["Collection_Service_Surcharge_ShortText"] = String.Empty;
                      row["Collection_Service_Surcharge_Text"] = String.Empty;
                      row["Collection_Duedate"] = String.Empty;
                      row["Collection_Duetime"] = String.Empty;
                      row["Collection_Reference"] = String.Empty;
                      row["Collection_contact_name"] = String.Empty;
                      // The same postcode feeds both PostcodeKey and Postcode.
                      row["Collection_PostcodeKey"] = item.Collection.Postcode;
                      // Contact, telephone, company name and the five address lines are copied
                      // untrimmed, so surrounding spaces reach the CSV.
                      row["Collection_Contact"] = item.Collection.Contact;
                      row["Collection_Telephone"] = item.Collection.Telephone;
                      row["Collection_CompanyName"] = item.Collection.CompanyName;
                      row["Collection_AddressLine1"] = item.Collection.AddressLine1;
                      row["Collection_AddressLine2"] = item.Collection.AddressLine2;
                      row["Collection_AddressLine3"] = item.Collection.AddressLine3;
                      row["Collection_AddressLine4"] = item.Collection.AddressLine4;
                      row["Collection_AddressLine5"] = item.Collection.AddressLine5;
                      row["Collection_Town"] = item.Collection.Town;
                      row["Collection_County"] = item.Collection.County;

                      // The name is the CountryName enum member for CountryID narrowed to Int16,
                      // then upper-cased. The delivery side reads the Country record's Description
                      // instead, so the two sources differ.
                      row["Collection_Country_Printable"] = ((CountryName)(Int16)item.Collection.CountryID).ToString().ToUpper();
                      row["Collection_Postcode"] = item.Collection.Postcode;
                      row["Collection_Zone"] = String.Empty;
                      row["Customer_Collection_zone"] = String.Empty;
                      

                      // A zero or negative depot number gives an empty cell.
                      row["Delivery_Depot"] = item.DeliveryDepot > 0 ? item.DeliveryDepot.ToString() : String.Empty;
                      // Every non-deleted consignment needs a non-null ServiceSurcharge here, as
                      // in the second layout. One missing surcharge makes the whole export fail
                      // before any text is written.
                      row["Delivery_Service_Code"] = item.ServiceSurcharge.ServiceCode;
                      row["Delivery_Surcharge_Code"] = item.ServiceSurcharge.SurchargeCode;
                      row["Delivery_Service_Surcharge_ShortText"] = item.ServiceSurcharge.ShortText;
                      row["Delivery_Service_Surcharge_Text"] = item.ServiceSurcharge.Description;
                      // The invariant culture keeps "/" as the separator whatever the machine's
                      // culture. A null date gives an empty cell.
                      row["Delivery_Duedate"] = (item.DelDate == null) ? string.Empty : ((DateTime)item.DelDate).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                      // This is the raw DelTime number. The second layout reads the same number as
                      // seconds after midnight.
                      row["Delivery_Duetime"] = item.DelTime.ToString();
                      // BINReference and BINContact are copied raw. The matching request flag is
                      // written near the end of the row as BINRequest.
                      row["BIN_Reference"] = item.BINReference;
                      row["BIN_Contact"] = item.BINContact;
                      // Delivery_PostcodeKey repeats Delivery_Postcode, mirroring the collection
                      // side.
                      row["Delivery_PostcodeKey"] = item.Delivery.Postcode;
                      row["Delivery_Contact"] = item.Delivery.Contact;
                      row["Delivery_Telephone"] = item.Delivery.Telephone;
                      row["Delivery_CompanyName"] = item.Delivery.CompanyName;
                      row["Delivery_AddressLine1"] = item.Delivery.AddressLine1;
                      row["Delivery_AddressLine2"] = item.Delivery.AddressLine2;
                      row["Delivery_AddressLine3"] = item.Delivery.AddressLine3;
                      row["Delivery_AddressLine4"] = item.Delivery.AddressLine4;
                      row["Delivery_AddressLine5"] = item.Delivery.AddressLine5;
                      row["Delivery_Town"] = item.Delivery.Town;
                      row["Delivery_County"] = item.Delivery.County;
                      // Description is upper-cased using the current culture, as the collection
                      // name is. A null Country or a null Description throws here.
                      row["Delivery_Country_Printable"] = item.Delivery.Country.Description.ToUpper();
                      row["Delivery_Postcode"] = item.Delivery.Postcode;
                      row["Delivery_Zone"] = String.Empty;
                      row["Customer_Delivery_zone"] = String.Empty;
                      row["Bar_Codes"] = String.Empty;
                      // item.Notes goes into Manifest_Note, while the column named Notes stays
                      // empty.
                      row["Manifest_Note"] = item.Notes;
                      row["Notes"] = String.Empty;
                      row["Collect_Deliver"] = String.Empty;
                      row["Currency"] = String.Empty;
                      row["Consignment_Revenue"] = String.Empty;
                      row["Customer_Price"] = String.Empty;
                      row["Hub_Charge"] = String.Empty;
                      row["Primary_Delivery_Charge"] = String.Empty;
                      row["Primary_Collection_Charge"] = String.Empty;
                      row["Other_Credit_Debits"] = String.Empty;
                      row["Paying_Depot"] = String.Empty;
                      row["Invoice_Number"] = String.Empty;
                      row["LastPOD_Name"] = String.Empty;
                      row["LastPOD_Notes"] = String.Empty;
                      row["LastPOD_Date"] = String.Empty;
                      row["LastPOD_Time"] = String.Empty;
                      row["LastPOD_Batch_Number"] = String.Empty;
                      row["LastPOD_Image_Filename"] = String.Empty;
                      row["Truck_Record_In"] = String.Empty;
                      row["Truck_Record_Out"] = String.Empty;
                      row["BINRequest"] = item.BINRequest == true ? "yes" : "no"; ;
                      row["Hub_Used"] = String.Empty;
                      row["LastPODTypeStatus"] = String.Empty;
                      // ISO2 comes from the Country objects, while the printable names above come
                      // from other sources.
                      row["Collection_Address_ISO"] = item.Collection.Country.ISO2;
                      // ISO2 is written as stored, without the upper-casing applied to the
                      // printable country names.
                      row["Delivery_Address_ISO"] = item.Delivery.Country.ISO2;

                      // Rows keep the order in which manifest.Consignments enumerates, and deleted
                      // consignments leave no gap.
                      _output.Rows.Add(row);
                  }
              }
          }
          else
          {
              // Second layout. Column order here again fixes the table order, and every column is
              // assigned below.
              _output.Columns.Add("MP3JobNo", System.Type.GetType("System.String"));
              // The columns fall into four groups: job and reference fields, the collection
              // address, the delivery address, then pallet counts, weight and charges.
              _output.Columns.Add("AccountCode", System.Type.GetType("System.String"));
              _output.Columns.Add("JobType", System.Type.GetType("System.String"));
              _output.Columns.Add("DelType", System.Type.GetType("System.String"));
              _output.Columns.Add("WorkType", System.Type.GetType("System.String"));
              _output.Columns.Add("MoveType", System.Type.GetType("System.String"));
              _output.Columns.Add("OrderNo", System.Type.GetType("System.String"));
              _output.Columns.Add("Ref2", System.Type.GetType("System.String"));
              _output.Columns.Add("PallExBarcode", System.Type.GetType("System.String"));
              _output.Columns.Add("TailLift", System.Type.GetType("System.String"));
              _output.Columns.Add("BookIn", System.Type.GetType("System.String"));
              _output.Columns.Add("Instructions", System.Type.GetType("System.String"));
              _output.Columns.Add("ColCompany", System.Type.GetType("System.String"));
              _output.Columns.Add("ColAddress1", System.Type.GetType("System.String"));
              _output.Columns.Add("ColAddress2", System.Type.GetType("System.String"));
              _output.Columns.Add("ColTown", System.Type.GetType("System.String"));
              _output.Columns.Add("ColCountry", System.Type.GetType("System.String"));
              _output.Columns.Add("ColPostCode", System.Type.GetType("System.String"));
              _output.Columns.Add("ColContact", System.Type.GetType("System.String"));
              _output.Columns.Add("ColTelNo", System.Type.GetType("System.String"));
              // ColDate and ColTime are declared but always assigned empty strings, so the
              // collection side of this layout carries no timing.
              _output.Columns.Add("ColDate", System.Type.GetType("System.String"));
              _output.Columns.Add("ColTime", System.Type.GetType("System.String"));
              _output.Columns.Add("DelCompany", System.Type.GetType("System.String"));
              _output.Columns.Add("DelAddress1", System.Type.GetType("System.String"));
              _output.Columns.Add("DelAddress2", System.Type.GetType("System.String"));
              _output.Columns.Add("DelTown", System.Type.GetType("System.String"));
              _output.Columns.Add("DelCountry", System.Type.GetType("System.String"));
              _output.Columns.Add("DelPostCode", System.Type.GetType("System.String"));
              _output.Columns.Add("DelContact", System.Type.GetType("System.String"));
              _output.Columns.Add("DelTelNo", System.Type.GetType("System.String"));
              _output.Columns.Add("DelDate", System.Type.GetType("System.String"));
              _output.Columns.Add("DelTime", System.Type.GetType("System.String"));
              // From PalletType to TotalRate, the type, counts, weight and oversize details are
              // filled. LoadingMetres, Bundles, ChargeType and TotalRate are empty strings.
              _output.Columns.Add("PalletType", System.Type.GetType("System.String"));
              _output.Columns.Add("Quantity", System.Type.GetType("System.String"));
              _output.Columns.Add("Weight", System.Type.GetType("System.String"));
              _output.Columns.Add("LoadingMetres", System.Type.GetType("System.String"));
              _output.Columns.Add("FullPallets", System.Type.GetType("System.String"));
              _output.Columns.Add("HalfPallets", System.Type.GetType("System.String"));
              _output.Columns.Add("QtrPallets", System.Type.GetType("System.String"));
              _output.Columns.Add("Bundles", System.Type.GetType("System.String"));
              _output.Columns.Add("OversizePlts", System.Type.GetType("System.String"));
              _output.Columns.Add("OversizeDims", System.Type.GetType("System.String"));
              _output.Columns.Add("ChargeType", System.Type.GetType("System.String"));
              _output.Columns.Add("TotalRate", System.Type.GetType("System.String"));

              // The filter on deleted consignments is the same as in the first layout. The column
              // set and the value rules differ.
              foreach (Consignment item in manifest.Consignments)
              {
                  if (item.IsDeleted == false)
                  {
                      DataRow row = _output.NewRow();
                      row["MP3JobNo"] = String.Empty;
                      // Account is read through the consignment's own Manifest reference, not the
                      // manifest argument.
                      row["AccountCode"] = item.Manifest.Account.Code;
                      row["JobType"] = String.Empty;
                      // DelType holds the service code, which also decides DelTime below. A null
                      // ServiceSurcharge throws here.
                      row["DelType"] = item.ServiceSurcharge.ServiceCode;
                      // WorkType, MoveType, Ref2 and PallExBarcode are empty strings on every row
                      // of this layout.
                      row["WorkType"] = String.Empty;
                      row["MoveType"] = String.Empty;
                      row["OrderNo"] = item.Number;
                      row["Ref2"] = String.Empty;
                      row["PallExBarcode"] = String.Empty;
                      // This layout writes Y and N where the first layout writes yes and no.
                      row["TailLift"] = item.TailLift == true ? "Y" : "N";
                      // BookIn is the Y/N form of BINRequest, the flag the first layout writes as
                      // yes/no under BINRequest.
                      row["BookIn"] = item.BINRequest == true ? "Y" : "N";
                      // Notes go in untrimmed and uncapped, unlike the address fields that follow.
                      row["Instructions"] = item.Notes;
                      // Each text field is trimmed and capped by limitFieldSize.
                      row["ColCompany"] = this.limitFieldSize(item.Collection.CompanyName, 30);
                      row["ColAddress1"] = this.limitFieldSize(item.Collection.AddressLine1, 30);
                      // Each side exports only AddressLine1 and AddressLine2. AddressLine3 to
                      // AddressLine5 and County have no column in this layout.
                      row["ColAddress2"] = this.limitFieldSize(item.Collection.AddressLine2, 30);
                      row["ColTown"] = this.limitFieldSize(item.Collection.Town, 30);
                      // Country goes through CountryUK first, then the 30-character cap.
                      row["ColCountry"] = this.limitFieldSize(this.CountryUK(item.Collection.Country),30);
                      // Postcodes are capped at 8. A 10-character postcode keeps its first 7
                      // characters.
                      row["ColPostCode"] = this.limitFieldSize(item.Collection.Postcode, 8);
                      // Contact and telephone share the 30-character cap, so a telephone value
                      // longer than 30 characters keeps its first 30.
                      row["ColContact"] = this.limitFieldSize(item.Collection.Contact, 30);
                      row["ColTelNo"] = this.limitFieldSize(item.Collection.Telephone, 30);
                      row["ColDate"] = String.Empty;
                      row["ColTime"] = String.Empty;
                      row["DelCompany"] = this.limitFieldSize(item.Delivery.CompanyName, 30);
                      row["DelAddress1"] = this.limitFieldSize(item.Delivery.AddressLine1, 30);
                      row["DelAddress2"] = this.limitFieldSize(item.Delivery.AddressLine2, 30);
                      row["DelTown"] = this.limitFieldSize(item.Delivery.Town, 30);
                      row["DelCountry"] = this.limitFieldSize(this.CountryUK(item.Delivery.Country), 30);
                      row["DelPostCode"] = this.limitFieldSize(item.Delivery.Postcode,8);
                      row["DelContact"] = this.limitFieldSize(item.Delivery.Contact,30);
                      row["DelTelNo"] = this.limitFieldSize(item.Delivery.Telephone, 30);
                      // DelTime is read as seconds, so 37800 gives 10:30. Only the Hours component
                      // is used, so 90000 seconds (one day and one hour) prints as 01:00.
                      TimeSpan deliveryTime = new TimeSpan(0, 0, item.DelTime);
                      // Uses the same fixed "/" separator as the first layout.
                      row["DelDate"] = (item.DelDate == null) ? string.Empty : ((DateTime)item.DelDate).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture); 
                      // The match is exact and case-sensitive. These two codes always print 15:00
                      // whatever DelTime holds, and a null ServiceCode throws here.
                      if (item.ServiceSurcharge.ServiceCode.Equals("ND3PM", StringComparison.Ordinal) || item.ServiceSurcharge.ServiceCode.Equals("EC3PM", StringComparison.Ordinal))
                      {
                          // The literal replaces the computed time outright, so the TimeSpan built
                          // from DelTime goes unused for these two codes.
                          row["DelTime"] = "15:00";
                      }
                      else
                      {
                        // "0#" pads each part to two digits, so 9 hours 5 minutes gives "09:05".
                        row["DelTime"] = deliveryTime.Hours.ToString("0#") + ":" + deliveryTime.Minutes.ToString("0#");
                      }
                      row["PalletType"] = item.PalletType;
                      // Quantity is item.Total. Nothing here checks that it matches the Full, Half
                      // and Quarter counts written below.
                      row["Quantity"] = item.Total.ToString();
                      row["Weight"] = item.Weight.ToString();
                      row["LoadingMetres"] = String.Empty;
                      // Full, Half and Quarter are assigned directly here, while the first layout
                      // passes them through ToString().
                      row["FullPallets"] = item.Full;
                      row["HalfPallets"] = item.Half;
                      row["QtrPallets"] = item.Quarter;
                      row["Bundles"] = String.Empty;
                      // The oversize count and dimensions are copied as they stand, without the
                      // trim and cap used for addresses.
                      row["OversizePlts"] = item.OsPallets;
                      row["OversizeDims"] = item.OsPalletDimensions;
                      row["ChargeType"] = String.Empty;
                      row["TotalRate"] = String.Empty;
                      _output.Rows.Add(row);
                  }
              }
          }
            // produce CSV file.
          this.ProduceCSV(_output, output, false);
        }

        /// <summary>
        /// The incoming list is replaced by a new one, not added to. Blank address lines are
        /// dropped, then Town and County are fitted so the result holds at most five entries.
        /// </summary>
        private void removeBlankLines(ref List<String> lines, Address address)
        {
          lines = new List<string>() { address.AddressLine1, address.AddressLine2, address.AddressLine3, address.AddressLine4, address.AddressLine5 };
          // RemoveAll removes null, empty and whitespace-only lines and shifts the survivors up. A
          // blank AddressLine2 therefore moves AddressLine3 into index 1.
          lines.RemoveAll(string.IsNullOrWhiteSpace);
          
          // Add Town and County
          if (lines.Count > 4)
          {
            // With five lines surviving, the fourth and fifth are joined at index 3 and index 4 is
            // overwritten with Town and County, so the count stays five. A null Town or County
            // throws inside combineAddressFields.
            lines[3] = this.combineAddressFields(lines[3], lines[4]);
            lines[4] = this.combineAddressFields(address.Town, address.County);
          }
          else
          {
            if (lines.Count > 3)
            {
              // With exactly four lines, Town and County share one appended entry, giving five.
              lines.Add(this.combineAddressFields(address.Town, address.County));
            }
            else
            {
              // With three lines or fewer, Town and County each get their own entry, capped at 40
              // and empty when null. Two lines grow to four entries, and an all-blank address
              // yields just Town and County.
              lines.Add(this.limitFieldSize(address.Town, 40));
              lines.Add(this.limitFieldSize(address.County, 40));
            }
          }
        }

        /// <summary>
        /// Joins two trimmed values with one space when both are non-empty. A result over 40
        /// characters keeps the first 40, so 25 + 1 + 20 = 46 gives 40. A null in either argument
        /// throws on Trim.
        /// </summary>
        private string combineAddressFields(string firstLine, string secondLine)
        {
          String combined = firstLine.Trim();
          // For example, "12 High St" and "Flat 2" give "12 High St Flat 2". An empty first value
          // gives just the second, with no leading space.
          if (!String.IsNullOrEmpty(firstLine) && !String.IsNullOrEmpty(secondLine))
          {
              combined += " ";
          }
          combined += secondLine.Trim();
          // The cap is applied after joining, so the second value is the one cut short.
          if (combined.Length > 40)
          {
            return combined.Substring(0,40);
          }
          return combined;
        }

    /// <summary>
    /// Returns the trimmed value. When it is longer than length, the first length characters
    /// are kept, so a 12-character value with length 8 gives 8. A null field is empty.
    /// </summary>
    private string limitFieldSize(string field, int length)
    {
        // Null becomes empty first, so the Trim calls below cannot throw on a missing field.
        field = field ?? String.Empty;
        // Length is measured after trimming. "  AB1 2CD " with length 8 counts 7 characters and
        // comes back whole as "AB1 2CD". A negative length makes Substring throw
        // ArgumentOutOfRangeException, and a length of zero gives an empty string for any value.
        if (field.Trim().Length > length)
        {
            return field.Trim().Substring(0, length);    
        }
        return field.Trim();
    }

    /// <summary>
    /// A CountryID from England on is written as "United Kingdom" whatever the record's
    /// Description says. Lower IDs use Description. A null country throws.
    /// </summary>
    private string CountryUK(Country country)
    {
        // The comparison uses the enum's underlying number. Every CountryName member whose value
        // is at or above England's maps to the fixed text, so the members' order and values decide
        // the result.
        if (country.CountryID >= (int)CountryName.England)
        {
            return "United Kingdom";
        }
        // Description is returned untrimmed. The caller's limitFieldSize trims and caps it, and
        // turns a null Description into an empty string.
        return country.Description;
    }
    }
}
