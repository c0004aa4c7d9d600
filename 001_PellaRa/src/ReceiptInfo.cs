/*
 * Receipt detail record holding a numeric order id, the product SKU as an ANSI string, and an
 * unsigned transaction date.
 */
using System;
using System.Runtime.InteropServices;

namespace PellaRa
{
	[Serializable]
	public struct ReceiptInfo 
	{
		public int orderId;
		
		[MarshalAs(UnmanagedType.LPStr)]
		public string sku;
		
		public uint transactionDate;
	}
}
