/*
 * Exception type with the usual message and inner-exception constructors plus one that formats its
 * message; its serialization constructor and GetObjectData only defer to Exception, as the type
 * adds no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Lorsalia.CloudConnect.Utilities
{
	///<summary>
	///      Many singleton objects are locked, and cannot be modified.
	///</summary>
	[Serializable]
	[Lorsalia.Utilities.Generic.RequiresBackwardCompatibility]
	public class ObjectLockedException : Exception
	{
// Ignore the missing documentation warning for the default constructor
#pragma warning disable 1591

		public ObjectLockedException()
		{
		}

		public ObjectLockedException(string message) : base(message)
		{
		}
		
		/// <summary>
		/// The message comes from string.Format, so braces in format must be valid placeholders; a
		/// lone string argument binds to the plain message constructor instead.
		/// </summary>
		public ObjectLockedException(string format, params object[] args) :
			base(string.Format(format, args))
		{
		}

		public ObjectLockedException(string message, Exception innerException) : base(
			message, innerException)
		{
		}

		protected ObjectLockedException(SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info,
			StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
	}
}
