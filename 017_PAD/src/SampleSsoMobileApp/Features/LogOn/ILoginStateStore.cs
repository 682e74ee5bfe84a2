namespace SampleSsoMobileApp.Features.LogOn
{
    /// <summary>
    /// Login state repository
    /// </summary>
    public interface ILoginStateStore
    {
        /// <summary>
        /// Id token and user claims
        /// </summary>
        SsoIdentity SsoIdentity { get; set; }

        /// <summary>
        /// Azure b2c primary account.
        /// </summary>
        SampleSsoMobileApp.Models.ApplicationAccount SelectedAppAccount { get; set; }

        /// <summary>
        /// Dash jwt access token token
        /// </summary>
        string DashJwtAccessToken { get; set; }
    }
}
