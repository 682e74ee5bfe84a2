using Newtonsoft.Json;

namespace TORRERIO.IdentityServices.ClientSdk.Model
{
    /// <summary>
    /// The federated identity provider of a domain: the domain hint of its sign-in page.
    /// </summary>
    public class FederatedIdentityProviderResult
    {
        [JsonProperty("azureB2CDomainHint")]
        public string AzureB2CDomainHint { get; set; }
    }

    /// <summary>
    /// The application's user linked to a single sign-on identity.
    /// </summary>
    public class LinkedUserResult
    {
        [JsonProperty("user")]
        public LinkedUser User { get; set; }
    }

    /// <summary>
    /// A user of the application: the locations are the primary account and the franchise, LocationList the franchises.
    /// </summary>
    public class LinkedUser
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("primaryLocationId")]
        public string PrimaryLocationId { get; set; }

        [JsonProperty("secondaryLocationId")]
        public string SecondaryLocationId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("locationList")]
        public string LocationList { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
