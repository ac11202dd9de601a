/*
 * Maps rows of the Country table to records holding an integer key, a description, two ISO codes
 * and three free string fields: Mask, RegEx and DefaultCode.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Teltebex.PalSist.Business.Model
{
    [Table("Country")]
    public class Country
    {
        public int CountryID { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The length attributes cap ISO2 at two characters and ISO3 at three.
        /// </summary>
        [MaxLength(2)]
        public string ISO2 { get; set; }
        [MaxLength(3)]
        public string ISO3 { get; set; }
        public String Mask { get; set; }
        public String RegEx { get; set; }
        public String DefaultCode { get; set; }
    }

}
