// Stand-in for the namespace Firebase.Database (Firebase Realtime Database SDK). The game only names it in a `using` line,
// so it holds one internal placeholder type that nothing uses.
namespace Firebase.Database
{
	internal static class FirebaseDatabaseNamespaceMarker
	{
	}
}
