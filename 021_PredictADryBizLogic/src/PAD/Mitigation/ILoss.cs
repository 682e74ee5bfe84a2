using System;

namespace PAD.Mitigation
{
    /// <summary>
    /// How a message that a screen raises is to be shown by the host window; the screens use each of these names.
    /// </summary>
    public enum MessageSensitivity
    {
        ALERT,
        Alert,
        CANCEL,
        CallwithMessage,
        Cancelable,
        CannotCancel,
        Cautionary,
        CloseWindow,
        Confirmation,
        Critical,
        DataValidation,
        ERROR,
        Error,
        Failure,
        High,
        INFO,
        INFORM,
        INFORMATION,
        Info,
        InfoAlert,
        Information,
        Informational,
        LOW,
        Low,
        Medium,
        MiniAlert,
        Moderate,
        NonSatisfactory,
        NotSensitive,
        OK,
        SUCCESS,
        Satisfactory,
        Success,
        UserInfo,
        WARN,
        WARNING,
        Warning
    }

    /// <summary>
    /// Hands a message of a screen to the host window.
    /// </summary>
    public delegate void InvokeMessageDelegate(string message, MessageSensitivity sensitivity);

    /// <summary>
    /// A screen of the mitigation workflow that works on one loss: the host window gives it the loss and shows the
    /// messages it raises.
    /// </summary>
    public interface ILoss
    {
        PredictADry.BizLogic.Loss Loss { get; set; }

        event InvokeMessageDelegate InvokeMessage;

        Action<PredictADry.BizLogic.Services.LicenceOptions, bool> LicenceException { get; set; }
    }
}
