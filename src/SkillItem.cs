using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill tree entry in the skills screen: its icon, the points it needs, and whether the points
/// assigned to its branch unlock it. Tapping it shows its description.
/// </summary>
public class SkillItem : MonoBehaviour
{
	[System.NonSerialized]
	public SkillTreeEntry _skillTreeEntry;

	public Image icon;
	public Text pointsLabel;
	public GameObject lockedOverlay;

	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(OnTap);
	}

	public void SetSkillTreeEntry(SkillTreeEntry entry)
	{
		_skillTreeEntry = entry;
		name = entry.skill.ItemId;
		icon.sprite = GraphicsManager.Instance.GetSkillSprite(entry.skill.iconFileName);
		pointsLabel.text = entry.pointsToUnlock.ToString();
	}

	public void Update()
	{
		if (_skillTreeEntry == null)
		{
			return;
		}
		int points = InventoryManager.Instance.skillPointsAssigned[(int)_skillTreeEntry.skillType];
		lockedOverlay.SetActive(_skillTreeEntry.pointsToUnlock > points);
	}

	public void OnTap()
	{
		GameplayScene.Instance.skillDescriptionWindow.showForSkill(_skillTreeEntry, transform.position);
	}
}
