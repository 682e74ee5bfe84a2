namespace TextCalc
{
    /// <summary>
    /// How txtCalc's calculator hands its result back.
    /// </summary>
    public enum CalculatorType
    {
        /// <summary>
        /// The result of the calculation is put into the box.
        /// </summary>
        INSERTANDCALCULATE
    }
}
