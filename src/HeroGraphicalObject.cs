/// <summary>
/// One of the hero's skeletons (weapons are attachments of its "GUN" slot).
/// </summary>
public class HeroGraphicalObject : SpineGraphicalObject
{
}
