/*
 * Status codes that every StoreEventArgs carries, with zero meaning success.
 */
namespace PellaRa
{
	public enum IgpStatus 
    {
		Success = 0,
		Failure = 1,
		Offline = 2,
		OperationInProgress = 3,
		OperationAborted = 4,
		InvalidParameter = 5,
		InternalError = 6,
		AuthenticationFailed = 7,
		CertError = 8
	};
}
