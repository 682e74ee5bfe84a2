/*
 * Computes wall, ceiling, floor and affected-area measurements from a set of IData items and
 * formats them as feet-and-inches strings. AreaCalculatorData holds an item sequence and a
 * measurement key. Its two subclasses add up IData.GetOutput for the "WA" or "WP" key across the
 * items, and GetHeightFromVal turns the decimal result into text such as 10'6". WallCalculation's
 * static methods choose a subclass from a unit label such as "Sq. Feet" and filter the items by
 * selection or display name. GetAreaCodeCalculation may instead read stored totals from an Area
 * row, optionally scale them by a multiplier, and then format the result.
 */
using WPFWindow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using PredictADry.BizLogic;


namespace PADViewModel
{
    /// <summary>
    /// Key strings passed to IData.GetOutput(string) to choose which measurement an item reports.
    /// The calculators below use the area and perimeter keys, and GetAreaCodeCalculation passes the
    /// same "WA" and "WH" values as literals.
    /// </summary>
    public class AreaCalculatorConstants
    {
        public const string WALLSAREA = "WA";
        public const string WALLSPERIMETER = "WP";
        public const string WALLSWIDTH = "WW";
        public const string WALLSHEIGHT = "WH";
        public const string AREAID = "ARID";

    }

    /// <summary>
    /// Base for calculators that reduce a sequence of items to one number. Subclasses supply
    /// GetOutput and the base supplies the formatting. Type records the key each subclass passes in
    /// its constructor.
    /// </summary>
    public abstract class AreaCalculatorData : ICalculatorData
    {
        public abstract double GetOutput();

        public AreaCalculatorData(IEnumerable<IData> data, bool isVisible, string type)
        {
            Data = data;
            IsVisible = isVisible;
            Type=type;
        }
        public string Type { get; set; }
        public IEnumerable<IData> Data { get; set; }
        public bool IsVisible { get; set; }

        /// <summary>
        /// Formats the subclass total through GetHeightFromVal. The number is turned into a string
        /// here and parsed back there, both using the current culture.
        /// </summary>
        public virtual string GetFormattedOutput()
        {
            double val = this.GetOutput();
     
            return GetHeightFromVal(val.ToString());
        }

        public string GetHeightFromVal(string num)
        {
            double convert = Convert.ToDouble(num);

            double taker = Math.Truncate(convert);
            double rem = convert - taker;
            rem = (int)Math.Round(rem * 12, 0);
            // Without this carry, a fraction of about .96 or more would print as 12 inches instead
            // of moving up to the next whole unit.
            if (rem == 12)
            {
                taker += 1;
                rem = 0;
            }
            // Both parts hold whole values, so the dot added here is the separator that becomes
            // the feet mark before the inch mark is appended.
            string tot = string.Format("{0}.{1}", taker, rem);
            tot = tot.Replace(".", "'") + "\"";

            return tot;
        }

    }

    public class WallCalculation
    {
        /// <summary>
        /// Returns the formatted total of only the items whose IsSelected is set. "Sq. Feet" sums
        /// the area key and "Linear Feet" sums the perimeter key. A null type, or any other label,
        /// leaves calc null and returns an empty string.
        /// </summary>
        public static string GetWallCalculation(IEnumerable<IData> data, string type)
        {
            string completeOutput = string.Empty;
            ICalculatorData calc = null;
            if (type != null)
            {
                switch (type)
                {
                    case "Sq. Feet":
                        calc = new WallsAreaCalculatorData(data.Where(item => item.IsSelected));
                        break;
                    case "Linear Feet":
                        calc = new WallsPerimeterCalculatorData(data.Where(item => item.IsSelected));
                        break;
                }
                if (string.IsNullOrEmpty(completeOutput) && calc != null) completeOutput = calc.GetFormattedOutput();
            }

            return completeOutput;
        }

        /// <summary>
        /// Computes one formatted measurement for an area. The first item's GetOutput() text
        /// identifies the Area loaded through the database factory, so data must not be empty or
        /// First throws. Most areatype branches read a stored total from area.Row. Wall and
        /// WallCeiling add up item areas instead when data holds more than two items. A non-empty
        /// prevval is parsed and multiplied in: prevval "2" with a total of 120.25 gives 240.5,
        /// formatted as 240'6". A null type returns an empty string.
        /// </summary>
        public static string GetAreaCodeCalculation(IEnumerable<IData> data, string type, string areatype, string prevval)
        {
            string totval = string.Empty;
            ICalculatorData calc = null;
            double totsqvalc = 0.0;

            if (type != null)
            {
                string firstiteam = data.First().GetOutput();


                Area area = new Area(firstiteam, DataManager.Bridge.DBFactory);


                switch (type)
                {
                    case "Sq. Feet":
                        if (areatype.Equals("Wall"))
                        {
                            totsqvalc = 0.0;
                            // In this branch calc is used only for GetHeightFromVal. The total
                            // comes from the loop or from the row below.
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            // The count covers all items, not only walls. With two or fewer items,
                            // the stored wall and lower-wall totals from the row are used instead.
                            if (data.Count() > 2)
                            {
                                foreach (var item in data)
                                {
                                    if (item.DisplayName.StartsWith(areatype))
                                        totsqvalc += (item.GetOutput("WA"));
                                }
                            }
                            else
                            {
                                // Any failure reading the row is swallowed, so the total stays 0
                                // and formats as 0'0".
                                try
                                {
                                    totsqvalc = area.Row.WALL_SQFT + area.Row.LOWER_WALL_SQFT;
                                }
                                catch
                                {

                                }
                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else if (areatype.Equals("WallCeiling"))
                        {
                            totsqvalc = 0.0;
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            if (data.Count() > 2)
                            {
                                foreach (var item in data)
                                {
                                    // Both wall and ceiling items are added here, whereas the calc
                                    // filter above matches only names starting with WallCeiling.
                                    if (item.DisplayName.StartsWith("Wall") || item.DisplayName.StartsWith("Ceiling"))
                                        totsqvalc += (item.GetOutput("WA"));
                                }
                            }
                            else
                            {
                                try
                                {
                                    totsqvalc = area.Row.WALL_SQFT + area.Row.LOWER_WALL_SQFT + area.Row.CEIL_SQFT;
                                }
                                catch
                                {

                                }
                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else if (areatype.Equals("AffCeiling"))
                        {
                            totsqvalc = 0.0;
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            try
                            {
                                totsqvalc = area.Row.CEIL_AFF_SQFT_DC;
                            }
                            catch
                            {

                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else if (areatype.Equals("AffFloor"))
                        {
                            totsqvalc = 0.0;
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            try
                            {
                                // A stored affected floor area of 0 or less falls back to the
                                // general affected square-feet figure.
                                totsqvalc = area.Row.FLOOR_AFF_SQFT_DC > 0 ? area.Row.FLOOR_AFF_SQFT_DC : area.Row.AREA_AFFECTED_SQ_FEET;
                            }
                            catch
                            {

                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else if (areatype.Equals("AffWall"))
                        {
                            totsqvalc = 0.0;
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            try
                            {
                                totsqvalc = area.Row.WALL_AFF_SQFT_DC;
                            }
                            catch
                            {

                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else
                        {
                            // Any other square-feet label matches items by exact display name and
                            // continues to the shared summing at the end of the method.
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.Equals(areatype)));
                        }
                        break;
                    case "Linear Feet":
                        if (areatype.Equals("AffPeri"))
                        {
                            totsqvalc = 0.0;
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.StartsWith(areatype)));

                            try
                            {
                                totsqvalc = area.Row.AREA_AFFECTED_LN_FEET;
                            }
                            catch
                            {

                            }

                            if (!string.IsNullOrEmpty(prevval))
                            {
                                double augval = Convert.ToDouble(prevval) * totsqvalc;
                                totval = augval.ToString();
                            }
                            else
                                totval = totsqvalc.ToString();

                            totval = calc.GetHeightFromVal(totval);

                            return totval;
                        }
                        else
                        {
                            calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.Equals(areatype)));
                            // This row read is outside a try block, so a failure here propagates
                            // to the caller.
                            totval = area.Row.AREA_LN_FEET_DC.ToString();
                            if (!string.IsNullOrEmpty(prevval))
                                totval = (Convert.ToDouble(prevval) * area.Row.AREA_LN_FEET_DC).ToString();
                            return calc.GetHeightFromVal(totval);
                        }
                    case "Cu. Feet":
                        // Cubic feet multiply the summed area of the items named exactly "Floor"
                        // by the "WH" value of the first item whose name starts with Wall1. For
                        // example, 200 times 8 gives 1600, formatted as 1600'0". prevval is not
                        // applied on this path or on the stored-row path.
                        calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.Equals("Floor")));

                        if (data.Count() > 2)
                        {
                            foreach (var item in data)
                            {
                                if (item.DisplayName.StartsWith("Wall1"))
                                {
                                    double augval = calc.GetOutput() * item.GetOutput("WH");
                                    totval = augval.ToString();
                                    return calc.GetHeightFromVal(totval);
                                }
                            }
                        }
                        // Reached with two or fewer items, or when no Wall1 item exists. The
                        // stored cubic total is used. If reading it fails, control breaks to the
                        // shared fallback, which uses the Floor area alone.
                        if (string.IsNullOrEmpty(totval))
                        {

                            try
                            {
                                totval = area.Row.AREA_CB_FEET_DC.ToString();
                                return calc.GetHeightFromVal(totval);
                            }
                            catch
                            {

                            }
                        }

                        break;
                    default:
                        calc = new WallsAreaCalculatorData(data.Where(item => item.DisplayName.Equals(areatype)));
                        break;
                }

                // Shared fallback for labels not returned above. It sums the "WA" key over calc's
                // items, giving 0 when none match, and scales by prevval when one is given.
                if (string.IsNullOrEmpty(totval))
                {
                    if (!string.IsNullOrEmpty(prevval))
                    {
                        double augval = Convert.ToDouble(prevval) * calc.GetOutput();
                        totval = augval.ToString();
                    }
                    else
                    {
                        double augval = calc.GetOutput();
                        totval = augval.ToString();
                    }

                    totval = calc.GetHeightFromVal(totval);
                }
            }

            return totval;
        }


        /// <summary>
        /// Sums the "WA" key over every item without any filtering and returns the raw number,
        /// unformatted.
        /// </summary>
        public static double GetWallSquareFeet(IEnumerable<IData> data)
        {
            WallsAreaCalculatorData calc = new WallsAreaCalculatorData(data);
            return calc.GetOutput();
        }

        /// <summary>
        /// Sums the "WP" key over every item without any filtering and returns the raw number,
        /// unformatted.
        /// </summary>
        public static double GetWallLinearFeet(IEnumerable<IData> data)
        {
            WallsPerimeterCalculatorData calc = new WallsPerimeterCalculatorData(data);
            return calc.GetOutput();
        }
    }

    /// <summary>
    /// Sums the "WA" key over every item, and an empty sequence gives 0. Data may be a deferred
    /// Where query, which is then run again on each GetOutput call.
    /// </summary>
    public class WallsAreaCalculatorData : AreaCalculatorData
    {
        public WallsAreaCalculatorData(IEnumerable<IData> data)
            : base(data, true, AreaCalculatorConstants.WALLSAREA)
        {
        }

        public override double GetOutput()
        {
            double totVal = 0.0;
            foreach (IData data in Data)
            {
                totVal += data.GetOutput(AreaCalculatorConstants.WALLSAREA);
            }
            return totVal;
        }
    }

    /// <summary>
    /// Sums the "WP" key over every item in the same way, so an empty sequence gives 0.
    /// </summary>
    public class WallsPerimeterCalculatorData : AreaCalculatorData
    {
        public WallsPerimeterCalculatorData(IEnumerable<IData> data)
            : base(data, true, AreaCalculatorConstants.WALLSPERIMETER)
        {
        }

        public override double GetOutput()
        {
            double totVal = 0.0;
            foreach (IData data in Data)
            {
                totVal += data.GetOutput(AreaCalculatorConstants.WALLSPERIMETER);
            }
            return totVal;
        }
    }
}
