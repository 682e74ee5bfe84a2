namespace PredictADry.BizLogic
{
    /// <summary>
    /// The result of a job that gives two values, such as a download: the ids downloaded and the errors met.
    /// </summary>
    public class ReturnMessage<T1, T2> : ReturnMessage<T1>
    {
        public T2 ReturnValue2 { get; set; }
    }
}
