/*
 * Example: the floor planner as the program hosts it. It does the host's part of 017's ucFloorPlanner and
 * no more: a database (Database_Script.sql on the SQL Server stand-in, in one folder under the temp folder,
 * made with one loss and one level on the first start and kept), the planner's database, its shapes list and
 * menus, and the saved level loaded with Create(levelId).
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner;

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
                Insert(dbFactory, "Insert Into LOSS (GUID_TX, FRANID) Values (@Id, @Value)", lossId, "1");
                Insert(dbFactory, "Insert Into DRY_LEVEL (GUID_TX, PARENT_ID_TX, ACTIVE) Values (@Id, @Value, 1)", Guid.NewGuid().ToString(), lossId);
            }
            string levelId = Convert.ToString(dbFactory.ExecuteScalar("Select GUID_TX From DRY_LEVEL Where ACTIVE = 1"));

            ZenveToFloorPlanner planner = new ZenveToFloorPlanner();
            planner.Dock = DockStyle.Fill;
            planner.FloorObj.DbFactory = dbFactory;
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

        private static void Insert(GenericDataFactory dbFactory, string sql, string id, string value)
        {
            IDbCommand command = dbFactory.GetCommand(sql);
            dbFactory.AddParameter(command, "@Id", DbType.String, id);
            dbFactory.AddParameter(command, "@Value", DbType.String, value);
            dbFactory.ExecuteNonQuery(command);
        }
    }
}
