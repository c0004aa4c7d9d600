/*
 * Event data that pairs a store status with the list of products returned for a virtual-goods
 * request.
 */
using System.Collections.Generic;

namespace PellaRa
{
	public class GetVirtualGoodsEventArgs : StoreEventArgs
	{
		public List<Product> virtualGoods;
		
		public GetVirtualGoodsEventArgs( List<Product> input, IgpStatus status ) : base( status )
		{
			virtualGoods = input;
		}
	}
}
