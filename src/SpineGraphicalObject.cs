/// <summary>
/// A figure drawn by a Spine skeleton. The skeleton data is missing here, so the skeleton is a
/// blank one (no attachments until someone adds them).
/// </summary>
public class SpineGraphicalObject : TBGraphicalObject
{
	private Spine.Skeleton skeleton;

	public Spine.Skeleton GetSpineSkeleton()
	{
		if (skeleton == null)
		{
			skeleton = new Spine.Skeleton();
		}
		return skeleton;
	}
}
