using UnityEngine;

/// <summary>
/// A blessing of one rarity, set on an item. While registered it adds its value to its skill: a
/// permanent one always, the others only while the item holding it is equipped.
/// </summary>
public class Blessing
{
	public BlessingData data;

	public BlessingData.Type type;

	public Blessing(BlessingData data, BlessingData.Type type)
	{
		this.data = data;
		this.type = type;
	}

	public string id
	{
		get { return data.id; }
	}

	/// <summary>
	/// The skill value for this rarity: a fraction for multiplying skills.
	/// </summary>
	public double Value
	{
		get { return data.values[type]; }
	}

	public void Register()
	{
		data.skill.AddSkillAsBlessing(this);
	}

	public void Unregister()
	{
		data.skill.RemoveSkillAsBlessing(this);
	}

	/// <summary>
	/// The item holding this blessing, or null.
	/// </summary>
	private UpgradableObject GetOwner()
	{
		foreach (UpgradableObject obj in InventoryManager.Instance.allUpgradableObjectsArray)
		{
			if (obj.blessing == this)
			{
				return obj;
			}
		}
		return null;
	}

	/// <summary>
	/// Permanent blessings always apply, the others while their item is equipped.
	/// </summary>
	public bool AppliesToCurrentSetup()
	{
		if (data.permanent)
		{
			return true;
		}
		UpgradableObject owner = GetOwner();
		return owner != null && owner.IsObjectCurrent();
	}

	/// <summary>
	/// Whether this blessing applies once the given item is equipped in place of the current item of
	/// its type.
	/// </summary>
	public bool AppliesToCurrentSetup(UpgradableObject item)
	{
		if (data.permanent)
		{
			return true;
		}
		UpgradableObject owner = GetOwner();
		if (owner == null)
		{
			return false;
		}
		if (owner == item)
		{
			return true;
		}
		return owner.type != item.type && owner.IsObjectCurrent();
	}

	/// <summary>
	/// The skill's perk text with this blessing's value, 0.25 of a multiplying skill showing as 25.
	/// </summary>
	public string GetShortDescription()
	{
		double value = Value;
		if (data.skill.isSkillMultiplying)
		{
			value *= 100;
		}
		string text = Locale.GetString(data.skill.perkDescription, CommonUtils.FormatNumber(value));
		return text.Replace("\\n", "\n");
	}

	/// <summary>
	/// Background of a blessing thumb, from the blessing sprite list: "background_epic",
	/// "background_epic_global" for a permanent one.
	/// </summary>
	public static Sprite GetSprite(BlessingData.Type type, bool permanent)
	{
		string id = string.Format("background_{0}", type.ToString().ToLower());
		if (permanent)
		{
			id += "_global";
		}
		return GraphicsManager.Instance.GetBlessingSprite(id);
	}

	public static string GetRarityString(BlessingData.Type type)
	{
		return Locale.GetString(string.Format("RARITY_{0}", type.ToString().ToUpper()));
	}
}
