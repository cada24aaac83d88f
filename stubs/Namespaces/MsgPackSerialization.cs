// Stand-in for the namespace MsgPack.Serialization (MsgPack-CLI serialization). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace MsgPack.Serialization
{
	internal static class MsgPackSerializationNamespaceMarker
	{
	}
}
