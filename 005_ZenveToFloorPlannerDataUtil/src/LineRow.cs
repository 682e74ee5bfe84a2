/*
 * Stores a floor-plan line whose Pointer flag is written as "1" or "0"; on read, only a trimmed
 * "0" means false, so any other stored text counts as true.
 */
using System;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class LineRow : FloorObjectDataRow
    {
        public LineRow()
        {
        }

        public LineRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public bool Pointer
        {
            get
            {
                return GetPropertyValue("Pointer").Trim().Equals("0") ? false : true;
            }
            set
            {
                SetPropertyValue("Pointer", value ? "1" : "0");
            }
        }
    }
}
