/// <summary>
/// The kinds of object kept by ObjectPoolManager.
/// </summary>
public enum PoolId
{
	DamageText
}
