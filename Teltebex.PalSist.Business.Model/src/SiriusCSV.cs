/*
 * Turns one already-split row of delimited text into an object by position: the constructor reads
 * the string array index by index and stores element n in the nth declared property, from index 0
 * into UniqueConID through index 96 into Delivery_Address_ISO. Each column is guarded by a length
 * check, so a short row leaves its missing trailing properties at string.Empty, DateTime.MinValue
 * or 0. Any elements past index 96 are ignored. Three columns are converted on the way in (a date,
 * an integer and a decimal), while all the others keep the raw text, unparsed and untrimmed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// Holds one row. Its only constructor takes the split values, so there is no parameterless way
    /// to create it, and each value's position in the array, not any header name, decides which
    /// property it lands in.
    /// </summary>
    public class SiriusCSV
    {
        /// <summary>
        /// Properties are declared in the same order as the array indexes they are read from, so
        /// this one holds element 0 and each following declaration holds the next index. Inserting
        /// or removing a source column means shifting every later index in the constructor, not
        /// just adding a property.
        /// </summary>
        public string UniqueConID { get; set; }
        public string CarrierName { get; set; }
        public string Number { get; set; }
        public string ImportID { get; set; }
        public string Entered { get; set; }
        public string CustRef { get; set; }
        public string ConsignmentDescription { get; set; }
        public string TransferAccountcode { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Transaction { get; set; }
        public string Lifts { get; set; }
        public string Weight { get; set; }
        public string Handball { get; set; }
        public string TailLift { get; set; }
        public string InsuranceCurrency { get; set; }
        public string InsuranceCover { get; set; }
        public string Full { get; set; }
        public string Half { get; set; }
        public string Quarter { get; set; }
        public string Type4 { get; set; }
        public string Type5 { get; set; }
        public string Returns { get; set; }
        public string Collection_Depot { get; set; }
        public string Collection_Service_Code { get; set; }
        public string Collection_Surcharge_Code { get; set; }
        public string Collection_Service_Surcharge_ShortText { get; set; }
        public string Collection_Service_Surcharge_Text { get; set; }
        public string Collection_Duedate { get; set; }
        public string Collection_Duetime { get; set; }
        public string Collection_Reference { get; set; }
        public string Collection_contact_name { get; set; }
        public string Collection_PostcodeKey { get; set; }
        public string Collection_Contact { get; set; }
        public string Collection_Telephone { get; set; }
        public string Collection_CompanyName { get; set; }
        public string Collection_AddressLine1 { get; set; }
        public string Collection_AddressLine2 { get; set; }
        public string Collection_AddressLine3 { get; set; }
        public string Collection_AddressLine4 { get; set; }
        public string Collection_AddressLine5 { get; set; }
        public string Collection_Town { get; set; }
        public string Collection_County { get; set; }
        public string Collection_Country_Printable { get; set; }
        public string Collection_Postcode { get; set; }
        public string Collection_Zone { get; set; }
        public string Customer_Collection_zone { get; set; }
        public string Delivery_Depot { get; set; }
        public string Delivery_Service_Code { get; set; }
        public string Delivery_Surcharge_Code { get; set; }
        public string Delivery_Service_Surcharge_ShortText { get; set; }
        public string Delivery_Service_Surcharge_Text { get; set; }
        /// <summary>
        /// One of only three typed properties. It is filled from element 52, and a row with 52 or
        /// fewer elements leaves it at DateTime.MinValue.
        /// </summary>
        public DateTime Delivery_Duedate { get; set; }
        /// <summary>
        /// Filled from element 53 as a whole number. A short row leaves it at 0, so a missing time
        /// looks the same as a literal 0 in the data.
        /// </summary>
        public int Delivery_Duetime { get; set; }
        public string BIN_Reference { get; set; }
        public string BIN_Contact { get; set; }
        public string Delivery_PostcodeKey { get; set; }
        public string Delivery_Contact { get; set; }
        public string Delivery_Telephone { get; set; }
        public string Delivery_CompanyName { get; set; }
        public string Delivery_AddressLine1 { get; set; }
        public string Delivery_AddressLine2 { get; set; }
        public string Delivery_AddressLine3 { get; set; }
        public string Delivery_AddressLine4 { get; set; }
        public string Delivery_AddressLine5 { get; set; }
        public string Delivery_Town { get; set; }
        public string Delivery_County { get; set; }
        public string Delivery_Country_Printable { get; set; }
        public string Delivery_Postcode { get; set; }
        public string Delivery_Zone { get; set; }
        public string Customer_Delivery_zone { get; set; }
        public string Bar_Codes { get; set; }
        public string Manifest_Note { get; set; }
        public string Notes { get; set; }
        public string Collect_Deliver { get; set; }
        public string Currency { get; set; }
        public string Consignment_Revenue { get; set; }
        /// <summary>
        /// Decimal taken from element 77. The surrounding revenue and charge columns stay as text,
        /// so this is the only amount ready for arithmetic without further parsing.
        /// </summary>
        public decimal Customer_Price { get; set; }
        public string Hub_Charge { get; set; }
        public string Primary_Delivery_Charge { get; set; }
        public string Primary_Collection_Charge { get; set; }
        public string Other_Credit_Debits { get; set; }
        public string Paying_Depot { get; set; }
        public string Invoice_Number { get; set; }
        public string LastPOD_Name { get; set; }
        public string LastPOD_Notes { get; set; }
        public string LastPOD_Date { get; set; }
        public string LastPOD_Time { get; set; }
        public string LastPOD_Batch_Number { get; set; }
        public string LastPOD_Image_Filename { get; set; }
        public string Truck_Record_In { get; set; }
        public string Truck_Record_Out { get; set; }
        public string BINRequest { get; set; }
        public string Hub_Used { get; set; }
        public string LastPODTypeStatus { get; set; }
        public string Collection_Address_ISO { get; set; }
        public string Delivery_Address_ISO { get; set; }

        /// <summary>
        /// Expects the split fields of one row in their source order. values itself must not be
        /// null, because the first Count() call on it throws ArgumentNullException. A null element
        /// at a string position is copied through as null, not replaced with string.Empty, since
        /// the empty default is used only when the index lies beyond the array's end.
        /// </summary>
        public SiriusCSV(string[] values)
        {
            // Every assignment follows the same pattern: index n is read only when Count() is
            // greater than n, which is exactly the condition for n being a valid array index.
            // Count() is the LINQ extension here, and it is evaluated again for every property
            // rather than stored once.
            UniqueConID = values.Count() > 0 ? values[0] : string.Empty;
            CarrierName = values.Count() > 1 ? values[1] : string.Empty;
            Number = values.Count() > 2 ? values[2] : string.Empty;
            ImportID = values.Count() > 3 ? values[3] : string.Empty;
            Entered = values.Count() > 4 ? values[4] : string.Empty;
            CustRef = values.Count() > 5 ? values[5] : string.Empty;
            ConsignmentDescription = values.Count() > 6 ? values[6] : string.Empty;
            TransferAccountcode = values.Count() > 7 ? values[7] : string.Empty;
            Code = values.Count() > 8 ? values[8] : string.Empty;
            Name = values.Count() > 9 ? values[9] : string.Empty;
            Transaction = values.Count() > 10 ? values[10] : string.Empty;
            Lifts = values.Count() > 11 ? values[11] : string.Empty;
            Weight = values.Count() > 12 ? values[12] : string.Empty;
            Handball = values.Count() > 13 ? values[13] : string.Empty;
            TailLift = values.Count() > 14 ? values[14] : string.Empty;
            InsuranceCurrency = values.Count() > 15 ? values[15] : string.Empty;
            InsuranceCover = values.Count() > 16 ? values[16] : string.Empty;
            Full = values.Count() > 17 ? values[17] : string.Empty;
            Half = values.Count() > 18 ? values[18] : string.Empty;
            Quarter = values.Count() > 19 ? values[19] : string.Empty;
            Type4 = values.Count() > 20 ? values[20] : string.Empty;
            Type5 = values.Count() > 21 ? values[21] : string.Empty;
            Returns = values.Count() > 22 ? values[22] : string.Empty;
            Collection_Depot = values.Count() > 23 ? values[23] : string.Empty;
            Collection_Service_Code = values.Count() > 24 ? values[24] : string.Empty;
            Collection_Surcharge_Code = values.Count() > 25 ? values[25] : string.Empty;
            Collection_Service_Surcharge_ShortText = values.Count() > 26 ? values[26] : string.Empty;
            Collection_Service_Surcharge_Text = values.Count() > 27 ? values[27] : string.Empty;
            // Collection date and time are copied as text, while the matching delivery pair at
            // indexes 52 and 53 is parsed, so only the delivery values can make construction fail.
            Collection_Duedate = values.Count() > 28 ? values[28] : string.Empty;
            Collection_Duetime = values.Count() > 29 ? values[29] : string.Empty;
            Collection_Reference = values.Count() > 30 ? values[30] : string.Empty;
            Collection_contact_name = values.Count() > 31 ? values[31] : string.Empty;
            Collection_PostcodeKey = values.Count() > 32 ? values[32] : string.Empty;
            Collection_Contact = values.Count() > 33 ? values[33] : string.Empty;
            Collection_Telephone = values.Count() > 34 ? values[34] : string.Empty;
            Collection_CompanyName = values.Count() > 35 ? values[35] : string.Empty;
            Collection_AddressLine1 = values.Count() > 36 ? values[36] : string.Empty;
            Collection_AddressLine2 = values.Count() > 37 ? values[37] : string.Empty;
            Collection_AddressLine3 = values.Count() > 38 ? values[38] : string.Empty;
            Collection_AddressLine4 = values.Count() > 39 ? values[39] : string.Empty;
            Collection_AddressLine5 = values.Count() > 40 ? values[40] : string.Empty;
            Collection_Town = values.Count() > 41 ? values[41] : string.Empty;
            Collection_County = values.Count() > 42 ? values[42] : string.Empty;
            Collection_Country_Printable = values.Count() > 43 ? values[43] : string.Empty;
            Collection_Postcode = values.Count() > 44 ? values[44] : string.Empty;
            Collection_Zone = values.Count() > 45 ? values[45] : string.Empty;
            Customer_Collection_zone = values.Count() > 46 ? values[46] : string.Empty;
            Delivery_Depot = values.Count() > 47 ? values[47] : string.Empty;
            Delivery_Service_Code = values.Count() > 48 ? values[48] : string.Empty;
            Delivery_Surcharge_Code = values.Count() > 49 ? values[49] : string.Empty;
            Delivery_Service_Surcharge_ShortText = values.Count() > 50 ? values[50] : string.Empty;
            Delivery_Service_Surcharge_Text = values.Count() > 51 ? values[51] : string.Empty;
            // Convert.ToDateTime parses with the current culture, so a day and month order that
            // differs from the running culture can be rejected or read as a different date. If
            // element 52 exists but is blank or not a date, a FormatException escapes the
            // constructor and no object is produced; a null element yields DateTime.MinValue
            // instead.
            Delivery_Duedate = values.Count() > 52 ? Convert.ToDateTime(values[52]) : DateTime.MinValue;
            // Convert.ToInt32 accepts only an optional sign and digits, so "930" becomes 930.
            // "09:30" or a blank string throws FormatException, a value beyond the Int32 range
            // throws OverflowException, and a null element gives 0.
            Delivery_Duetime = values.Count() > 53 ? Convert.ToInt32(values[53]) : 0;
            BIN_Reference = values.Count() > 54 ? values[54] : string.Empty;
            BIN_Contact = values.Count() > 55 ? values[55] : string.Empty;
            Delivery_PostcodeKey = values.Count() > 56 ? values[56] : string.Empty;
            Delivery_Contact = values.Count() > 57 ? values[57] : string.Empty;
            Delivery_Telephone = values.Count() > 58 ? values[58] : string.Empty;
            Delivery_CompanyName = values.Count() > 59 ? values[59] : string.Empty;
            Delivery_AddressLine1 = values.Count() > 60 ? values[60] : string.Empty;
            Delivery_AddressLine2 = values.Count() > 61 ? values[61] : string.Empty;
            Delivery_AddressLine3 = values.Count() > 62 ? values[62] : string.Empty;
            Delivery_AddressLine4 = values.Count() > 63 ? values[63] : string.Empty;
            Delivery_AddressLine5 = values.Count() > 64 ? values[64] : string.Empty;
            Delivery_Town = values.Count() > 65 ? values[65] : string.Empty;
            Delivery_County = values.Count() > 66 ? values[66] : string.Empty;
            Delivery_Country_Printable = values.Count() > 67 ? values[67] : string.Empty;
            Delivery_Postcode = values.Count() > 68 ? values[68] : string.Empty;
            Delivery_Zone = values.Count() > 69 ? values[69] : string.Empty;
            Customer_Delivery_zone = values.Count() > 70 ? values[70] : string.Empty;
            Bar_Codes = values.Count() > 71 ? values[71] : string.Empty;
            Manifest_Note = values.Count() > 72 ? values[72] : string.Empty;
            Notes = values.Count() > 73 ? values[73] : string.Empty;
            Collect_Deliver = values.Count() > 74 ? values[74] : string.Empty;
            Currency = values.Count() > 75 ? values[75] : string.Empty;
            Consignment_Revenue = values.Count() > 76 ? values[76] : string.Empty;
            // Convert.ToDecimal reads the text with the current culture's separators. "12.50"
            // becomes 12.50 under a culture that uses a point, but it can be rejected or misread
            // under one that uses a comma. Blank or non-numeric text throws FormatException, and a
            // null element gives 0.
            Customer_Price = values.Count() > 77 ? Convert.ToDecimal(values[77]) : 0;
            Hub_Charge = values.Count() > 78 ? values[78] : string.Empty;
            Primary_Delivery_Charge = values.Count() > 79 ? values[79] : string.Empty;
            Primary_Collection_Charge = values.Count() > 80 ? values[80] : string.Empty;
            Other_Credit_Debits = values.Count() > 81 ? values[81] : string.Empty;
            Paying_Depot = values.Count() > 82 ? values[82] : string.Empty;
            Invoice_Number = values.Count() > 83 ? values[83] : string.Empty;
            LastPOD_Name = values.Count() > 84 ? values[84] : string.Empty;
            LastPOD_Notes = values.Count() > 85 ? values[85] : string.Empty;
            LastPOD_Date = values.Count() > 86 ? values[86] : string.Empty;
            LastPOD_Time = values.Count() > 87 ? values[87] : string.Empty;
            LastPOD_Batch_Number = values.Count() > 88 ? values[88] : string.Empty;
            LastPOD_Image_Filename = values.Count() > 89 ? values[89] : string.Empty;
            Truck_Record_In = values.Count() > 90 ? values[90] : string.Empty;
            Truck_Record_Out = values.Count() > 91 ? values[91] : string.Empty;
            BINRequest = values.Count() > 92 ? values[92] : string.Empty;
            Hub_Used = values.Count() > 93 ? values[93] : string.Empty;
            LastPODTypeStatus = values.Count() > 94 ? values[94] : string.Empty;
            Collection_Address_ISO = values.Count() > 95 ? values[95] : string.Empty;
            // Index 96 is the last one read, so a row needs 97 elements to fill every property.
            // For example, a 53-element row fills indexes 0 to 52, leaves Delivery_Duetime at 0,
            // Customer_Price at 0 and every later string empty, and anything past index 96 is
            // dropped without error.
            Delivery_Address_ISO = values.Count() > 96 ? values[96] : string.Empty;
        }

    }
}
