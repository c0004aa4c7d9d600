/*
 * Serializable product description whose string fields all marshal as ANSI C string pointers, so
 * it can cross into native code. Its price is kept both as a number and as preformatted text.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRa
{
	[Serializable]
	public struct Product 
	{
		[MarshalAs(UnmanagedType.LPStr)]
		public string title;
		
		public VirtualGoodType type;
		
		[MarshalAs(UnmanagedType.LPStr)]
		public string sku;

		[MarshalAs(UnmanagedType.LPStr)]
		public string shortDescription; 

		public double price;

		[MarshalAs(UnmanagedType.LPStr)]
		public string currencyCode;

		[MarshalAs(UnmanagedType.LPStr)]
		public string formattedPrice;
	}
}
