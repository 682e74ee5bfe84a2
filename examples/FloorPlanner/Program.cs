/*
 * Example: the floor planner as the program hosts it. It does the host's part of 017's ucFloorPlanner and
 * no more: a database (Database_Script.sql on the SQL Server stand-in, in one folder under the temp folder,
 * made with one loss and one level on the first start and kept), the planner's database, its shapes list and
 * menus, the franchise's equipment that the scan-in dialog lists and finds by barcode (one air mover, barcode
 * AM-0001) and its types, and the saved level loaded with Create(levelId).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using PADViewModel;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace FloorPlanner.Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            string folder = Path.Combine(Path.GetTempPath(), "floorplanner-example");
            bool isNew = CreateDatabase(folder);
            GenericDataFactory dbFactory = new GenericDataFactory("Data Source=" + folder + ";Initial Catalog=MICAWIN");
            if (isNew)
            {
                string lossId = Guid.NewGuid().ToString();
                Insert(dbFactory, "Insert Into LOSS (GUID_TX, FRANID) Values (@p0, @p1)", lossId, "1");
                Insert(dbFactory, "Insert Into DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) Values (@p0, @p1, 1)", Guid.NewGuid().ToString(), lossId);
                Insert(dbFactory, "Insert Into EQUIPMENT (EQUIPMENT_ID, EQUIPMENT_NM, EQUIPMENT_TYPE, FRANID) Values (@p0, @p1, @p2, @p3)", "E-1", "Air mover 1", "AIRMOVER", "1");
                Insert(dbFactory, "Insert Into EQUIPMENT_DETAIL (EQUIPMENT_ID, BARCODE_TX, FRANID) Values (@p0, @p1, @p2)", "E-1", "AM-0001", "1");
            }
            string levelId = Convert.ToString(dbFactory.ExecuteScalar("Select GUID_TX From DRY_LEVEL Where ACTIVE = 1"));

            ZenveToFloorPlanner planner = new ZenveToFloorPlanner();
            planner.Dock = DockStyle.Fill;
            planner.FloorObj.DbFactory = dbFactory;
            DataTable equipmentDetails = new DataManager(dbFactory).CommonDataUtils.GetEquipmentDetails("1");
            List<Equipment> scanned = FloorPlanManager.GetScannedEquipment(equipmentDetails);
            planner.FloorObj.AllScannedEquipmentList = scanned;
            FloorPlanManager.SetEquipmentTypes(planner.FloorObj, scanned);
            planner.FloorObj.GetEquipment = barcode => FloorPlanManager.GetScannedEquipment(equipmentDetails).FirstOrDefault(e => barcode.Equals(e.Barcode));
            planner.PopulateShapes();
            planner.HideMenus();

            Form form = new Form();
            form.Text = "Floor Planner";
            form.Size = new Size(1000, 700);
            form.Controls.Add(planner);
            planner.FloorObj.Create(levelId);

            Application.Run(form);
        }

        /// <summary>
        /// Makes the database in the folder from the program's script as 013 makes it, when it does not exist yet;
        /// true when it was made.
        /// </summary>
        private static bool CreateDatabase(string folder)
        {
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database_Script.sql"));
            using (IDbConnection connection = new GenericDataFactory("Data Source=" + folder + ";Initial Catalog=master").CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "Select Count(*) From sys.databases Where name = 'MICAWIN'";
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                        return false;
                }
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = batch;
                        command.ExecuteNonQuery();
                    }
                }
            }
            return true;
        }

        private static void Insert(GenericDataFactory dbFactory, string sql, params string[] values)
        {
            IDbCommand command = dbFactory.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                dbFactory.AddParameter(command, "@p" + i, DbType.String, values[i]);
            dbFactory.ExecuteNonQuery(command);
        }
    }
}
