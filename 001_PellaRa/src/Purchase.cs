/*
 * Receipt wrapper holding one raw receipt string, marshaled as an ANSI pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRa
{
	[Serializable]
	public struct Purchase 
	{
		[MarshalAs(UnmanagedType.LPStr)]
		public string receiptData;
	}
}
