/*
 * Wraps string key/value pairs, and a data row with a code, in small classes whose ToString
 * returns the key or the code. A control that shows its items through ToString therefore displays
 * that text, while the full pair or row stays reachable from the selected item.
 */
namespace PAD.Loss
{
    using System.Windows.Controls;
    
    public class StateItem
    {
        public System.Collections.Generic.KeyValuePair<string,string> Pair { get; set; }

        public StateItem(System.Collections.Generic.KeyValuePair<string, string> obj)
        {
            Pair = obj;
        }

        public string Key => Pair.Key;

        public string Value => Pair.Value;

        /// <summary>
        /// Returns only the key, so the value never appears in the displayed text.
        /// </summary>
        public override string ToString()
        {
            return Pair.Key;
        }
    }

    public class CountyItem
    {
        public System.Collections.Generic.KeyValuePair<string, string> Pair { get; set; }

        public CountyItem(System.Collections.Generic.KeyValuePair<string, string> obj)
        {
            Pair = obj;
        }

        public string Key => Pair.Key;

        public string Value => Pair.Value;


        /// <summary>
        /// Same as StateItem: only the key is shown.
        /// </summary>
        public override string ToString()
        {
            return Pair.Key;
        }

    }

    public class PickListTypes
    {
        public System.Data.DataRow CurrentRow { get; set; }

        public string PickListTypeCode { get; set; }

        public override string ToString()
        {
            return PickListTypeCode;
        }
    }
}
