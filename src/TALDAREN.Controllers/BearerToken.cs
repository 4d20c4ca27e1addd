/*
 * Maps a JSON bearer-token response onto properties by its field names, and reports whether the
 * token can still be used.
 */
using System;
using Newtonsoft.Json;

namespace TALDAREN.Controllers
{
	public class BearerToken
	{
		/// <summary>
		/// Needs a non-blank access token and an expiry after the local current time, so a default
		/// instance is never valid.
		/// </summary>
		public bool IsValid => !string.IsNullOrWhiteSpace(AccessToken) && Expires > DateTime.Now;

		[JsonProperty("access_token")]
		public string AccessToken { get; set; } = string.Empty;

		[JsonProperty("token_type")]
		public string TokenType { get; set; } = string.Empty;

		[JsonProperty("expires_in")]
		public int ExpiresIn { get; set; } = int.MinValue;

		[JsonProperty("userName")]
		public string UserName { get; set; } = string.Empty;

		[JsonProperty(".issued")]
		public DateTime Issued { get; set; } = DateTime.MinValue;

		[JsonProperty(".expires")]
		public DateTime Expires { get; set; } = DateTime.MinValue;
	}
}
