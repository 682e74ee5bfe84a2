/*
 * Wraps one moisture mapping point of a loss as a bindable item with a checkbox state and an alert
 * icon. PopulatePointAlerts stores the point's exception type, looked up by the point's unique id
 * and the loss id. SetAlert then turns that stored type into an image, so call it afterwards for
 * the icon to match fresh data. Dispose releases the point, the attached area row and the image.
 */
using System;
using System.Windows;

using ZenveTo.RuleEngine;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using System.Data.SqlClient;
using PredictADry.BizLogic;
using ZenveTo.Common;
using ZenveTo.DynamicForms;

using System.Windows.Media.Imaging;

namespace PADViewModel
{
    public class MoistureAreaPoints : PropertyBase, IDisposable
    {
        /// <summary>
        /// The loss id given here is the second key that PopulatePointAlerts passes to the
        /// exception lookup.
        /// </summary>
        public MoistureAreaPoints(string lossId)
        {
            LossId = lossId;
        }
        bool _ischecked = false;
        #region Properties

        public string PointName
        {
            get;
            set;
        }

        public string Header
        {
            get;
            set;
        }

        public string AreaId
        {
            get;
            set;
        }

        public string LossId
        {
            get;
            set;
        }
        public int Index
        {
            get;
            set;
        }
        public MoistureMappingPoint Point
        {
            get;
            set;
        }
        public bool IsChecked
        {
            get
            {
                return _ischecked;
            }
            set
            {
                OnPropertyChanging("IsChecked");
                _ischecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Writing this public field directly skips the BitMap change notification, so bound views
        /// refresh only when the property is used.
        /// </summary>
        public BitmapImage bitmap;
        public BitmapImage BitMap 
        {
            get
            {
                return bitmap;
            }
            set
            {
                bitmap = value;
                OnPropertyChanged("BitMap");
            }
        }

        public MoistureMappingExceptionType ExceptionType
        {
            get;
            set;
        }
        
        #endregion

        public void PopulatePointAlerts(DataManager manager)
        {
            try
            {
                // If Point is null this throws before ExceptionType is reset, so the previous type
                // is kept and the error is only logged.
                string roomId = Point.UniqueId;
                string lossid = LossId;

                // Reset first so that a point with an empty unique id ends as NoException rather
                // than keeping an old value.
                ExceptionType = MoistureMappingExceptionType.NoException;
                if (!string.IsNullOrEmpty(roomId))
                {
                    ExceptionType = manager.ExceptionUtils.GetMMExceptionType_Point(roomId, lossid);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void SetAlert()
        {
          // Starting at null makes NoException and any unlisted type clear the icon instead of
          // leaving the previous one.
          BitmapImage BitMap1 = null;
          switch (ExceptionType)
            {
                // GoalFailed and Decreasing share the same alert image; Increasing and GoalMet
                // each get their own.
                case MoistureMappingExceptionType.GoalFailed:
                    BitMap1 = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                    break;
                case MoistureMappingExceptionType.Decreasing:
                    BitMap1 = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                    break;
                case MoistureMappingExceptionType.Increasing:
                    BitMap1 = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMIncreasing.png"));
                    break;
                case MoistureMappingExceptionType.GoalMet:
                    BitMap1 = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMGoalMet.png"));
                    break;
                default:
                    break;
            }
            BitMap = BitMap1;
        }
        public MoistureAreaRow MoistureAreaRow
        {
            get; set;
        }
        public void Clear()
        {
            // Assigns a new empty instance rather than null, so later reads of Point still find an
            // object.
            Point = new MoistureMappingPoint();
        }

        public void Dispose()
        {
            try
            {
                if (Point != null)
                    Point.Dispose();
                if (MoistureAreaRow != null)
                    MoistureAreaRow.Dispose();
                // Going through the property raises the BitMap change so bound views drop the
                // image; any exception while disposing is logged, not rethrown.
                BitMap = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
