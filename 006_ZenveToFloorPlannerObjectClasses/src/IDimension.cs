namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Owner of a <see cref="Dimension{tagType}"/> shown in the PropertyGrid; told when the user edits it.
    /// </summary>
    public interface IDimension
    {
        void OnDimensionChange<tagType>(Dimension<tagType> obj);
    }
}
