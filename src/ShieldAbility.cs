/// <summary>
/// Shield ability whose timings are adjusted by skills and an artefact on every read. Cooldown is
/// cut by the shieldCooldown skill percentage and never drops below 1, so base 10 with skill 30
/// gives 7. Duration grows by the shieldDuration skill percentage, then by the shield artefact's
/// percentage if it is unlocked, compounding: 10 with 20 and 50 gives 18. Setters store the
/// unadjusted base value.
/// </summary>
public class ShieldAbility : Ability {

    public ShieldAbility() {
		ItemId = "Shield";
	}
    
	public override double CooldownTime {
		get {
			double time = base.CooldownTime;

			Skill shieldSkill = InventoryManager.Instance.allSkills["shieldCooldown"];
			double shieldReduction = time * (shieldSkill.value / 100);
			time -= shieldReduction;
			if (time <= 1) {
				time = 1;
			}
			return time;
		}
		set {
			base.CooldownTime = value;
		}
	}

	public override double DurationTime {
		get {
			double time = base.DurationTime;

			Skill shieldSkill = InventoryManager.Instance.allSkills["shieldDuration"];
			double shieldIncrease = time * (shieldSkill.value / 100);

			time += shieldIncrease;

			Artefact shieldArtefact = InventoryManager.Instance.artefactsDictionary["shield_artefact"];
			if (shieldArtefact.IsUnlocked) {
				time += time * (shieldArtefact.CurrentValue / 100.0);
			}

			return time;
		}
		set {
			base.DurationTime = value;
		}
	}

	public override string GetActivationDescription() {
		return CommonUtils.GetDescriptionForAbility(this, this.DurationTime);
	}
}
