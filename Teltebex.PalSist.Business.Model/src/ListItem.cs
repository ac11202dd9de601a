/*
 * Holds a named item tagged with the name of the list it belongs to, keyed by an integer.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Teltebex.PalSist.Business.Model
{
    public class ListItem
    {
        public int ListitemID { get; set; }
        public String Name { get; set; }
        public String ListName { get; set; }
    }
}
