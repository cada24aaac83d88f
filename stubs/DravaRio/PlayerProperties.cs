// Stand-in for DravaRio.PlayerProperties.KnownProperties (the DravaRio analytics SDK is not available here).
namespace DravaRio.PlayerProperties
{
	public enum KnownProperties
	{
		FacebookId,
		FirstName,
		LastName,
		Email
	}
}
