// Stand-in for LeanTween's LeanTweenType (the LeanTween tweening library is not available here): the easings used.
public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInOutQuad,
	easeInOutCubic
}
