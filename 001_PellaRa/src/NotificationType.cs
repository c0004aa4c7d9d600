/*
 * Notification kinds, backed by int, separating refunds from chargebacks.
 */
namespace PellaRa
{
	public enum NotificationType : int {
		Refund = 0,
		ChargeBack = 1
	}
}
