namespace PADViewModel
{
    /// <summary>
    /// The work-authorization screen as its page's scripts reach it (through ObjectForScriptingHelper).
    /// </summary>
    public interface IWorkAuthorizationWindow
    {
        /// <summary>
        /// Opens the signature pad for a signature link of the page ("signature typeærelationæsaved signature").
        /// </summary>
        void OpenPopupForSignature(string s);

        /// <summary>
        /// Shows the template of this id, filled in for the loss.
        /// </summary>
        void GetWorkAuthorizationDetailsForReport(string waId, string type);
    }
}
