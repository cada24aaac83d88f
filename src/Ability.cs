using System;

/// <summary>
/// An active ability of the stage HUD (Nuke, Heal, Shield, Rage, Focus, Overdrive): it lasts
/// DurationTime once activated, then cools down for CooldownTime.
/// </summary>
public class Ability : InventoryObject
{
	private double cooldownTime;
	private double durationTime;

	public Ability()
	{
		type = ItemType.Ability;
	}

	public Ability(string itemId) : this()
	{
		ItemId = itemId;
	}

	public virtual double CooldownTime
	{
		get { return cooldownTime; }
		set { cooldownTime = value; }
	}

	public virtual double DurationTime
	{
		get { return durationTime; }
		set { durationTime = value; }
	}

	//activated by a bonus, without spending a charge
	public bool IsInstantActive { get; set; }

	public bool IsActive
	{
		get { throw new NotImplementedException("stage"); }
	}

	public double GetRemainingCooldownTime()
	{
		throw new NotImplementedException("stage");
	}

	public void BonusRecharge()
	{
		throw new NotImplementedException("stage");
	}

	public virtual string GetActivationDescription()
	{
		return CommonUtils.GetDescriptionForAbility(this, DurationTime);
	}
}
