/*
 * Declares generic delegates that take one, two or three typed arguments and are used by
 * RunThread's Start overloads. Also declares the IUpdateStatus contract, which exposes
 * workflow-status and content-loading callbacks plus a loss-explorer reference.
 */
using System;
using System.Threading;

namespace PAD.DataAccessors
{
    public delegate void ParameterizedThreadStart<T>(T value);
    public delegate void ParameterizedThreadStart<T1, T2>(T1 param1, T2 param2);
    public delegate void ParameterizedThreadStart<T1, T2, T3>(T1 param1, T2 param2, T3 param3);
}

namespace PAD
{
    /// <summary>
    /// IUpdateStatus
    /// </summary>
    public interface IUpdateStatus
    {
        Action UpdateWorkflowStatus { get; set; }
        void OnUpdateWorkflowStatus();
        PAD.Loss.ucLossExplorer LossModule { get; set; }
        Action<string> LoadContentMethod { get; set; }
    }
}
