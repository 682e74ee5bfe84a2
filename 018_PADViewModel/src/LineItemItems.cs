/*
 * The items of the line-item screen: rooms, line items (saved, or picked from worksheets, categories, other rooms
 * or a search), worksheets and their categories, item categories and the rooms to take items from.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A line item as the line-item screen lists it: saved in a room, or offered to be added.
    /// </summary>
    public interface ILineItem
    {
        bool IsChecked { get; set; }
        bool IsItemSelected { get; set; }
        string CategoryCode { get; set; }
        string ItemCode { get; set; }
        string ItemDescription { get; set; }
        string LineItemNotes { get; set; }
    }

    /// <summary>
    /// A line item: LineItemId is empty for one that is offered and not saved yet.
    /// </summary>
    public class LineItemDataItem : PropertyBase, ILineItem
    {
        private bool _isChecked;
        private string _lineItemNotes;
        private string _activity;
        private string _calculation;
        private string _categoryItemCode;

        public string LineItemId { get; set; }
        public string CategoryCode { get; set; }
        public string ItemCode { get; set; }
        public string ItemDescription { get; set; }
        public bool IsItemSelected { get; set; }

        /// <summary>
        /// True once the notes, activity or calculation of the item changed.
        /// </summary>
        public bool IsDirty { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public string LineItemNotes
        {
            get { return _lineItemNotes; }
            set { _lineItemNotes = value; IsDirty = true; OnPropertyChanged("LineItemNotes"); }
        }

        public string Activity
        {
            get { return _activity; }
            set { _activity = value; IsDirty = true; OnPropertyChanged("Activity"); }
        }

        public string Calculation
        {
            get { return _calculation; }
            set { _calculation = value; IsDirty = true; OnPropertyChanged("Calculation"); }
        }

        /// <summary>
        /// The category and item codes as one text, the category first (e.g. WTR DRY), as the Add New popup takes them.
        /// </summary>
        public string CategoryItemCode
        {
            get { return _categoryItemCode; }
            set
            {
                _categoryItemCode = value;
                string[] codes = (value ?? string.Empty).Split(new[] { ' ' }, 2, System.StringSplitOptions.RemoveEmptyEntries);
                CategoryCode = codes.Length > 0 ? codes[0] : null;
                ItemCode = codes.Length > 1 ? codes[1].Trim() : null;
            }
        }
    }

    /// <summary>
    /// A room of the loss.
    /// </summary>
    public partial class AreaItem
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }
        public string LevelId { get; set; }

        /// <summary>
        /// The rooms of the loss, by level.
        /// </summary>
        public static List<AreaItem> GetAreas(DataManager dataManager, string lossId)
        {
            return dataManager.ItemUtils.GetLevelDetails(lossId).Rows.Cast<DataRow>().Select(row => new AreaItem
            {
                AreaId = row["AREA_ID"].ToString(),
                AreaName = row["AREA_NM"].ToString(),
                LevelId = row["LEVEL_ID"].ToString()
            }).ToList();
        }
    }

    public class WorkSheetMasterItem
    {
        public long WorkSheetId { get; set; }
        public string Name { get; set; }

        public override string ToString() { return Name; }
    }

    /// <summary>
    /// A category of the items of a worksheet.
    /// </summary>
    public class WorkSheetDetailItem
    {
        public string CategoryCode { get; set; }

        public override string ToString() { return CategoryCode; }
    }

    public class ItemCategoryDataItem
    {
        public string CategoryCode { get; set; }
        public string Description { get; set; }

        public override string ToString() { return Description; }
    }

    /// <summary>
    /// Another room of the loss, whose line items can be taken.
    /// </summary>
    public class ReferenceDataItem
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }

        public override string ToString() { return AreaName; }
    }
}
