/*
 * Space entry recording an error's time, message, host and file, whose PersistNever property
 * returns false.
 */
using System;
using GigaSpaces.Core.Metadata;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[SpaceClass]
	public class MirrorNonrecoverableError
	{
		[SpaceID]
		public string Id { get; set; }

		[SpacePersist]
		public bool PersistNever {
			get { return false; }
		}

		public DateTime? ErrorTime { get; set; }

		public string Message { get; set; }

		public string Host { get; set; }

		public string File { get; set; }
	}
}
