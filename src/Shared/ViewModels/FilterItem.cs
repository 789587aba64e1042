/*
 * Plain holder of a title, an integer type and a check flag.
 */
using System;

namespace ZalneNex.Shared.ViewModels
{
    public class FilterItem
    {
        public string Title { get; set; }
        public int Type { get; set; }
        public bool Checked { get; set; }
    }
}
