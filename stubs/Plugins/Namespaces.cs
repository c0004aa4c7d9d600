// Stand-in for two outside libraries the game imports but never uses (P31RestKit, BFSerializedObjects): a namespace needs one type to exist.
namespace P31RestKit
{
	internal class Marker
	{
	}
}

namespace BFSerializedObjects
{
	internal class Marker
	{
	}
}
