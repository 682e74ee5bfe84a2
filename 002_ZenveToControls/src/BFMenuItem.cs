/*
 * A menu item that carries a typed value and a typed tag, so callers read them without casts.
 * Constructors chain: text, then value, then tag. Dispose resets both to their defaults before
 * disposing the base item, and ignores errors at each step.
 */
using System.Windows.Forms;


namespace ZenveTo.Controls
{
	/// <summary>
    /// Add strong types to ToolStripMenuItem
    /// </summary>
    public class BFMenuItem<valueType, tagType> : ToolStripMenuItem
    {
        private tagType _tag;
        private valueType _value;

        public BFMenuItem(string displayText)
        {
            this.Text = displayText;
        }

        public BFMenuItem(string displayText, valueType value)
            : this(displayText)
        {
            this.Value = value;
        }

        public BFMenuItem(string displayText, valueType value, tagType tag)
            : this(displayText, value)
        {
            this.Tag = tag;
        }

        /// <summary>
        /// Hides the inherited object Tag; code holding the item as a plain ToolStripItem still
        /// reads the base Tag, not this field.
        /// </summary>
        public new tagType Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public valueType Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Returns the display text, or an empty string if reading Text throws.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return this.Text;
            }
            catch { return ""; }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                try { this.Value = default(valueType); }
                catch { }
            }
            finally
            {
                // Each reset sits in its own try, and the finally ensures base.Dispose is still
                // attempted when an earlier step fails.
                try
                {
                    this.Tag = default(tagType);
                }
                catch{}

                try
                {
                    base.Dispose(disposing);
                }
                catch{}
            }
        }
    }
}
