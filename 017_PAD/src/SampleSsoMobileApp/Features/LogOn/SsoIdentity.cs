namespace SampleSsoMobileApp.Features.LogOn
{
    /// <summary>
    /// What a single sign-on gives back: the access token of the signed-in user.
    /// </summary>
    public class SsoIdentity
    {
        public string AccessToken { get; set; }
    }
}
