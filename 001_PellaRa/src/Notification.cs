/*
 * Serializable notification record whose string payload marshals as an ANSI C string pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRa
{
	[Serializable]
	public struct Notification 
	{
		public NotificationType type;
		
		[MarshalAs(UnmanagedType.LPStr)]
		public string payload;
		public uint date;
	}
}
