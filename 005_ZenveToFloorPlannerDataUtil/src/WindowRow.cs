/*
 * Stores a window or door placed on a wall, with the same wall index, left offset, parent wall
 * index and side settings as a missing wall, plus a style and a width. Each value is a named
 * property written as text; reads fall back to fixed defaults when nothing is stored.
 */
using System;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
   public class WindowRow : FloorObjectDataRow
    {
       public WindowRow()
       {
       }

       public WindowRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
       {
       }

       public int CurrentWallIndex
       {
           get { return GetPropertyValue<int>("CurrentWallIndex", 0); }
           set { SetPropertyValue("CurrentWallIndex", value.ToString()); }
       }
       public float DistanceFromLeft
       {
           get { return GetPropertyValue<float>("DistanceFromLeft", 0f); }
           set { SetPropertyValue("DistanceFromLeft", value.ToString()); }
       }
       public int ParentWallIndex
       {
           // -1 is the fallback argument used when no parent wall index is stored.
           get { return GetPropertyValue<int>("ParentWallIndex", -1); }
           set { SetPropertyValue("ParentWallIndex", value.ToString()); }
       }
       public WallSide Side
       {
           get
           {
               // Left is preset, so a missing or unparsable Side is logged and read as Left;
               // letter case is ignored.
               WallSide value = WallSide.Left;
           try
           {
               string stylestr = GetPropertyValue("Side");
               value = (WallSide)Enum.Parse(typeof(WallSide), stylestr, true);
           }
           catch (Exception ex)
           {
               ex.LogThis();
           }
           return value;
           }
           set
           {
               SetPropertyValue("Side", value.ToString());
           }
       }
       public WindowType WindowStyle
       {
           get
           {
               // Stored under the property name "Type"; Standard is kept when the text is missing
               // or fails the case-insensitive parse.
               WindowType value = WindowType.Standard;
               try
               {
                   string stylestr = GetPropertyValue("Type");
                   value = (WindowType)Enum.Parse(typeof(WindowType), stylestr, true);
               }
               catch (Exception ex)
               {
                   ex.LogThis();
               }
               return value;
           }
           set
           {
               SetPropertyValue("Type", value.ToString());
           }
       }
       public float DoorWidth
       {
           // Uses the property name "Width", the same name MissingWallRow uses for its width.
           get { return GetPropertyValue<float>("Width", 0f); }
           set { SetPropertyValue("Width", value.ToString()); }
       }
    }
}
