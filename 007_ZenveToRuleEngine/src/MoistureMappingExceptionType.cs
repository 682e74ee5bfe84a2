namespace ZenveTo.RuleEngine
{
    public enum MoistureMappingExceptionType
    {
        None = 0,
        MoistureMappingPointReadingMissing = 1,
        MoistureReadingNotDecreasing = 2,
        BothMissingAndNotDecreasing = 3,
        MetEMCValue = 4,
        MetMoistureGoals = 5
    }
}
