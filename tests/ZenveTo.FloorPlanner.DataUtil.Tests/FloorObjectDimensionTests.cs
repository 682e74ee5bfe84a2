/*
 * Checks how a floor-plan dimension converts between feet-dot-inches text, total inches and
 * pixels.
 */
using ZenveTo.FloorPlanner.DataUtil;
using Xunit;

namespace ZenveTo.FloorPlanner.DataUtil.Tests
{
    public class FloorObjectDimensionTests
    {
        [Fact]
        public void FeetDotInchesIsParsedAndConvertedToPixelsAtTheZoom()
        {
            // "5.10" is 5 ft 10 in, which is 70 inches; the asserted 140 pixels equal 70 × 200 /
            // 100.
            var dimension = new FloorObjectDimension("5.10", 200);

            Assert.Equal(5, dimension.Feet);
            Assert.Equal(10, dimension.Inch);
            Assert.Equal(70f, dimension.TotalInches);
            Assert.Equal(140f, dimension.Pixel);
            Assert.Equal("5'10''", dimension.ToString());
            Assert.Equal("5.10", dimension.ToActualString());
        }

        [Fact]
        public void PixelsAndFeetConvertBack()
        {
            // Going back, 30 pixels at 50 give 30 × 100 / 50 = 60 inches, which is 5 feet. Below,
            // 2.5 feet is 30 inches.
            var dimension = new FloorObjectDimension(50) { Pixel = 30 };
            Assert.Equal(60f, dimension.TotalInches);
            Assert.Equal(5f, dimension.Dimension);

            Assert.Equal(30f, new FloorObjectDimension(2.5f, 100).TotalInches);
            Assert.Equal("7'0''", new FloorObjectDimension("7", 100).ToString());
        }
    }
}
