using UnityEngine.EventSystems;

/// <summary>
/// Receives the drags started on gem cells.
/// </summary>
public interface GemTouchDelegate
{
	void OnBeginDrag(PointerEventData eventData, GemCell sender);
	void OnDrag(PointerEventData eventData, GemCell sender);
	void OnEndDrag(PointerEventData eventData, GemCell sender);
}
