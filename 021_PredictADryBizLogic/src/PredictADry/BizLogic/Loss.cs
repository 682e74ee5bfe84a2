namespace PredictADry.BizLogic
{
    /// <summary>
    /// A loss (a damage job) that the workflow screens (ILoss) work on; its data members come with the loss screens.
    /// </summary>
    public class Loss
    {
    }
}
