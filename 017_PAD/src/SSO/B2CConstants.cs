/*
 * Reads the single sign-on settings from the program's appSettings each time a property is read,
 * so a missing key counts as an empty string. It also builds the B2C authority addresses from
 * those settings. B2CAuthenticationService reads ClientID, RedirectUri, Scopes and the federated
 * authority when it first builds its client application.
 */
using System.Configuration;

namespace PAD.SSO
{
    /// <summary>
    /// The Azure AD B2C application of the single sign-on, from the program's configuration (appSettings B2C...).
    /// </summary>
    public static class B2CConstants
    {
        public static string ClientID { get { return Setting("B2CClientId"); } }

        public static string Tenant { get { return Setting("B2CTenant"); } }

        public static string AzureAdB2CHostname { get { return Setting("B2CHostname"); } }

        public static string RedirectUri { get { return Setting("B2CRedirectUri"); } }

        public static string LocalB2CAccountSignUpSignInPolicy { get { return Setting("B2CLocalSignUpSignInPolicy"); } }

        public static string FederatedAccountSignUpSignInPolicy { get { return Setting("B2CFederatedSignUpSignInPolicy"); } }

        /// <summary>
        /// Splits on spaces and commas and drops empty entries, so "read, write" gives the two
        /// scopes "read" and "write", and an unset key gives none.
        /// </summary>
        public static string[] Scopes { get { return Setting("B2CScopes").Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries); } }

        public static string LocalB2CSignUpSignInAuthority
        {
            get { return string.Format("https://{0}/tfp/{1}/{2}", AzureAdB2CHostname, Tenant, LocalB2CAccountSignUpSignInPolicy); }
        }

        public static string FederatedSignUpSignInAuthority
        {
            get { return string.Format("https://{0}/tfp/{1}/{2}", AzureAdB2CHostname, Tenant, FederatedAccountSignUpSignInPolicy); }
        }

        private static string Setting(string name)
        {
            // A missing key becomes an empty string, so callers such as Scopes never split null.
            return ConfigurationManager.AppSettings[name] ?? string.Empty;
        }
    }

    /// <summary>
    /// The address of the token-exchange service (appSettings TokenExchangeServiceUrl).
    /// </summary>
    public static class TokenExchangeServiceConstants
    {
        public static string ServiceUrl { get { return ConfigurationManager.AppSettings["TokenExchangeServiceUrl"] ?? string.Empty; } }
    }
}
