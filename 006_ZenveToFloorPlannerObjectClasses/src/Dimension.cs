/*
 * Holds a length as whole feet and inches, together with a generic tag, a string code and an
 * optional IDimension parent. Setting Feet or Inch through their properties calls the parent's
 * OnDimensionChange with this instance. Any exception from that callback is logged and swallowed,
 * so the new value still stands. The constructors, Initialize and the TotalInches setter write the
 * fields directly and never notify the parent, so code that needs the parent to react must go
 * through Feet or Inch.
 */
using System;
using System.ComponentModel;

using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class Dimension<tagType>
    {
        #region Fields

        private int _feet;
        private int _inch;
        private IDimension _parent;
        private tagType _tag;
        #endregion

        #region Constructor

        public Dimension()
        {
           
        }

        public Dimension(IDimension parent)
        {
            Parent = parent;
        }

        public Dimension(IDimension parent, tagType tag)
            : this(parent, tag, string.Empty)
        {
        }

        public Dimension(IDimension parent, tagType tag, string code)
        {
            Parent = parent;
            Tag = tag;
            Code = code;
        }

        public Dimension(int feet, int inch)
        {
            _feet = feet;
            _inch = inch;
        }

        public Dimension(int feet, int inch, tagType tag)
            : this(feet, inch)
        {
            Tag = tag;
        }

        public Dimension(int feet, int inch, tagType tag, IDimension parent)
            : this(feet, inch, tag)
        {
            Parent = parent;
        }

        public Dimension(int feet, int inch, IDimension parent)
            : this(feet, inch)
        {
            Parent = parent;
        }

        /// <summary>
        /// Sets both parts without notifying the parent, so the parent sees no change event between
        /// the two writes.
        /// </summary>
        public void Initialize(int feet, int inch)
        {
            _feet = feet;
            _inch = inch;
        }
        #endregion

        #region Public Properties

        [Browsable(false)]
        public int TotalInches
        {
            get
            {
                 return Feet * 12 + Inch;
            }
            set
            {
                // Splits a total back into parts: 63 gives 5 feet 3 inches. C# remainder and
                // division truncate toward zero, so -13 gives -1 foot -1 inch. The parent is not
                // notified.
                _inch = value % 12;
                _feet = value / 12;
            }
        }

        [Browsable(false)]
        public IDimension Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        [TypeConverter(typeof(FeetConverter))]
        public int Feet
        {
            get
            {
                return _feet;
            }
            set
            {
                _feet = value;
                CallParent();
            }
        }

        [TypeConverter(typeof(InchConverter))]
        public int Inch
        {
            get
            {
                return _inch;
            }
            set
            {
                _inch = value;
                CallParent();
            }
        }

        private void CallParent()
        {
            try
            {
                // With no parent the new value is only stored.
                if (Parent != null)
                    Parent.OnDimensionChange(this);
            }
            catch (Exception er)
            {
                er.LogThis();
            }
        }

        [Browsable(false)]
        public tagType Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        [Browsable(false)]
        public string Code { get; set; }
        #endregion

        public override string ToString()
        {
            // Writes feet, then inches, with a single and then a doubled apostrophe, for example
            // 5'3''.
            return Feet.ToString() + "'" + Inch.ToString() + "''";
        }
    }
}
