namespace PredictADry.BizLogic
{
    /// <summary>
    /// The equipment of a loss as the floor plan shows it.
    /// </summary>
    public class LossEquipments
    {
        public LossEquipments(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The colour (#AARRGGBB) that the floor plan draws equipment of this type with (006): air movers cyan, all
        /// other equipment light yellow.
        /// </summary>
        public string GetEquipmentColorCode(string equipmentType)
        {
            return "AIRMOVER".Equals((equipmentType ?? string.Empty).ToUpper()) ? "#FF00FFFF" : "#FFFFFFE0";
        }
    }
}
