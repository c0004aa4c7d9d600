/*
 * Static FIFO of StoreResponse objects guarded by one lock, so enqueues and dequeues from
 * different threads never interleave. Responses leave in arrival order, one per DequeueResponse
 * call, for a caller to poll.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PellaRa {
internal class StoreResponseContainer {
	private static readonly object StoreResponseLock = new object ();
	private static Queue<StoreResponse> responseQueue = new Queue<StoreResponse>();

	public static void EnqueueResponse( StoreResponse storeResponse )
	{
		lock( StoreResponseLock )
		{
			// A null response is dropped and never queued.
			if( null != storeResponse )
			{
				responseQueue.Enqueue( storeResponse );
				Debug.Log( "PellaRaPlugin::StoreResponseContainer::Enqueued " + storeResponse.GetType().Name );
			}
		}
	}

	/// <summary>
	/// Returns false with a null out value when the queue is empty.
	/// </summary>
	public static bool DequeueResponse( out StoreResponse storeResponse )
	{
		storeResponse = null;

		lock( StoreResponseLock )
		{
			if( responseQueue.Count == 0 ) { return false; }

			storeResponse = responseQueue.Dequeue();
			Debug.Log( "PellaRaPlugin::StoreResponseContainer::Dequeued " + storeResponse.GetType().Name );
		}

		return true;
	}
}

}
