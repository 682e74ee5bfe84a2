namespace ZenveTo.RuleEngine.RecommendationRule
{
    /// <summary>
    /// An equipment recommendation of a floor plan (dehumidifier or air scrubber). 006's FloorPlannerManager keeps the
    /// lists of them (recommended, available, the server's, air scrubbers) and 004's FloorControl hands them on; no code
    /// reads a member of one, so it carries none.
    /// </summary>
    public class Recommendation
    {
    }
}
