/// <summary>
/// A floating damage text taken from the pool; given back to it on Cleanup once its clip is
/// over.
/// </summary>
public class Damage
{
	public UnityEngine.GameObject textObject;
	public bool animationFinished;

	public void Cleanup()
	{
		if (textObject != null)
		{
			ObjectPoolManager.Instance.Destroy(PoolId.DamageText, textObject);
		}
		textObject = null;
	}
}
