/*
 * Pairs display text with a key of any type for drop-down lists. ToString returns the text, so a
 * list that shows items by their string form displays DisplayText.
 */
namespace PAD.Mitigation
{
    public class DropdownItem<keyType>
    {
        private keyType _key;
        private string _displayText;

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value; 
            }
        }

        public keyType Key
        {
            get { return _key; }
            set
            {
                _key = value;
            }
        }

        /// <summary>
        /// Key keeps the default value of keyType: null for reference types, zero for numbers.
        /// </summary>
        public DropdownItem(string displayText)
        {
            this.DisplayText = displayText;
        }

        public DropdownItem(string displayText, keyType key)
        {
            this.DisplayText = displayText;
            this.Key = key;
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
