using System.Collections.Generic;
using PADViewModel.WorkFlow;
using Xunit;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The steps of a loss's workflow as the home window walks them.
    /// </summary>
    public class WorkflowSelectorTests
    {
        [Fact]
        public void PickingAStepRaisesCurrentStepBeforeTheStepsBesideIt()
        {
            WorkflowSelector selector = new WorkflowSelector(null, null, null);
            foreach (string link in new[] { "WORKAUTHORIZATION", "DATES", "FLOORPLANNER" })
                selector.WorkflowSteps.Add(new WorkFlowElement { WFName = link, WFLink = link });
            List<string> raised = new List<string>();
            selector.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            selector.CurrentStep = selector.WorkflowSteps[1];

            // The home window opens a step on CurrentStep and forgets on the next event that its own opening set it.
            Assert.Equal("CurrentStep", raised[0]);
            Assert.Equal("WORKAUTHORIZATION", selector.PreviousStep.WFLink);
            Assert.Equal("FLOORPLANNER", selector.NextStep.WFLink);
        }
    }
}
