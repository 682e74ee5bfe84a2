/*
 * Clicks a typed menu item in code and checks that a handler casting the sender back to its
 * generic type reads the value and tag given to the constructor.
 */
using ZenveTo.Controls;
using Xunit;

namespace ZenveTo.Controls.Tests
{
    public class BFMenuItemTests
    {
        [Fact]
        public void ClickedItemHandsItsTypedValueAndTagToTheHandler()
        {
            var item = new BFMenuItem<int, string>("Edit", 3, "door");
            int value = 0;
            string tag = null;
            // As the floor planner's handlers do: the sender is the typed item.
            item.Click += (sender, e) =>
            {
                var clicked = (BFMenuItem<int, string>)sender;
                value = clicked.Value;
                tag = clicked.Tag;
            };
            item.PerformClick();

            Assert.Equal(3, value);
            Assert.Equal("door", tag);
        }
    }
}
