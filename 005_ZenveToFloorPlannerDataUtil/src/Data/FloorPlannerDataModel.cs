/*
 * Builds an in-memory DataSet of six floor-plan tables whose columns are declared in code rather
 * than read from a schema. Each table class derives from the generic ModelTable, which turns an
 * alternating list of column names and types into DataColumns. It also tells the DataTable
 * machinery which row class to create, so new rows come back as typed rows. Each row class wraps
 * the untyped column indexer with properties that cast the stored object to the column's type. The
 * constructor defines no keys or relations between the tables.
 */
using System;
using System.Data;

namespace ZenveTo.FloorPlanner.DataUtil.Data
{
    /// <summary>
    /// The typed DataSet of the floor-plan tables: one typed table and row per database table, with the columns
    /// that the row classes read and write. A typed getter of a column that holds DBNull throws, as a generated
    /// typed DataSet does; the row classes catch that where a column may be empty.
    /// </summary>
    public class FloorPlannerDataModel : DataSet
    {
        /// <summary>
        /// Adds one instance of each table, with the name set by that table's own constructor, so
        /// Tables["FloorObject"] and the others can be looked up as soon as the model is created. A
        /// DataSet rejects a second table with the same name, so each table is added exactly once.
        /// </summary>
        public FloorPlannerDataModel()
        {
            // DataSetName is what the DataSet uses as its root element name when it is written as
            // XML.
            DataSetName = "FloorPlannerDataModel";
            Tables.Add(new FloorObjectDataTable());
            Tables.Add(new FloorObjectPropertiesDataTable());
            Tables.Add(new FloorObjectWallsDataTable());
            Tables.Add(new MoistureMappingPointsDataTable());
            Tables.Add(new AreaTypesDataTable());
            Tables.Add(new SegmentsDataTable());
        }

        #region Tables
        /// <summary>
        /// A table of the model, made with its columns (name, type, name, type, ...).
        /// </summary>
        public abstract class ModelTable<TRow> : DataTable where TRow : DataRow
        {
            /// <summary>
            /// Columns must alternate a string name and a Type, or the casts throw
            /// InvalidCastException. An odd count makes columns[i + 1] run past the end and throw
            /// IndexOutOfRangeException. For example ("Name", typeof(string), "Active",
            /// typeof(bool)) gives two columns, in that order, and that order is the order of
            /// ItemArray.
            /// </summary>
            protected ModelTable(string tableName, params object[] columns)
                : base(tableName)
            {
                // Each pass steps i by two, taking one name together with the type that follows
                // it.
                for (int i = 0; i < columns.Length; i += 2)
                    Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }

            /// <summary>
            /// The cast holds because NewRowFromBuilder in each subclass creates TRow instances. An
            /// index outside 0 to Rows.Count - 1 throws from Rows.
            /// </summary>
            public TRow this[int index]
            {
                get { return (TRow)Rows[index]; }
            }

            /// <summary>
            /// DataTable uses this type when it builds row arrays, for example the result of
            /// Select, so those arrays are typed as TRow.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        /// <summary>
        /// Holds one row per floor object, with its position and size as float columns (LeftValue,
        /// TopValue, Width, Length, Height) and audit columns for user ids and times. ParentId and
        /// FloorId are plain string columns with no relation declared.
        /// </summary>
        public class FloorObjectDataTable : ModelTable<FloorObjectRow>
        {
            public FloorObjectDataTable()
                : base("FloorObject", "UniqueId", typeof(string), "ParentId", typeof(string), "FloorId", typeof(string),
                    "Type", typeof(string), "Name", typeof(string), "Description", typeof(string),
                    "LeftValue", typeof(float), "TopValue", typeof(float), "Width", typeof(float), "Length", typeof(float),
                    "Height", typeof(float), "Active", typeof(bool), "CREATION_USER_ID", typeof(long),
                    "UPDATE_USER_ID", typeof(long), "CREATION_DT", typeof(DateTime), "UPDATE_DT", typeof(DateTime))
            {
            }

            /// <summary>
            /// DataTable calls this whenever it creates a row, through NewRow, through adding
            /// values, or while loading. The row type returned must match TRow, or the typed
            /// indexer's cast fails.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FloorObjectRow(builder);
            }
        }

        /// <summary>
        /// Name and value pairs attached to an object through ParentId, with every value stored as
        /// a string whatever it represents.
        /// </summary>
        public class FloorObjectPropertiesDataTable : ModelTable<FloorObjectPropertiesRow>
        {
            public FloorObjectPropertiesDataTable()
                : base("FloorObjectProperties", "ParentId", typeof(string), "PropertyName", typeof(string),
                    "PropertyValue", typeof(string), "FloorId", typeof(string), "Active", typeof(bool),
                    "CREATION_USER_ID", typeof(long), "UPDATE_USER_ID", typeof(long),
                    "CREATION_DT", typeof(DateTime), "UPDATE_DT", typeof(DateTime))
            {
            }

            /// <summary>
            /// Returns the typed row, so this[int] can cast to FloorObjectPropertiesRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FloorObjectPropertiesRow(builder);
            }
        }

        /// <summary>
        /// One row per wall segment: the line from (X1, Y1) to (X2, Y2), its Width, an int
        /// WallIndex, and ParentId and FloorId strings.
        /// </summary>
        public class FloorObjectWallsDataTable : ModelTable<FloorObjectWallsRow>
        {
            public FloorObjectWallsDataTable()
                : base("FloorObjectWalls", "UniqueId", typeof(string), "ParentId", typeof(string), "FloorId", typeof(string),
                    "WallType", typeof(string), "X1", typeof(float), "Y1", typeof(float), "X2", typeof(float),
                    "Y2", typeof(float), "Width", typeof(float), "WallIndex", typeof(int), "Active", typeof(bool),
                    "CREATION_USER_ID", typeof(long), "UPDATE_USER_ID", typeof(long),
                    "CREATION_DT", typeof(DateTime), "UPDATE_DT", typeof(DateTime))
            {
            }

            /// <summary>
            /// Creates FloorObjectWallsRow so this table's indexer cast holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new FloorObjectWallsRow(builder);
            }
        }

        /// <summary>
        /// Measurement points whose X, Y and Height are doubles, unlike the float columns of
        /// objects and walls. They sit beside string columns Point_Tx and Height_Tx and two bool
        /// flags, Active and Removed.
        /// </summary>
        public class MoistureMappingPointsDataTable : ModelTable<MoistureMappingPointsRow>
        {
            public MoistureMappingPointsDataTable()
                : base("MoistureMappingPoints", "UniqueId", typeof(string), "ParentId", typeof(string),
                    "ParentType", typeof(string), "Point_Tx", typeof(string), "X", typeof(double), "Y", typeof(double),
                    "Height", typeof(double), "Height_Tx", typeof(string), "ContentId", typeof(long),
                    "ContentName", typeof(string), "MaterialUnit", typeof(string), "PEMC", typeof(double),
                    "STANDARD_EMC", typeof(double), "PMETERID", typeof(string), "Active", typeof(bool),
                    "Removed", typeof(bool), "CREATION_USER_ID", typeof(long), "UPDATE_USER_ID", typeof(long),
                    "CREATION_DT", typeof(DateTime), "UPDATE_DT", typeof(DateTime))
            {
            }

            /// <summary>
            /// Creates MoistureMappingPointsRow for every row of this table.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new MoistureMappingPointsRow(builder);
            }
        }

        /// <summary>
        /// A small table of area types identified by the string AreaTypeId, without the audit
        /// columns the other tables carry.
        /// </summary>
        public class AreaTypesDataTable : ModelTable<AreaTypesRow>
        {
            public AreaTypesDataTable()
                : base("AreaTypes", "AreaTypeId", typeof(string), "AreaName", typeof(string),
                    "AreaDescription", typeof(string), "Active", typeof(bool))
            {
            }

            /// <summary>
            /// Creates AreaTypesRow for every row of this table.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AreaTypesRow(builder);
            }
        }

        /// <summary>
        /// Segments carry only string columns plus Active; ParentId links a segment to its owner by
        /// value only.
        /// </summary>
        public class SegmentsDataTable : ModelTable<SegmentsRow>
        {
            public SegmentsDataTable()
                : base("Segments", "UniqueId", typeof(string), "ParentId", typeof(string), "SegmentType", typeof(string),
                    "Segment", typeof(string), "Active", typeof(bool))
            {
            }

            /// <summary>
            /// Creates SegmentsRow for every row of this table.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SegmentsRow(builder);
            }
        }
        #endregion

        #region Rows
        /// <summary>
        /// A typed view over one FloorObject row. Each getter reads this[column] and casts, so a
        /// null column throws InvalidCastException. Each setter stores through the same indexer, so
        /// the row's version and change events still work.
        /// </summary>
        public class FloorObjectRow : DataRow
        {
            /// <summary>
            /// The internal constructor means code outside this assembly gets rows from the table's
            /// NewRow instead of constructing them.
            /// </summary>
            internal FloorObjectRow(DataRowBuilder builder) : base(builder) { }

            public string UniqueId { get { return (string)this["UniqueId"]; } set { this["UniqueId"] = value; } }
            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public string FloorId { get { return (string)this["FloorId"]; } set { this["FloorId"] = value; } }
            public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
            public string Name { get { return (string)this["Name"]; } set { this["Name"] = value; } }
            public string Description { get { return (string)this["Description"]; } set { this["Description"] = value; } }
            /// <summary>
            /// The DataTable stores values in the column's declared type, so the unboxing cast to
            /// float matches what a setter or a load put there.
            /// </summary>
            public float LeftValue { get { return (float)this["LeftValue"]; } set { this["LeftValue"] = value; } }
            public float TopValue { get { return (float)this["TopValue"]; } set { this["TopValue"] = value; } }
            public float Width { get { return (float)this["Width"]; } set { this["Width"] = value; } }
            public float Length { get { return (float)this["Length"]; } set { this["Length"] = value; } }
            public float Height { get { return (float)this["Height"]; } set { this["Height"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
            /// <summary>
            /// The audit columns are long ids and DateTimes, and they share the null rule of every
            /// other getter.
            /// </summary>
            public long CREATION_USER_ID { get { return (long)this["CREATION_USER_ID"]; } set { this["CREATION_USER_ID"] = value; } }
            public long UPDATE_USER_ID { get { return (long)this["UPDATE_USER_ID"]; } set { this["UPDATE_USER_ID"] = value; } }
            public DateTime CREATION_DT { get { return (DateTime)this["CREATION_DT"]; } set { this["CREATION_DT"] = value; } }
            public DateTime UPDATE_DT { get { return (DateTime)this["UPDATE_DT"]; } set { this["UPDATE_DT"] = value; } }
        }

        /// <summary>
        /// A typed view over one property row, in which PropertyValue is always text.
        /// </summary>
        public class FloorObjectPropertiesRow : DataRow
        {
            /// <summary>
            /// Rows of this class come from FloorObjectPropertiesDataTable.NewRowFromBuilder.
            /// </summary>
            internal FloorObjectPropertiesRow(DataRowBuilder builder) : base(builder) { }

            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public string PropertyName { get { return (string)this["PropertyName"]; } set { this["PropertyName"] = value; } }
            public string PropertyValue { get { return (string)this["PropertyValue"]; } set { this["PropertyValue"] = value; } }
            public string FloorId { get { return (string)this["FloorId"]; } set { this["FloorId"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
            public long CREATION_USER_ID { get { return (long)this["CREATION_USER_ID"]; } set { this["CREATION_USER_ID"] = value; } }
            public long UPDATE_USER_ID { get { return (long)this["UPDATE_USER_ID"]; } set { this["UPDATE_USER_ID"] = value; } }
            public DateTime CREATION_DT { get { return (DateTime)this["CREATION_DT"]; } set { this["CREATION_DT"] = value; } }
            public DateTime UPDATE_DT { get { return (DateTime)this["UPDATE_DT"]; } set { this["UPDATE_DT"] = value; } }
        }

        /// <summary>
        /// A typed view over one wall row. The two end points are separate float properties.
        /// </summary>
        public class FloorObjectWallsRow : DataRow
        {
            internal FloorObjectWallsRow(DataRowBuilder builder) : base(builder) { }

            public string UniqueId { get { return (string)this["UniqueId"]; } set { this["UniqueId"] = value; } }
            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public string FloorId { get { return (string)this["FloorId"]; } set { this["FloorId"] = value; } }
            public string WallType { get { return (string)this["WallType"]; } set { this["WallType"] = value; } }
            public float X1 { get { return (float)this["X1"]; } set { this["X1"] = value; } }
            public float Y1 { get { return (float)this["Y1"]; } set { this["Y1"] = value; } }
            public float X2 { get { return (float)this["X2"]; } set { this["X2"] = value; } }
            public float Y2 { get { return (float)this["Y2"]; } set { this["Y2"] = value; } }
            public float Width { get { return (float)this["Width"]; } set { this["Width"] = value; } }
            /// <summary>
            /// WallIndex is the only int column of the model.
            /// </summary>
            public int WallIndex { get { return (int)this["WallIndex"]; } set { this["WallIndex"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
            public long CREATION_USER_ID { get { return (long)this["CREATION_USER_ID"]; } set { this["CREATION_USER_ID"] = value; } }
            public long UPDATE_USER_ID { get { return (long)this["UPDATE_USER_ID"]; } set { this["UPDATE_USER_ID"] = value; } }
            public DateTime CREATION_DT { get { return (DateTime)this["CREATION_DT"]; } set { this["CREATION_DT"] = value; } }
            public DateTime UPDATE_DT { get { return (DateTime)this["UPDATE_DT"]; } set { this["UPDATE_DT"] = value; } }
        }

        /// <summary>
        /// A typed view over one measurement point. This row has no audit properties, though its
        /// table declares audit columns.
        /// </summary>
        public class MoistureMappingPointsRow : DataRow
        {
            internal MoistureMappingPointsRow(DataRowBuilder builder) : base(builder) { }

            public string UniqueId { get { return (string)this["UniqueId"]; } set { this["UniqueId"] = value; } }
            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public string ParentType { get { return (string)this["ParentType"]; } set { this["ParentType"] = value; } }
            public string Point_Tx { get { return (string)this["Point_Tx"]; } set { this["Point_Tx"] = value; } }
            /// <summary>
            /// X, Y and Height unbox as double, to match the column types set in
            /// MoistureMappingPointsDataTable.
            /// </summary>
            public double X { get { return (double)this["X"]; } set { this["X"] = value; } }
            public double Y { get { return (double)this["Y"]; } set { this["Y"] = value; } }
            public double Height { get { return (double)this["Height"]; } set { this["Height"] = value; } }
            public string Height_Tx { get { return (string)this["Height_Tx"]; } set { this["Height_Tx"] = value; } }
            public long ContentId { get { return (long)this["ContentId"]; } set { this["ContentId"] = value; } }
            public string ContentName { get { return (string)this["ContentName"]; } set { this["ContentName"] = value; } }
            public string MaterialUnit { get { return (string)this["MaterialUnit"]; } set { this["MaterialUnit"] = value; } }
            public double PEMC { get { return (double)this["PEMC"]; } set { this["PEMC"] = value; } }
            public double STANDARD_EMC { get { return (double)this["STANDARD_EMC"]; } set { this["STANDARD_EMC"] = value; } }
            public string PMETERID { get { return (string)this["PMETERID"]; } set { this["PMETERID"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
            /// <summary>
            /// Removed is a separate flag from Active, and both are plain bools with no rule tying
            /// them together here.
            /// </summary>
            public bool Removed { get { return (bool)this["Removed"]; } set { this["Removed"] = value; } }
        }

        /// <summary>
        /// A typed view over one area type row, with four properties matching the table's four
        /// columns.
        /// </summary>
        public class AreaTypesRow : DataRow
        {
            internal AreaTypesRow(DataRowBuilder builder) : base(builder) { }

            public string AreaTypeId { get { return (string)this["AreaTypeId"]; } set { this["AreaTypeId"] = value; } }
            public string AreaName { get { return (string)this["AreaName"]; } set { this["AreaName"] = value; } }
            public string AreaDescription { get { return (string)this["AreaDescription"]; } set { this["AreaDescription"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
        }

        /// <summary>
        /// A typed view over one segment row. Segment itself is stored as a string.
        /// </summary>
        public class SegmentsRow : DataRow
        {
            internal SegmentsRow(DataRowBuilder builder) : base(builder) { }

            public string UniqueId { get { return (string)this["UniqueId"]; } set { this["UniqueId"] = value; } }
            public string ParentId { get { return (string)this["ParentId"]; } set { this["ParentId"] = value; } }
            public string SegmentType { get { return (string)this["SegmentType"]; } set { this["SegmentType"] = value; } }
            public string Segment { get { return (string)this["Segment"]; } set { this["Segment"] = value; } }
            public bool Active { get { return (bool)this["Active"]; } set { this["Active"] = value; } }
        }
        #endregion
    }
}
