/*
 * Holds one loss's identifier together with the DataTables and rule rows gathered for it, and lets
 * callers reset the tables to null in a moisture group, a psychrometric group or both.
 */
using System.Collections.Generic;
using System.Data;

namespace ZenveTo.RuleEngine
{
    public class MoisturePoints
    {
        /// <summary>
        /// Only LossId is set here, so every table and VisibilityRules stays null until a caller
        /// assigns it.
        /// </summary>
        public MoisturePoints(string lossId)
        {
            LossId = lossId;
        }

        public string LossId { get; set; }
        public DataTable MissingPointsTable { get; set; }
        public DataTable CompletionTable { get; set; }
        public DataTable DeclineLatestRecord { get; set; }
        public DataTable DeclineTable { get; set; }
        public DataTable ConTyperTable { get; set; }
        public DataTable MaterialDryingTable { get; set; }
        public DataTable NoMMReading { get; set; }
        public DataTable ModuleValidateTable { get; set; }
        public DataTable Class3AlertTable { get; set; }
        public DataTable ValidateReadingTable { get; set; }
        public DataTable TripTable { get; set; }

        /// <summary>
        /// None of the clear methods reset this.
        /// </summary>
        public IEnumerable<DataRow> VisibilityRules { get; set; }

        /// <summary>
        /// Nulls every table except ValidateReadingTable.
        /// </summary>
        public void ClearMoistureItems()
        {
            TripTable = null;
            MissingPointsTable = null;
            CompletionTable = null;
            DeclineLatestRecord = null;
            DeclineTable = null;
            ConTyperTable = null;
            MaterialDryingTable = null;
            NoMMReading = null;
            ModuleValidateTable = null;
            Class3AlertTable = null;
        }

        public void ClearPsychrometricItems()
        {
            // TripTable belongs to both groups, so either clear method drops it.
            TripTable = null;
            ValidateReadingTable = null;
        }

        /// <summary>
        /// Together the two calls null all eleven tables.
        /// </summary>
        public void ClearBothItems()
        {
            ClearPsychrometricItems();
            ClearMoistureItems();
        }
    }
}
