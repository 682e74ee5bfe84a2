namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// An employee who can hold assets: his id (the timecard's member id) and name.
    /// </summary>
    public class AssetEmployee
    {
        public string EmpID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
