/*
 * Fills one news card from a NewsItem and runs the item's action when its button is clicked. Awake
 * caches the child components by fixed paths, so the prefab must keep those names. The card stays
 * subscribed to the item's texture-change event until it is destroyed, so a thumbnail that arrives
 * late still shows.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

//=================================================
public class NewsThumb : MonoBehaviour
{
	private RectTransform self;
	private RectTransform items;
	private Text date;
	private Text title;
	private Text content;
	private RawImage icon;
	private Button actionBtn;
	private Text actionLabel;

	private NewsItem item;

	//=================================================

	private void Awake()
	{
		self = transform.GetComponent<RectTransform>();
		items = transform.Find("Items").GetComponent<RectTransform>();
		date = items.Find("Date").GetComponent<Text>();
		title = items.Find("Title").GetComponent<Text>();
		content = items.Find("Content").GetComponent<Text>();
		icon = transform.Find("Icon/Image").GetComponent<RawImage>();
		actionBtn = transform.Find("Action").GetComponent<Button>();
		actionLabel = actionBtn.transform.Find("Label").GetComponent<Text>();
	}

	void OnDestroy()
	{
		// Removes the handler that Populate added, so the item stops calling into a destroyed
		// card.
		if (item != null) {
			item.onTextureChanged -= OnTextureChanged;
		}
	}

	//=================================================

	public void Populate(NewsItem item)
	{
		this.item = item;
		this.date.text = item.date.ToString("MM/dd/yyyy");
		this.title.text = item.GetTitle ();
		this.content.text = item.GetContent ();

		// action
		string labelText = item.GetActionLabel();

		// The button shows only when the item has both an action and a label. A claimed item keeps
		// the button visible, but it is disabled, shows CLAIMED and gets no click handler.
		if (!String.IsNullOrEmpty(item.action) && !String.IsNullOrEmpty(labelText)) {
			actionBtn.gameObject.SetActive(true);

			if (item.state.claimed) {
				actionBtn.interactable = false;
				actionLabel.text = Locale.GetString ("CLAIMED");
				
			} else {
				actionBtn.onClick.AddListener(OnAction);
				actionLabel.text = item.GetActionLabel ();
			}
		} else {
			actionBtn.gameObject.SetActive(false);
		}

		if (item.texture != null) {
			icon.texture = item.texture;
		}

		// Layout is rebuilt first so that items.sizeDelta holds the height of the new text, not
		// the prefab's height.
		Canvas.ForceUpdateCanvases ();

		UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(items);

		// The card grows to fit its text plus 50 units but never shrinks. With items 200 tall and
		// the card 180, the card becomes 250; with the card at 300, it stays 300.
		float itemsHeight = items.sizeDelta.y + 50f;
		float selfHeight = Mathf.Max (self.sizeDelta.y, itemsHeight);
		self.sizeDelta = new Vector2 (self.sizeDelta.x, selfHeight);

		// subscribe to the event if needed
		item.onTextureChanged += OnTextureChanged;

		// mark as visualized
		if (!item.state.visualized) {
			item.state.visualized = true;
		}
	}

	public void OnAction()
	{
		if (item.action == null || item.action.Length == 0) {
			Debug.Log("Nothing to do.");
			return;
		}

		// url
		if (item.action.Length > 3 && item.action.Substring(0, 3) == "url") {

			// track
			AnalyticsManager.Instance.SendNewsFeedEvent(item.actionType);

			// Skips the three-letter prefix and the one character after it, so an action of 10
			// characters gives a 6-character address.
			string url = item.action.Substring(4);
			Application.OpenURL(url);
		//deeplink
		} else if (item.action.Length > 5 && item.action.Substring(0, 5) == "dlink") {

			// track
			AnalyticsManager.Instance.SendNewsFeedEvent("deepLink");

			string dlink = item.action.Substring(6);

			// notify the manager
			GameplayScene.Instance.AddDeepLinkMessage(dlink);
			// A deep link is claimed only once: the shared state is marked, so Populate will show
			// this item as claimed from now on.
			item.state.claimed = true;

			actionBtn.interactable = false;
			actionLabel.text = Locale.GetString("CLAIMED");
		} else {
			Debug.LogWarning("Not implemented: " + item.action);
		}
	}

	private void OnTextureChanged()
	{
		icon.texture = item.texture;
	}
}
