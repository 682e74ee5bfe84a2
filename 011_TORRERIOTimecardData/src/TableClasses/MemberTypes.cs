namespace TORRERIO.Timecard.Data.TableClasses
{
    /// <summary>
    /// Kinds of rolodex and crew members; stored upper case (USER).
    /// </summary>
    public enum MemberTypes
    {
        User
    }
}
