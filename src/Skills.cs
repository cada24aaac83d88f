/*
 * Computes a skill's value from three registered sources: skill tree entries unlocked by points
 * assigned to their skill type, perks on items, and blessings. Multiplying skills start at 1 and
 * multiply in each source's factor, while additive skills start at 0 and add. Bonus-value skills
 * instead compound a per-point increase over assigned points and are 0 in tournament or challenge
 * mode. valueForItem repeats the calculation, judging local perks and blessings against one given
 * item instead of the current setup.
 */
using System.Collections.Generic;

/// <summary>
/// One tree node: it counts once the points assigned to skillType reach pointsToUnlock, adding
/// value or multiplying by 1 + value.
/// </summary>
public class SkillTreeEntry {

	public Skill skill;
	public SkillType skillType;
	public int skillIndex;
	public double value;
    public int pointsToUnlock;
}

public class Skill : InventoryObject {

    public Skill() : base() {
        itemsWithSkill = new List<InventoryObject>();
		skillTreeEntries = new List<SkillTreeEntry>();
		blessingsWithSkill = new List<Blessing>();
        isSkillMultiplying = false;
        isSkillAbility = false;
	}

	public bool isSkillMultiplying;
	public bool isSkillBonusValue;
	public bool isSkillLocal;
    public bool isSkillAbility;
	public string skillName;
    public string skillDescription;

	public string perkName;
    public string perkDescription;
    
    private List<InventoryObject> itemsWithSkill;
	private List<SkillTreeEntry> skillTreeEntries;
	private List<Blessing> blessingsWithSkill;

    /// <summary>
    /// True if any tree entry is reached or any registered item unlocks the perk; local skills only
    /// consult the current object.
    /// </summary>
    public bool isSkillUnlocked() {
		bool unlockedInTree = IsSkillUnlockedInTree();
		if (unlockedInTree) {
			return true;
		}

		// The foreach casts each registered item to UpgradableObject, so every item given through
		// giveSkillAsPerkFromItem must be one.
		foreach (UpgradableObject obj in itemsWithSkill) {
			if (isSkillLocal && !obj.IsObjectCurrent()) {
				continue;
			}

			if (obj.IsPerkUnlockedForSkill(this)) {
				return true;
			}
		}

        return false;
    }

	public bool IsSkillUnlockedInTree() {
		foreach (SkillTreeEntry entry in skillTreeEntries) {
			if (entry.pointsToUnlock <= InventoryManager.Instance.skillPointsAssigned[(int)entry.skillType]) {
				return true;
			}
		}
		return false;
	}
    
    public double value {
        get {
            double value = 0;

            if (isSkillBonusValue) {
                // Returns before blessings are applied, so the skill is worth exactly 0 in these
                // modes.
                if (GameManager.Instance.currentGameMode == GameMode.Tournament || ChallengeManager.Instance.challengeModeOn) {
                    return 0.0;
                } 

                //Bonuses are always %
                double multipliedBonusValue = 1;
                // Defense compounds over Defense points, and every other bonus over Attack plus
                // Health points: an increase of 0.05 with 2 points gives 1.1025, stored as 0.1025.
                if (this.ItemId.Equals(SkillType.Defense.ToString())) {
                    int defensePoints = InventoryManager.Instance.skillPointsAssigned[(int)SkillType.Defense];
                    for (int i = 0; i < defensePoints; ++i) {
                        multipliedBonusValue *= 1 + GameManager.Instance.skillPointIncrease;
                    }
                }
                else {
                    int attackPoints = InventoryManager.Instance.skillPointsAssigned[(int)SkillType.Attack] + InventoryManager.Instance.skillPointsAssigned[(int)SkillType.Health];
                    for (int i = 0; i < attackPoints; ++i) {
                        multipliedBonusValue *= 1 + GameManager.Instance.skillPointIncrease;
                    }
                }
                
                value = multipliedBonusValue - 1;
            }
            else {
                if (isSkillMultiplying) {
                    value = 1;
                }

				bool unlockedInTree = IsSkillUnlockedInTree();
				if (unlockedInTree) {
					if (isSkillMultiplying) {
						// valueInSkillTree already folds in every reached entry, so it is applied
						// once here as a single factor or sum.
						value *= valueInSkillTree();
					}
					else {
						value += valueInSkillTree();
					}
				}

                foreach (UpgradableObject obj in itemsWithSkill) {
                    if (isSkillLocal && !obj.IsObjectCurrent()) {
                        continue;
                    }

                    if (isSkillMultiplying) {
						value *= obj.PerkValueForSkill(this);
                    }
                    else {
						value += obj.PerkValueForSkill(this);
                    }
                }
            }

			// Blessings that apply to the current setup are counted for bonus-value skills too;
			// multiplying skills use 1 + Value.
			foreach (Blessing blessing in blessingsWithSkill) {
				if (blessing.AppliesToCurrentSetup()) {
					if (isSkillMultiplying) {
						value *= (1 + blessing.Value);
					} else {
						value += blessing.Value;
					}
				}
			}

            return value;
        }
    }

	public double valueInSkillTree() {
		if (isSkillBonusValue) {
			//Handled elsewhere
			return value + 1; //Must add 1 because we subtract 1 later (when returning in value)
		}
		else {
			double value = 0;

			if (isSkillMultiplying) {
				value = 1;
			}

			// Reached entries compound for multiplying skills, so 0.1 and 0.2 give 1.32; for
			// additive skills they simply sum to 0.3.
			foreach (SkillTreeEntry entry in skillTreeEntries) {
				if (entry.pointsToUnlock <= InventoryManager.Instance.skillPointsAssigned[(int)entry.skillType]) {
					if (isSkillMultiplying) {
						value *= (1 + entry.value);
					}
					else {
						value += entry.value;
					}
				}
			}

			return value;
		}
	}

	public double valueForItem(InventoryObject item) {
		if (isSkillBonusValue) {
			return value + 1; //Must add 1 because we subtract 1 later (when returning in value)
		} else {
			double value = 0;

			if (isSkillMultiplying) {
				value = 1;
			}

			bool unlockedInTree = IsSkillUnlockedInTree();
			if (unlockedInTree) {
				if (isSkillMultiplying) {
					value *= valueInSkillTree();
				} else {
					value += valueInSkillTree();
				}
			}

			foreach (UpgradableObject obj in itemsWithSkill) {
				// For local skills only the given item's perk counts, instead of whichever object
				// is current.
				if (isSkillLocal && !obj.Equals(item)) {
					continue;
				}

				if (isSkillMultiplying) {
					value *= obj.PerkValueForSkill(this);
				} else {
					value += obj.PerkValueForSkill(this);
				}
			}

			foreach (Blessing blessing in blessingsWithSkill) {
				// The given item is cast to UpgradableObject here, so it must be one whenever any
				// blessing is registered.
				if (blessing.AppliesToCurrentSetup((UpgradableObject)item)) {
					if (isSkillMultiplying) {
						value *= (1 + blessing.Value);
					} else {
						value += blessing.Value;
					}
				}
			}

			return value;
		}
	}

    public void giveSkillAsPerkFromItem(InventoryObject item) {
        // Duplicate items are ignored so one item's perk is never counted twice; tree entries and
        // blessings are not checked this way.
        if (!itemsWithSkill.Contains(item)) {
            itemsWithSkill.Add(item);
        }
    }

	public void AddSkillEntryInTree(SkillTreeEntry treeEntry) {
		skillTreeEntries.Add(treeEntry);
	}

	public void AddSkillAsBlessing(Blessing blessing) {
		blessingsWithSkill.Add(blessing);
	}

	public void RemoveSkillAsBlessing(Blessing blessing) {
		// List.Remove drops only the first match and does nothing if the blessing is absent.
		blessingsWithSkill.Remove(blessing);
	}
}
