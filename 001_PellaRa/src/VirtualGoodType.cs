/*
 * Virtual-good categories, with All at zero alongside the consumable and non-consumable kinds.
 */
namespace PellaRa
{
	public enum VirtualGoodType 
	{
		All = 0,
		Consumable = 1,
		NonConsumable = 2
	}
}
