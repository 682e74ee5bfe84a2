namespace TORRERIO.Timecard.Data.TableClasses
{
    /// <summary>
    /// Which work-order types a query returns: all, the non-job ones (NJ) or the others.
    /// </summary>
    public enum WOTypes
    {
        All,
        NonJob,
        Other
    }
}
