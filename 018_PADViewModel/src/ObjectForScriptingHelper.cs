using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace PADViewModel
{
    /// <summary>
    /// The object that the work-authorization page's scripts call as window.external: it hands their calls to the screen.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ObjectForScriptingHelper
    {
        private readonly IWorkAuthorizationWindow _window;

        public ObjectForScriptingHelper(IWorkAuthorizationWindow window)
        {
            _window = window;
        }

        public void OpenPopupForSignature(string s)
        {
            _window.OpenPopupForSignature(s);
        }

        public void GetWorkAuthorizationDetailsForReport(string waId, string type)
        {
            _window.GetWorkAuthorizationDetailsForReport(waId, type);
        }
    }
}
