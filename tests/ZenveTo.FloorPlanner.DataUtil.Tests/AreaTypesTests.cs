/*
 * Saves three area types with G inactive. It then checks that AreaTypes lists only the two active
 * ones, sorted by description so Bath (a) comes before Kitchen (b). It also checks that an item's
 * ToString is its name and that SetCurrentRow selects by id.
 */
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.FloorPlanner.DataUtil.Tests
{
    public class AreaTypesTests
    {
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        [Fact]
        public void ActiveAreaTypesAreListedByDescriptionAndFoundById()
        {
            foreach (string[] type in new[] { new[] { "K", "Kitchen", "b" }, new[] { "B", "Bath", "a" }, new[] { "G", "Garage", "c" } })
                new AreaType(type[0], _factory) { AreaName = type[1], AreaDescription = type[2], Active = type[0] != "G" }.Save();

            var types = new AreaTypes(_factory);
            Assert.Equal(2, types.Count);
            Assert.Equal("Bath", types[0].ToString());
            types.SetCurrentRow("K");
            Assert.Equal("Kitchen", types.CurrentRow.AreaName);
        }
    }
}
