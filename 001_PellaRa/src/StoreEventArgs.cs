/*
 * Base event data holding the status code shared by all store event subclasses.
 */
using System;

namespace PellaRa
{
	public class StoreEventArgs : EventArgs
	{
		public IgpStatus igpStatus;
		
		public StoreEventArgs( IgpStatus status )
		{ 
			igpStatus = status;
		}
		
		/// <summary>
		/// A plain cast, so a type argument that does not match the instance's actual type throws
		/// InvalidCastException.
		/// </summary>
		public TResult UpCast<TResult>() where TResult : StoreEventArgs
		{
			return (TResult)this;
		}
	}
}
