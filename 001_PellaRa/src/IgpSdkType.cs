/*
 * Lists the engine or graphics targets the SDK distinguishes, each with an explicit integer value.
 */
namespace PellaRa
{
	public enum IgpSdkType
	{		
		SDKType_DirectX8 = 0,
	    SDKType_DirectX9 = 1,
		SDKType_Unity = 2
	};
}
