/*
 * Stores event data together with a handler, so the event can be raised later by calling
 * HandleResponse.
 */
namespace PellaRa {
public class StoreResponse {
	public delegate void RaiseStoreEventDelegate( object sender, StoreEventArgs eventArgs );

	private StoreEventArgs eventArgs;

	public StoreResponse( StoreEventArgs args, RaiseStoreEventDelegate responseHandler )
	{
		eventArgs = args;
		ResponseHandler += responseHandler;
	}

	/// <summary>
	/// Starting from an empty delegate lets HandleResponse raise the event without a null check,
	/// even when the constructor was passed null.
	/// </summary>
	public event RaiseStoreEventDelegate ResponseHandler = delegate( object sender, StoreEventArgs args ) { };

	public void HandleResponse()
	{
		ResponseHandler( this, eventArgs );
	}
}

}
