namespace SampleSsoMobileApp.Models
{
    /// <summary>
    /// The account of the application that a single sign-on chose (ILoginStateStore.SelectedAppAccount).
    /// </summary>
    public class ApplicationAccount
    {
    }
}
