namespace ZenveTo.RuleEngine
{
    /// <summary>
    /// The moisture-mapping exception of an area or point, as MitigationExceptionUtil.GetMMExceptionType_* decides it.
    /// The screens name the same values in their own words (017's converter, 018's area and point items); those names
    /// stand beside the rule names with the same values, so each screen's icon follows the rule. 006's point colours
    /// are values of their own.
    /// </summary>
    public enum MoistureMappingExceptionType
    {
        None = 0,
        MoistureMappingPointReadingMissing = 1,
        MoistureReadingNotDecreasing = 2,
        BothMissingAndNotDecreasing = 3,
        MetEMCValue = 4,
        MetMoistureGoals = 5,

        // 017 MMExceptionImageSourceConverter
        NoException = None,
        NonRising = MoistureMappingPointReadingMissing,
        NormalRise = MoistureReadingNotDecreasing,
        ExceedingRise = BothMissingAndNotDecreasing,
        GoalMet = MetMoistureGoals,

        // 018 MoistureAreaItem and MoistureAreaPoints
        Green = None,
        Decreasing = MoistureMappingPointReadingMissing,
        Increasing = MoistureReadingNotDecreasing,
        AmberExceptions = BothMissingAndNotDecreasing,
        GoalFailed = BothMissingAndNotDecreasing,
        Success = MetMoistureGoals,

        // 006 MoistureArea (point colours)
        MainExceptionMatched = 6,
        SubExceptionMatched = 7,
        Other = 8,
        NotApplicable = 9
    }
}
