/*
 * Declares the JSON data contracts for a token-exchange client, which Newtonsoft.Json serializes
 * and deserializes. None of the types call one another. LinkEnterpriseAccountRequest carries a
 * company id, login and password, and LinkEnterpriseAccountResult reports the outcome as a status.
 * TokenExchangeRequest names an account and an app instance by two Guids, and TokenExchangeResult
 * returns an access token and a status. EnterpriseAppAccount holds those same two Guids under the
 * same JSON names, alongside descriptive names and numeric ids.
 */
namespace VelviTro.Dash.B2C.TokenExchange.ClientSdk {
	using System = global::System;

	/// <summary>
	/// Guid, int and long members are marked DisallowNull. JSON may omit them, and they then keep
	/// Guid.Empty or 0, but an explicit null makes the read throw JsonSerializationException.
	/// String members use Required.Default, so they accept null or absence and stay null.
	/// NullValueHandling.Ignore leaves null strings out of written JSON.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public class EnterpriseAppAccount {
		[global::Newtonsoft.Json.JsonPropertyAttribute("appInstanceId", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public global::System.Guid AppInstanceId { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("appInstanceName", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string AppInstanceName { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("appAccountId", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public global::System.Guid AppAccountId { get; set; }
		
		/// <summary>
		/// This id is an int while the other numeric ids are long, so a JSON number above
		/// 2147483647 fails to convert here.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("dashSystemID", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public int DashSystemID { get; set; }
		
		/// <summary>
		/// The JSON name ends in "ID", but LinkEnterpriseAccountRequest writes its company id as
		/// "providerDashCompanyId". Newtonsoft writes names exactly as given and falls back to a
		/// case-insensitive match only when reading.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("providerDashCompanyID", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ProviderDashCompanyID { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("loginID", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string LoginID { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("franchisorID", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public long FranchisorID { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("franchisorName", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string FranchisorName { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("providerID", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public long ProviderID { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("providerName", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ProviderName { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("locationID", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public long LocationID { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("locationName", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string LocationName { get; set; }
	
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public class LinkEnterpriseAccountResult {
		/// <summary>
		/// StringEnumConverter writes the EnumMember text, so FailedIdentityAlreadyLinkedToApp goes
		/// out as "failedIdentityAlreadyLinkedToApp", and it reads those strings back. If "status"
		/// is absent, the property keeps the enum default 0, which is Success.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("status", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
		public LinkEnterpriseAccountStatus Status { get; set; }
	
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public class LinkEnterpriseAccountRequest {
		/// <summary>
		/// Each member is a string with NullValueHandling.Ignore, so unset fields are omitted. A
		/// request with only LoginID set serializes as a single "loginID" property.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("providerDashCompanyId", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string ProviderDashCompanyId { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("loginID", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string LoginID { get; set; }
		
		/// <summary>
		/// The password travels as plain text in the JSON body, and the serializer adds no handling
		/// for it.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("password", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string Password { get; set; }
	
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public class TokenExchangeResult {
		/// <summary>
		/// The token may be absent or null in the response, and the property is then null. Callers
		/// should check Status before using it.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("dashAccessToken", Required = global::Newtonsoft.Json.Required.Default, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public string DashAccessToken { get; set; }
		
		/// <summary>
		/// This uses the same string conversion as the link result. The values depend on
		/// TokenExchangeStatus, whose EnumMember names control the wire text.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("status", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
		public TokenExchangeStatus Status { get; set; }
	
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public class TokenExchangeRequest {
		/// <summary>
		/// Both Guids are value types, so they are always written even when unset, going out as
		/// Guid.Empty. On read, a missing id leaves Guid.Empty, and an explicit null throws.
		/// </summary>
		[global::Newtonsoft.Json.JsonPropertyAttribute("appAccountId", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public global::System.Guid AppAccountId { get; set; }
		
		[global::Newtonsoft.Json.JsonPropertyAttribute("appInstanceId", Required = global::Newtonsoft.Json.Required.DisallowNull, NullValueHandling = global::Newtonsoft.Json.NullValueHandling.Ignore)]
		public global::System.Guid AppInstanceId { get; set; }
	
	}

	/// <summary>
	/// The explicit values 0 to 3 fix each member's number, and 0 is the default an absent status
	/// falls back to. StringEnumConverter also accepts these integers on read by default.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.4.3.0 (Newtonsoft.Json v12.0.0.0)")]
	public enum LinkEnterpriseAccountStatus {
		
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "success")]
		Success = 0,
		
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "invalidCredentials")]
		InvalidCredentials = 1,
		
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "failedIdentityAlreadyLinkedToApp")]
		FailedIdentityAlreadyLinkedToApp = 2,
		
		/// <summary>
		/// A status string that matches no EnumMember value or member name makes the converter
		/// throw JsonSerializationException, so a new server-side status needs a matching member
		/// here.
		/// </summary>
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "ssoServiceUncategorizedFailure")]
		SsoServiceUncategorizedFailure = 3,
	
	}

}
