namespace PredictADry.BizLogic
{
    /// <summary>
    /// A class of water damage (how much water the room holds, 1 to 4; 0 is none chosen) and the factor of the
    /// dehumidifier calculation for it.
    /// </summary>
    public class DryClass
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public double ConversionFactor { get; set; }
    }

    /// <summary>
    /// A category of water damage (how clean the water is, 1 to 3; 0 is none chosen).
    /// </summary>
    public class Category
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
