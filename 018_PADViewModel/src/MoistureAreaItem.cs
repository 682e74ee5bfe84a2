/*
 * Wraps one Area as a bindable item for a moisture-mapping view and works out its alert state and
 * icon. PopulateBitmap asks the DataManager for the area's exception type, whether the area is in
 * the no-readings set, and whether the class 3 alert applies. SetImage is then needed to turn the
 * stored ExceptionType and IsNoMMReading into the BitMap icon. Setters that call OnPropertyChanged
 * let bound views refresh, and Dispose releases the wrapped Area.
 */
using ZenveTo.BaseClasses;
using ZenveTo.RuleEngine;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PADViewModel
{
    public class MoistureAreaItem : PropertyBase, IDisposable
    {
        #region Fields
        BitmapImage bitmap = null;
        private string class3Msg;
        private Visibility class3Alert = Visibility.Collapsed;
        #endregion
        public MoistureAreaItem(Area currentArea, string lossid, Dispatcher uiDispatcher, DataManager datamanager)
        {
            this.LossId = lossid;
            this.CurrentArea = currentArea;
            this.PADDataManager = datamanager;
            this.UIDispatcher = uiDispatcher;
        }
        #region Properties
        public DataManager PADDataManager { get; set; }
        public Dispatcher UIDispatcher { get; private set; }
        public string LossId { get; private set; }
        public Area CurrentArea { get; private set; }
        public string LevelName { get { return this.CurrentArea.LevelName; } }
        /// <summary>
        /// AreaId and ParentId write straight through to the wrapped Area without raising a change
        /// notification, unlike AreaName.
        /// </summary>
        public string AreaId { get { return this.CurrentArea.AreaId; } set { this.CurrentArea.AreaId = value; } }
        public string ParentId { get { return this.CurrentArea.ParentId; } set { this.CurrentArea.ParentId = value; } }
        public string AreaName { get { return this.CurrentArea.AreaName; } set { this.CurrentArea.AreaName = value; this.OnPropertyChanged("AreaName"); } }
        public MoistureMappingExceptionType ExceptionType { get; set; }
        public bool IsNoMMReading { get; set; }
        public BitmapImage BitMap { get { return this.bitmap; } set { this.bitmap = value; this.OnPropertyChanged("BitMap"); } }
        public string Class3Message
        {
            get { return this.class3Msg; }
            set { this.class3Msg = value; this.OnPropertyChanged("Class3Message"); }
        }
        public Visibility ClassAlert
        {
            get { return this.class3Alert; }
            set { this.class3Alert = value; this.OnPropertyChanged("ClassAlert"); }
        }
        #endregion
        /// <summary>
        /// The index is passed on only to the no-readings check, where index 0 clears
        /// NoReadingsAreas before the lookup.
        /// </summary>
        public void PopulateBitmap(int index)
        {
            string areaId = this.CurrentArea.AreaId;
            string lossid = this.LossId;

            // Only ExceptionType and IsNoMMReading are stored here; BitMap stays unchanged until
            // SetImage is called, which reads both values.
            this.ExceptionType = SetAlerts(areaId, lossid);
            this.IsNoMMReading = SetNoReadingAlert(areaId, lossid, index);
            SetClass3Alert(areaId, lossid);
        }
        /// <summary>
        /// Shows the alert only when DetermineVisibility's flag is true and the returned table is
        /// non-null with at least one row; the pair's Key is then used as the message text.
        /// </summary>
        private void SetClass3Alert(string areaId, string lossId)
        {
            Visibility class3AlertVisibility = Visibility.Collapsed;
            string msg = string.Empty;

            KeyValuePair<string, bool> msgVisFlag = this.PADDataManager.ExceptionUtils.DetermineVisibility(lossId, PredictADry.GlobalShare.UserData.UserId, "CLS3");
            if (msgVisFlag.Value == true)
            {
                DataTable class3AreasWhoseMoisturePointHeightLessThan24Inches = this.PADDataManager.ExceptionUtils.GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(lossId,areaId);
                if (class3AreasWhoseMoisturePointHeightLessThan24Inches != null)
                {
                    if (class3AreasWhoseMoisturePointHeightLessThan24Inches.Rows.Count > 0)
                    {
                        class3AlertVisibility = Visibility.Visible;
                        msg = msgVisFlag.Key;
                    }
                }
            }

            // Both properties are assigned on every call, so re-populating an area hides a
            // previous alert and empties its message when the conditions no longer hold.
            this.ClassAlert = class3AlertVisibility;
            this.Class3Message = msg;
        }
        public void SetImage()
        {
            BitmapImage icon = null;
            // Decreasing and AmberExceptions share the Alert icon. Any type without a case leaves
            // icon null, which clears BitMap.
            switch (this.ExceptionType)
            {
                case MoistureMappingExceptionType.Success:
                    icon = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMGoalMet.png"));
                    break;
                case MoistureMappingExceptionType.Decreasing:
                    icon = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                    break;
                case MoistureMappingExceptionType.AmberExceptions:
                    icon = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/Alert.png"));
                    break;
                case MoistureMappingExceptionType.Increasing:
                    icon = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMIncreasing.png"));
                    break;
                case MoistureMappingExceptionType.Green:
                    try
                    {
                        // A Green area in the no-readings set gets no icon, so BitMap becomes null
                        // rather than the no-exceptions image.
                        if (!this.IsNoMMReading)
                            icon = new BitmapImage(new Uri("pack://application:,,,/PAD;component/Images/MMNoExceptions.png"));
                    }
                    catch(Exception ex) { ex.LogThis(); }
                    break;
            }

            BitMap = icon;
        }
        private bool SetNoReadingAlert(string areaId, string lossId, int index)
        {
            // Clearing NoReadingsAreas for the first item means that item's lookup starts from a
            // null value; later indexes leave it as it is.
            if (index.Equals(0))
                this.PADDataManager.MitigationDataUtil.NoReadingsAreas = null;
            var noReadingAreas = this.PADDataManager.MitigationDataUtil.PupulateNoReadingsAreas(lossId);
            if (noReadingAreas != null)
            {
                // Single quotes are doubled so the id stays one literal in the DataTable.Select
                // filter; an id O'Brien gives AreaID ='O''Brien'. A null id is matched as an empty
                // string.
                var rows = noReadingAreas.Select("AreaID ='" + (areaId ?? string.Empty).Replace("'", "''") + "'");
                if (rows != null && rows.Length > 0)
                    return true;
            }
            return false;
        }
        private MoistureMappingExceptionType SetAlerts(string areaId, string lossid)
        {
            try
            {
                var exceptiontype = MoistureMappingExceptionType.Green;
                // A null or empty area id skips the query and stays Green.
                if (!string.IsNullOrEmpty(areaId))
                {
                    exceptiontype = this.PADDataManager.ExceptionUtils.GetMMExceptionType_Area(areaId, lossid);
                }
                return exceptiontype;
            }
            catch
            {
                return MoistureMappingExceptionType.Green;
            }
        }
        public void Dispose()
        {
            this.CurrentArea.Dispose();
            // After this, LevelName, AreaId, ParentId, AreaName and PopulateBitmap would throw a
            // NullReferenceException, since they all dereference CurrentArea.
            this.CurrentArea = null;      
        }
    }
}
