/*
 * Four user authentication methods, each holding the credentials for one AuthenticationAlgorithm
 * and the user name it reports. Every class pairs a public constructor with an internal one that
 * rebuilds the object from an XML element. A static IsRoot test on that element's name lets a
 * reader choose the matching class, and DoToXml writes the same element names that the XML
 * constructor reads back.
 */
using System;
using System.Xml.Linq;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class UserAuthenticationKerberos : UserAuthenticationMethod
	{
		public UserAuthenticationKerberos(string serviceTicket, string tgt = null, string user = null)
		{
			ServiceTicket = serviceTicket;
			Tgt = tgt;
			User = user;
		}

		internal static bool IsRoot(XElement elt) { return elt.Name == "Kerberos"; }
		/// <summary>
		/// A ServiceTicket child is required, because Element returns null when it is absent and
		/// .Value would then throw. TGT and Username may be missing; they default to an empty
		/// string, which is passed to EmptyAsNull.
		/// </summary>
		internal UserAuthenticationKerberos(XElement elt)
		{
			ServiceTicket = elt.Element("ServiceTicket").Value;
			Tgt = StringUtilities.EmptyAsNull(elt.XPathValue("TGT", ""));
			User = StringUtilities.EmptyAsNull(elt.XPathValue("Username", ""));
		}

		/// <summary>
		/// Username and TGT are written even when null, which produces empty elements. The XML
		/// constructor above reads these back through EmptyAsNull.
		/// </summary>
		protected override XElement DoToXml() { return new XElement("Kerberos", new XElement("Username", User), new XElement("ServiceTicket", ServiceTicket), new XElement("TGT", Tgt)); }

		internal string ServiceTicket { get; set; }
		internal string Tgt { get; set; }
		internal string User { get; set; }

		public override string UserName { get { return User; } }
		public override AuthenticationAlgorithm Algorithm { get { return AuthenticationAlgorithm.Kerberos; } }
	}

	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class UserAuthenticationOAuth : UserAuthenticationMethod
	{
		public UserAuthenticationOAuth(string user, string accessToken = null, string refreshToken = null)
		{
			User = user;
			AccessToken = accessToken;
			RefreshToken = refreshToken;
		}

		internal static bool IsRoot(XElement elt) { return elt.Name == "OAuth"; }
		/// <summary>
		/// Username and AccessToken must be present, or .Value throws. Only RefreshToken is
		/// optional.
		/// </summary>
		internal UserAuthenticationOAuth(XElement elt)
		{
			User = elt.Element("Username").Value;
			AccessToken = elt.Element("AccessToken").Value;
			RefreshToken = StringUtilities.EmptyAsNull(elt.XPathValue("RefreshToken", ""));
		}

		protected override XElement DoToXml() { return new XElement("OAuth", new XElement("Username", User), new XElement("AccessToken", AccessToken), new XElement("RefreshToken", RefreshToken)); }

		internal string User { get; set; }
		internal string AccessToken { get; set; }
		internal string RefreshToken { get; set; }

		public override string UserName { get { return User; } }
		public override AuthenticationAlgorithm Algorithm { get { return AuthenticationAlgorithm.OAuth; } }
	}

	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class UserAuthenticationSAML : UserAuthenticationMethod
	{
		/// <summary>
		/// Tabs, carriage returns and line feeds are removed from the assertion before it is
		/// stored; for example, "ab\r\ncd" (length 6) becomes "abcd" (length 4). The debug messages
		/// log the length before and after, counting a null assertion as 0.
		/// </summary>
		public UserAuthenticationSAML(string user, string assertion = null)
		{
			User = user;
			Debugging.DebugMessage("before trim Using assertion of length " + (assertion?.Length ?? 0) + " ");
			string ca = assertion == null ? null : System.Text.RegularExpressions.Regex.Replace(assertion, @"\t|\n|\r", "");
			Assertion = ca;
			Debugging.DebugMessage("after trim Using assertion of length " + (Assertion?.Length ?? 0) + " ");
		}

		internal static bool IsRoot(XElement elt) { return elt.Name == "SAML"; }
		/// <summary>
		/// Unlike the public constructor, this takes the Token text as it is, without removing tabs
		/// or line breaks.
		/// </summary>
		internal UserAuthenticationSAML(XElement elt)
		{
			User = elt.Element("Username").Value;
			Assertion = elt.Element("Token").Value;
		}

		protected override XElement DoToXml() { return new XElement("SAML", new XElement("Username", User), new XElement("Token", Assertion)); }

		internal string User { get; set; }
		internal string Assertion { get; set; }

		public override string UserName { get { return User; } }
		public override AuthenticationAlgorithm Algorithm { get { return AuthenticationAlgorithm.SAML; } }
	}

	[Serializable]
	[RequiresBackwardCompatibility(false)]
	public class IisWithWindowsAuthentication : UserAuthenticationMethod
	{
		public IisWithWindowsAuthentication(string user)
		{
			User = user;
		}

		internal static bool IsRoot(XElement elt) { return elt.Name == "IisWithWindowsAuthentication"; }
		internal IisWithWindowsAuthentication(XElement elt) { User = elt.Element("Username").Value; }
		protected override XElement DoToXml() { return new XElement("IisWithWindowsAuthentication", new XElement("Username", User)); }

		public override string UserName { get { return User; } }

		internal string User { get; set; }

		public override AuthenticationAlgorithm Algorithm { get { return AuthenticationAlgorithm.IisUsingWindowsAuthentication; } }
	}
}
