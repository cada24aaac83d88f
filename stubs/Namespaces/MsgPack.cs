// Stand-in for the namespace MsgPack (MsgPack-CLI). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace MsgPack
{
	internal static class MsgPackNamespaceMarker
	{
	}
}
