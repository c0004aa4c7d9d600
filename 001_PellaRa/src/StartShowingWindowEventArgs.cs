/*
 * Event data carrying texture width and height as public fields, with no constructor declared.
 */
using System;

namespace PellaRa
{
	public class StartShowingWindowEventArgs : EventArgs
	{
		public uint textureWidth;
		public uint textureHeight;
	}
}
