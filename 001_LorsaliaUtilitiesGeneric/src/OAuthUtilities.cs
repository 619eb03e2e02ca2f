using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Static helpers that talk to an OAuth token endpoint with form-encoded POSTs and read values
	/// out of the JSON response or a JWT payload.
	/// </summary>
	public static class OAuthUtilities
	{
		internal const String c_jwtType_AccessToken = "access_token";
		internal const String c_jwtType_RefreshToken = "refresh_token";
		/// <summary>
		/// Given a Base64 string of a Json, returns the specified name as a string
		/// Example:
		/// a_access_token = OAuthUtilities.ValueFromBase64Json(access_token, jwtType_AccessToken);
		/// To get:
		/// a_access_token.jti = OAuthUtilities.ValueFromBase64Json(a_access_token, "jti");
		/// </summary>
		/// <param name="base64Json"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static String ValueFromBase64Json(String base64Json, String name)
		{
			// Convert from base64 URL to valid base64
			string s = base64Json.Replace('_', '/').Replace('-', '+');
			// Base64url drops the trailing '=' padding, so it is restored to make the length a
			// multiple of 4. For example, a 22-char segment gets "==" (24) and a 23-char one gets
			// "=". A remainder of 0 needs nothing.
			switch (s.Length % 4)
			{
				case 2: s += "=="; break;
				case 3: s += "="; break;
			}

			// Throws FormatException if the text is not valid base64, and JObject.Parse throws if
			// the payload is not a JSON object.
			byte[] data = Convert.FromBase64String(s);
			string decodedString = Encoding.UTF8.GetString(data);
			JObject accessTokenObj = JObject.Parse(decodedString);
			JToken value = accessTokenObj[name];
			// A missing name returns null rather than throwing, so callers must handle null.
			// Nested objects and arrays come back as their JSON text.
			if (value == null)
			{
				Debugging.DebugMessage("Could not find claim '" + name + "' in access token: " + decodedString);
				return null;
			}
			else
			{
				return value.ToString();
			}
		}
		public static String ClaimFromJwtToken(String token, String claim)
		{
			// A JWT is header.payload.signature. The claims sit in the second segment, so only
			// index 1 is decoded.
			string[] tokenParts = token.Split('.');
			DebuggingNoTranslate.AlwaysAssertArg(tokenParts.Length > 1, "OAuth token must have at least 2 parts");
			return ValueFromBase64Json(tokenParts[1], claim);
		}

		/// <summary>
		/// Sends a GET for the authorization-code request and returns the response body as text.
		/// The values are concatenated without URL encoding, so they must already be URL-safe.
		/// clientId is also sent as the resource.
		/// </summary>
		public static String StartLogin(String endpoint, string clientId, string state)
		{
			string tokenUriToGetCode = endpoint + "?" +
				"client_id=" + clientId +
				"&response_type=code" +
				"&response_mode=query" +
				"&resource=" + clientId +
				"&state=" + state;
			String ret = null;
			using (WebClient client = new WebClient())
			{
				ret = client.DownloadString(tokenUriToGetCode);
			}
			return ret;
		}

		/// <summary>
		/// Password grant. Returns true only when the response has both a non-empty access token
		/// and refresh token. Missing fields leave the out value null. An HTTP error status makes
		/// WebClient throw WebException instead of returning false.
		/// </summary>
		public static bool GetAccessTokenByUserPassword(String endpoint, string clientId, string clientSecret, string username, string password, out string accessToken, out string refreshToken)
		{
			// Param descriptions: https://docs.microsoft.com/en-us/azure/active-directory/develop/v1-oauth2-client-creds-grant-flow
			System.Collections.Specialized.NameValueCollection reqparm = new System.Collections.Specialized.NameValueCollection();
			reqparm.Add("client_id", clientId);
			reqparm.Add("grant_type", "password");
			reqparm.Add("username", username);
			reqparm.Add("password", password);
			reqparm.Add("resource", clientId);
			reqparm.Add("client_secret", clientSecret);
			string tokenResponse = null;
			using (WebClient wclient = new WebClient())
			{
				byte[] responsebytes = wclient.UploadValues(
					endpoint, // Access token endpoint
					 "POST", // Request type
					 reqparm
					 );
				tokenResponse = wclient.Encoding.GetString(responsebytes);
			}
			
			JObject tokenResponseObj = JObject.Parse(tokenResponse);
			accessToken = tokenResponseObj[c_jwtType_AccessToken] == null ? null : tokenResponseObj[c_jwtType_AccessToken].ToString();
			refreshToken = tokenResponseObj[c_jwtType_RefreshToken] == null ? null : tokenResponseObj[c_jwtType_RefreshToken].ToString();
			return (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(refreshToken));
		}

		/// <summary>
		/// Exchanges an authorization code for tokens, with the same success rule as the password
		/// grant.
		/// </summary>
		public static bool GetAccessTokenByAuthorizationCode(String endpoint, string clientId, string clientSecret, string authorizationCode, string redirectUri, out string accessToken, out string refreshToken)
		{
			// Param descriptions: https://docs.microsoft.com/en-us/azure/active-directory/develop/v1-oauth2-client-creds-grant-flow
			System.Collections.Specialized.NameValueCollection reqparm = new System.Collections.Specialized.NameValueCollection();
			reqparm.Add("client_id", clientId);
			reqparm.Add("grant_type", "authorization_code");
			reqparm.Add("code", authorizationCode);
			reqparm.Add("resource", clientId);
			reqparm.Add("client_secret", clientSecret);
			reqparm.Add("redirect_uri", redirectUri);
			string tokenResponse = null;
			using (WebClient wclient = new WebClient())
			{
				byte[] responsebytes = wclient.UploadValues(
					endpoint, // Access token endpoint
					 "POST", // Request type
					 reqparm
					 );
				tokenResponse = wclient.Encoding.GetString(responsebytes);
			}

			JObject tokenResponseObj = JObject.Parse(tokenResponse);
			accessToken = tokenResponseObj[c_jwtType_AccessToken] == null ? null : tokenResponseObj[c_jwtType_AccessToken].ToString();
			refreshToken = tokenResponseObj[c_jwtType_RefreshToken] == null ? null : tokenResponseObj[c_jwtType_RefreshToken].ToString();
			return (!String.IsNullOrEmpty(accessToken) && !String.IsNullOrEmpty(refreshToken));
		}

		/// <summary>
		/// Refresh grant, sent without a resource. Returns false if either new token is missing,
		/// even when the other one arrived. Both outs are still assigned.
		/// </summary>
		public static bool RefreshToken(String uri, string clientId, string clientSecret, string refreshToken, out String newAccessToken, out String newRefreshToken)
		{
			System.Collections.Specialized.NameValueCollection reqparm = new System.Collections.Specialized.NameValueCollection();
			reqparm.Add("client_id", clientId);
			reqparm.Add("grant_type", c_jwtType_RefreshToken);
			reqparm.Add("client_secret", clientSecret);
			reqparm.Add(c_jwtType_RefreshToken, refreshToken);

			string tokenResponse = null;
			using (WebClient wclient = new WebClient())
			{
				byte[] responsebytes = wclient.UploadValues(
					uri, // Access token endpoint
					 "POST", // Request type
					 reqparm
					 );
				tokenResponse = wclient.Encoding.GetString(responsebytes);
			}
			JObject tokenResponseObj = JObject.Parse(tokenResponse);
			newAccessToken = tokenResponseObj[c_jwtType_AccessToken] == null ? null : tokenResponseObj[c_jwtType_AccessToken].ToString();
			newRefreshToken = tokenResponseObj[c_jwtType_RefreshToken] == null ? null : tokenResponseObj[c_jwtType_RefreshToken].ToString();
			return (!String.IsNullOrEmpty(newAccessToken) && !String.IsNullOrEmpty(newRefreshToken));
		}
	}
}
