using System;

/// <summary>
/// An active ability of the stage HUD (Nuke, Heal, Shield, Rage, Focus, Overdrive): it lasts
/// DurationTime once activated, then cools down for CooldownTime. Charges (from bonuses and the
/// store) let it be used again while it cools down.
/// </summary>
public class Ability : InventoryObject
{
	private double cooldownTime;
	private double durationTime;

	private double remainingCooldown;
	private double remainingDuration;
	private bool instantActive;

	/// <summary>
	/// Uses in stock besides the one the cooldown gives back.
	/// </summary>
	public int charges;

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

	/// <summary>
	/// Activated by a bonus, without spending a charge or starting the cooldown; setting it starts
	/// (or ends) the ability's effect.
	/// </summary>
	public bool IsInstantActive
	{
		get { return instantActive; }
		set
		{
			if (value)
			{
				remainingDuration = GetActiveDuration();
			}
			else if (instantActive)
			{
				remainingDuration = 0;
			}
			instantActive = value;
		}
	}

	public bool IsActive
	{
		get { return remainingDuration > 0; }
	}

	public double GetRemainingCooldownTime()
	{
		return remainingCooldown;
	}

	/// <summary>
	/// The duration of one activation; the ability duration boost doubles it.
	/// </summary>
	public double GetActiveDuration()
	{
		double duration = DurationTime;
		if (InventoryManager.Instance.abilityDurationBoostActive)
		{
			duration *= 2;
		}
		return duration;
	}

	/// <summary>
	/// One recharge: ends the cooldown when it is running, otherwise adds a charge.
	/// </summary>
	public void BonusRecharge()
	{
		if (remainingCooldown > 0)
		{
			remainingCooldown = 0;
		}
		else
		{
			charges++;
		}
		SoundManager.Instance.PlayAbilityChargedSound();
	}

	/// <summary>
	/// Unlocked, not running, and either cooled down or with a charge left.
	/// </summary>
	public bool CanActivate()
	{
		return IsUnlocked && !IsActive && (remainingCooldown <= 0 || charges > 0);
	}

	/// <summary>
	/// Uses the ability: a charge while it cools down, otherwise the cooldown starts. Nuke hits at
	/// once; Heal gives the full life back over its duration; the others last their duration.
	/// False when it cannot be used now.
	/// </summary>
	public bool Activate()
	{
		if (!CanActivate())
		{
			return false;
		}

		if (remainingCooldown > 0)
		{
			charges--;
		}
		else
		{
			remainingCooldown = CooldownTime;
		}
		remainingDuration = GetActiveDuration();

		GameManager game = GameManager.Instance;
		if (ItemId == "Nuke")
		{
			Monster monster = game.currentLevel != null ? game.currentLevel.GetCurrentMonster() : null;
			if (monster != null && monster.IsAlive)
			{
				double damage = Cheats.Instance.nukeKills ? monster.currentLife : game.hero.GetTapDamage() * game.NukeDamageMultiplier;
				SoundManager.Instance.PlayNukeHitSound();
				monster.Hit(damage, HitType.MegaHit);
			}
		}
		else if (ItemId == "Heal")
		{
			game.hero.ShowDamageText(0, HitType.Heal);
		}

		int uses;
		game.AbilitiesUsed.TryGetValue(ItemId, out uses);
		game.AbilitiesUsed[ItemId] = uses + 1;
		SoundManager.Instance.PlayAbilityActivateSound(ItemId);
		return true;
	}

	/// <summary>
	/// Runs the effect and cooldown timers.
	/// </summary>
	public void Update(float delta)
	{
		if (remainingCooldown > 0)
		{
			remainingCooldown = Math.Max(0, remainingCooldown - delta);
		}
		if (remainingDuration > 0)
		{
			if (ItemId == "Heal")
			{
				InventoryManager inventory = InventoryManager.Instance;
				double healed = inventory.totalLife * Math.Min(delta, remainingDuration) / GetActiveDuration();
				inventory.currentLife = Math.Min(inventory.totalLife, inventory.currentLife + healed);
			}
			remainingDuration -= delta;
			if (remainingDuration <= 0)
			{
				remainingDuration = 0;
				instantActive = false;
			}
		}
	}

	public virtual string GetActivationDescription()
	{
		return CommonUtils.GetDescriptionForAbility(this, DurationTime);
	}
}
