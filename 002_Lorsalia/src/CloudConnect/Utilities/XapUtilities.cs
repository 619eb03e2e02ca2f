using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using GigaSpaces.Core;
using GigaSpaces.Core.Metadata;
using Lorsalia.Utilities.Generic;
using Microsoft.Win32;

namespace Lorsalia.CloudConnect.Utilities
{
	/// <summary>
	/// Space URLs, the XAP installation check, and the id/routing/version members of space classes,
	/// found through their [SpaceID], [SpaceRouting] and [SpaceVersion] attributes.
	/// </summary>
	public static class XapUtilities
	{
		/// <summary>
		/// The default space (DEFAULT_SPACE_NAME) found by multicast lookup in the default groups.
		/// </summary>
		public static string CreateUrl()
		{
			return CreateUrl(null, null);
		}

		/// <summary>
		/// gridName is the lookup group of the grid; locators is a comma separated host[:port] list.
		/// Either may be blank.
		/// </summary>
		public static string CreateUrl(string gridName, string locators)
		{
			var url = "jini://*/*/" + CloudConnectDefaultSettings.DEFAULT_SPACE_NAME;
			var sep = "?";
			if (!string.IsNullOrWhiteSpace(gridName))
			{
				url += sep + "groups=" + gridName;
				sep = "&";
			}
			if (!string.IsNullOrWhiteSpace(locators))
			{
				url += sep + "locators=" + locators;
			}
			return url;
		}

		/// <summary>
		/// On Windows XAP.NET registers each installed version under SOFTWARE\GigaSpaces\XAP.NET: the
		/// version this program was built for (XAP_64_REGISTRY_PATH) must be one of them.
		/// </summary>
		public static void VerifyXapVersion()
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			{
				return;
			}
			using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
			using (var key = hklm.OpenSubKey(CloudConnectDefaultSettings.XAP_64_REGISTRY_PATH))
			{
				if (key != null)
				{
					return;
				}
				using (var xapKey = hklm.OpenSubKey(@"SOFTWARE\GigaSpaces\XAP.NET"))
				{
					var installed = xapKey?.GetSubKeyNames() ?? new string[0];
					Debugging.AlwaysAssertNoStack(CloudConnectUtilitiesException.XAPDoesNotAppearToBeInstalled, installed.Any());
					throw new TranslationException(TranslatableMessage.Create(CloudConnectUtilitiesException.ProgramWasCompiledWithXAPAndYetXAPVersionsIsareInstalled,
						CloudConnectDefaultSettings.XAP_64_UNINITIALIZED_GRID_NAME, installed.CslString()));
				}
			}
		}

		static MemberInfo FindMember(Type type, Type attribute, bool mustExist)
		{
			var member = ReflectionUtilities.MembersWithAttribute(type, attribute).FirstOrDefault();
			Debugging.AlwaysAssert(CloudConnectUtilitiesError.CannotIdentifyPropertyFor, member != null || !mustExist, attribute.Name, type.Name);
			return member;
		}

		static object GetValue(MemberInfo member, object obj)
		{
			return member is PropertyInfo pi ? pi.GetValue(obj) : ((FieldInfo)member)?.GetValue(obj);
		}

		public static MemberInfo SpaceIdProperty(object obj, bool mustExist)
		{
			return FindMember(obj.GetType(), typeof(SpaceIDAttribute), mustExist);
		}

		public static string SpaceIdPropertyName(Type type, bool mustExist)
		{
			return FindMember(type, typeof(SpaceIDAttribute), mustExist)?.Name;
		}

		public static string SpaceIdPropertyName(object obj, bool mustExist)
		{
			return SpaceIdPropertyName(obj.GetType(), mustExist);
		}

		public static object SpaceIdValue(object obj, bool mustExist)
		{
			return GetValue(SpaceIdProperty(obj, mustExist), obj);
		}

		/// <summary>
		/// A class without [SpaceRouting] is routed by its id, so the id member is returned then.
		/// </summary>
		public static MemberInfo SpaceRoutingProperty(object obj, bool mustExist)
		{
			return FindMember(obj.GetType(), typeof(SpaceRoutingAttribute), false) ?? SpaceIdProperty(obj, mustExist);
		}

		public static string SpaceVersionPropertyName(Type type, bool mustExist)
		{
			return FindMember(type, typeof(SpaceVersionAttribute), mustExist)?.Name;
		}

		public static int SpaceVersionValue(object obj, bool mustExist)
		{
			var member = FindMember(obj.GetType(), typeof(SpaceVersionAttribute), mustExist);
			var value = GetValue(member, obj);
			if (value is int v)
			{
				return v;
			}
			throw new TranslationException(TranslatableMessage.Create<object>(CloudConnectUtilitiesException.UnknownSpaceVersionDataType, value?.GetType()));
		}

		/// <summary>
		/// Turns a SQL "like" pattern into the whole-value regular expression that "rlike" takes:
		/// % matches any text, _ any one character, every other character itself.
		/// </summary>
		public static string ToXapLike(this string like)
		{
			return string.Concat(like.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString())));
		}
	}
}
