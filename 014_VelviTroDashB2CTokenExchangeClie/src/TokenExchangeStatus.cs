namespace VelviTro.Dash.B2C.TokenExchange.ClientSdk {
	using System = global::System;

	/// <summary>Outcome of a token exchange, as the service reports it in <see cref="TokenExchangeResult.Status"/>.</summary>
	public enum TokenExchangeStatus {
		
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "success")]
		Success = 0,
		
		[global::System.Runtime.Serialization.EnumMemberAttribute(Value = "ssoServiceUncategorizedFailure")]
		SsoServiceUncategorizedFailure = 1,
	
	}

}
