// Stand-in for the PlayHaven SDK's data types (namespace PlayHaven): plain records the manager's events carry.
namespace PlayHaven
{
	public delegate void DismissHandler( int requestId, DismissType dismissType );
	public delegate void ErrorHandler( int requestId, Error error );
	public delegate void RewardTriggerHandler( int requestId, Reward reward );

	// Why a content unit went away.
	public enum DismissType
	{
	}

	public enum PurchaseResolution
	{
		Cancel,
		Error
	}

	public class Error
	{
		public int code;
		public string description;

		public override string ToString()
		{
			return code + ": " + description;
		}
	}

	public class Reward
	{
		public string name;
		public int quantity;

		public override string ToString()
		{
			return name + " x" + quantity;
		}
	}

	public class Purchase
	{
		public string productIdentifier;
		public int quantity;
	}
}
