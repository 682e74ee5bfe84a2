/*
 * Turns a moisture-mapping identifier into a status icon for one-way bindings, and the converter
 * parameter picks how. "M" looks up the area's exception type for the current loss, and "P" goes
 * through the single-argument overload. Each exception type maps to a packed resource image, with
 * the no-exceptions icon as the fallback when no image is produced. Any other parameter value, or
 * "M" with an empty value, yields null.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using PAD.DataAccessors;

namespace PAD.ValueConverters
{
    public class MMExceptionImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {


            string param = value as string;
            // The parameter must be non-null, since ToString is called on it directly, and the
            // comparisons below are case-sensitive.
            string rule = parameter.ToString();
            BitmapImage bitmapImage = null;

            if (rule.Equals("M"))
            {
                if (!string.IsNullOrEmpty(param))
                {
                    bitmapImage = SetAlerts(param, PADDataManager.DataUtil.LossExplorer.CurrentLossId);
                    // The area overload returns null when it catches an exception, so this falls
                    // back to the no-exceptions icon.
                    bitmapImage = bitmapImage ?? new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMNoExceptions.png"));
                }
            }
            else if (rule.Equals("P"))
            {
                // Unlike the "M" branch, this runs even for a null or empty value.
                bitmapImage = SetAlerts(param);
                bitmapImage = bitmapImage ?? new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMNoExceptions.png"));
            }
            return bitmapImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported, and any attempt to push a value back throws.
            throw new NotSupportedException("Binding is Oneway, ConvertBack is not supported");
        }

        private BitmapImage SetAlerts(string pointId)
        {
            // Created before the try so the catch can return the same default image.
            BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMNoExceptions.png"));
            try
            {
                ZenveTo.RuleEngine.MoistureMappingExceptionType exceptionType = ZenveTo.RuleEngine.MoistureMappingExceptionType.NoException;

                switch (exceptionType)
                {
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.NonRising:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.ExceedingRise:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.NormalRise:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMIncreasing.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.GoalMet:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMGoalMet.png"));
                        break;
                }

                return img;
            }
            catch (Exception e)
            {
                e.LogThis();
                return img;
            }
        }

        /// <summary>
        /// Resolves the area's exception type for the given loss, defaulting to NoException when
        /// the area id is empty, and maps it to an icon; NonRising and ExceedingRise share the
        /// alert image.
        /// </summary>
        private BitmapImage SetAlerts(string areaId, string lossid)
        {
            try
            {
                BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMNoExceptions.png"));
                ZenveTo.RuleEngine.MoistureMappingExceptionType exceptionType = ZenveTo.RuleEngine.MoistureMappingExceptionType.NoException;

                if (!string.IsNullOrEmpty(areaId))
                {
                    exceptionType = PADDataManager.DataUtil.ExceptionUtils.GetMMExceptionType_Area(areaId, lossid);
                }


                switch (exceptionType)
                {
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.GoalMet:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMGoalMet.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.NonRising:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.ExceedingRise:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.NormalRise:
                        img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMIncreasing.png"));
                        break;
                    case ZenveTo.RuleEngine.MoistureMappingExceptionType.NoException:
                        // A NoException area still gets the no-reading icon when it appears in the
                        // loss's table of areas without readings; a failure in this lookup is
                        // logged and leaves the no-exceptions icon in place.
                        try
                        {
                            //using the readings=0 exception type, we can do say there is no alert but there is an 
                            //issue. We need to tell the user that this area has NO READINGS.
                            DataTable dt = PADDataManager.DataUtil.ExceptionUtils.NoMMReadings(lossid);
                            // Single quotes are doubled so the id stays a literal inside the
                            // DataTable.Select filter, for example O'Neil becomes 'O''Neil'.
                            DataRow[] r = dt.Select("AreaID ='" + (areaId ?? string.Empty).Replace("'", "''") + "'");
                            if (r != null && r.Length > 0)
                            {
                                img = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/NoReading.png"));
                            }

                        }
                        catch (Exception excep)
                        {
                            excep.LogThis();
                        }
                        break;
                }
                return img;
            }
            catch (Exception e)
            {
                e.LogThis();
                // Returns null rather than the default image, so callers must supply their own
                // fallback.
                return null;
            }
        }
    }
}
