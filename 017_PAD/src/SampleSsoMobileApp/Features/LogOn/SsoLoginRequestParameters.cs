namespace SampleSsoMobileApp.Features.LogOn
{
    /// <summary>
    /// A single sign-on request: the user's e-mail address and the identity provider's domain hint.
    /// </summary>
    public class SsoLoginRequestParameters
    {
        public string EmailAddress { get; set; }

        public string DomainHint { get; set; }
    }
}
