namespace PADViewModel
{
    /// <summary>
    /// One choice of a factor of the dehumidifier calculation (DEHU_CALC_FACTOR_DETAILS): its id, name and value.
    /// </summary>
    public class DehuCalcFactorItem
    {
        public string FactorItemId { get; set; }

        public string FactorItemName { get; set; }

        public string FactorItemValue { get; set; }

        public override string ToString()
        {
            return FactorItemName;
        }
    }
}
