using System.Collections.Generic;
using ZenveTo.RuleEngine;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// The moisture-mapping surface that holds the moisture areas and tells the exception type of a point.
    /// </summary>
    public interface IMoistureMappingControl
    {
        MoistureMappingExceptionType GetExceptionType(string pointId);
        bool IsDragable { set; }
        List<MoistureArea> MoistureAreas { get; }
    }
}
