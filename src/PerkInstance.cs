/// <summary>
/// Turns a skill's perk texts into display strings for one perk, filling in skillValue. Multiplying
/// skills are shown as percentages, so their value is scaled by 100 first. In the name, the {0}
/// placeholder is filled with the signed value string from PerkInstanceValueString. When the
/// localized name ends with "}%", the placeholder is removed instead, so
/// PerkInstanceValueAtEndOfNameString can supply the value separately. Every method returns an
/// empty string when the skill or its perkName is null.
/// </summary>
public class PerkInstance {
    public Skill skill;
    public int unlockLevel;
    public double skillValue;
    public int perkIndex;

    public string PerkInstanceDescription() {
        if (skill != null && skill.perkName != null) {
            double value = skillValue;
            if (skill.isSkillMultiplying) {
                value *= 100;
            }
            string text = Locale.GetString(skill.perkDescription, CommonUtils.FormatNumber(value));
			text = text.Replace("\\n", "\n");
            return text;
        }

        return string.Empty;
    }

    public string PerkInstanceName() {
        if (skill != null && skill.perkName != null) {
			string text = Locale.GetString(this.skill.perkName);
			string valueString = string.Empty;
			// A name ending in "}%" keeps valueString empty, so the placeholder below is deleted
			// rather than filled.
			if (!text.EndsWith("}%") || text.EndsWith("} %")) {
				valueString = this.PerkInstanceValueString();
			}

			// Signed forms are replaced first so the sign goes with the placeholder; the value
			// string already carries its own sign.
			text = text.Replace("+{0}%", valueString);
			text = text.Replace("-{0}%", valueString);
			text = text.Replace("{0}%", valueString);
			text = text.Replace("+{0} %", valueString);
			text = text.Replace("-{0} %", valueString);
			text = text.Replace("{0} %", valueString);
			text = text.Replace("\\n", "\n");

			return text;
        }

        return string.Empty;
    }

	public string PerkInstanceValueAtEndOfNameString() {
		if (skill != null && skill.perkName != null) {
			if (Locale.GetString(this.skill.perkName).EndsWith("}%")) {
				return this.PerkInstanceValueString();
			}
		}
		return string.Empty;
	}

	public string PerkInstanceValueString() {
		if (skill != null && skill.perkName != null) {
			double value = skillValue;
			if (this.skill.isSkillMultiplying) {
				// Rounded to hundredths first: 0.29 * 100 is 28.999..., which the int cast below
				// would show as 28.
				value = System.Math.Round(value * 100, 2);
			}

			string text = Locale.GetString(this.skill.perkName);

			// The sign follows the placeholder form in the name, and the int cast truncates, so an
			// additive value of 12.75 is shown as "+12%".
			if (text.Contains("+{0}%") || text.Contains ("+{0} %")) {
				return string.Format("+{0}%", (int)value);
			} else if(text.Contains ("-{0}%") || text.Contains ("-{0} %")) {
				return string.Format("-{0}%", (int)value);
			}
			else if(text.Contains("{0}%") || text.Contains("{0} %")) {
				return string.Format("{0}%", (int)value);
			}
		}

		return string.Empty;
	}
}
