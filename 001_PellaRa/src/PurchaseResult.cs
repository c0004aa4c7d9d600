/*
 * Purchase outcome backed by int: zero means completed, one means not completed.
 */
namespace PellaRa
{
	public enum PurchaseResult : int
	{
		PurchaseCompleted = 0,
		PurchaseNotCompleted = 1
	}
}
