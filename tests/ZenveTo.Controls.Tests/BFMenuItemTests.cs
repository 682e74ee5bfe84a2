using System.Windows.Forms;
using ZenveTo.Controls;
using Xunit;

namespace ZenveTo.Controls.Tests
{
    public class BFMenuItemTests
    {
        [Fact]
        public void TypedValueAndTagTravelWithTheItem()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add(new BFMenuItem<int, string>("Edit", 3, "door"));

            var item = (BFMenuItem<int, string>)menu.Items[0];
            Assert.Equal(3, item.Value);
            Assert.Equal("door", item.Tag);
            Assert.Null(((ToolStripItem)item).Tag);
            Assert.Equal("Edit", item.ToString());
        }
    }
}
