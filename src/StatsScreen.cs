/*
 * Fills a stats panel's labels, collection bars and medal badges from values read off the
 * GameManager, InventoryManager and MultiplayerManager singletons whenever the component is
 * enabled. OnEnable runs UpdateValues and then stamps the UTC time. SendAnalytics later reports
 * the same raw values in nested dictionaries, together with the seconds elapsed since that stamp.
 * Each per-element bonus multiplies a skill, a bounty, an arena and an artefact factor. Static
 * helpers turn multipliers into "+N%" rich-text strings, with an optional "(MAX …)" part when a
 * cap is supplied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatsScreen : MonoBehaviour
{
    public Text tapDamage;
    public Text critChance;
    public Text critDamage;
    public Text killingChance;
    public Text minionDamage;
    public Text minionSpeed;
    public Text armorBonus;
    public Text dodgeChance;
    public Text regeneration;
    public Text elementalBonusLabel;
    public Text lightLabel;
    public Text fireLabel;
    public Text techLabel;
    public Text darkLabel;
    public Text waterLabel;
    public Text bioLabel;
    public Text commonLabel;
    public Text autoAttack;
    public Text allGoldBonus;
    public Text monsterGoldBonus;
    public Text idleGold;
    public Text armorCount;
    public Text minionCount;
    public Text weaponCount;
    public Text artifactCount;
    public Image armorProgress;
    public Image minionProgress;
    public Image weaponProgress;
    public Image artifactProgress;
    public RectTransform arenaBadgeContainer;

    /// <summary>
    /// Holds default(DateTime) until the first OnEnable, so SendAnalytics only gives a meaningful
    /// duration after the panel has been enabled.
    /// </summary>
    private DateTime enableTime;

    private void OnEnable()
    {
        // The labels are filled before the timestamp is taken, so the duration sent by
        // SendAnalytics does not include the time spent populating them.
        UpdateValues();

        enableTime = DateTime.UtcNow;
    }

    private void UpdateValues()
    {
        // The weapon multiplier becomes a percent bonus through GetPercentBonusFromMultiplier; for
        // example, 2.5 is shown as +150%.
        tapDamage.text = GetStatStringBonusFromMultiplier(Locale.GetString("TAP_DAMAGE_BONUS"), InventoryManager.Instance.currentWeapon.GetDamageMultiplier(true, true, false));
        // Passing a statCaps entry as the cap switches the formatter to its variant with "(MAX
        // n%)" appended, because any cap other than double.MaxValue does this.
        critChance.text = GetStatStringPercent(Locale.GetString("CRITICAL_CHANCE"), GameManager.Instance.currentCriticalChance, GameManager.Instance.statCaps["crit"]);
        critDamage.text = GetStatMultiplier(Locale.GetString("CRIT_DMG_MULTIPLIER"), GameManager.Instance.currentCriticalDamageMultiplier);
        killingChance.text = GetStatStringPercent(Locale.GetString("KB_CHANCE"), GameManager.Instance.hero.GetKillingBlowChance(), GameManager.Instance.statCaps["killingBlow"]);
        minionDamage.text = GetStatStringBonusFromMultiplier(Locale.GetString("MINION_BONUS"), InventoryManager.Instance.currentRobot.GetDamageMultiplier(true, true, false));
        // CurrentAutoAttackBonus is passed straight to the "+N%" formatter without conversion, so
        // it must already be a percentage; for example, 25 is shown as +25%.
        minionSpeed.text = GetStatStringAddPercent(Locale.GetString("MINION_SPEED"), GameManager.Instance.CurrentAutoAttackBonus, GameManager.Instance.statCaps["minionAutoAttack"]);
        armorBonus.text = GetStatStringBonusFromMultiplier(Locale.GetString("LIFE_BONUS"), InventoryManager.Instance.currentArmor.GetLifeMultiplier(true, true, false));
        dodgeChance.text = GetStatStringPercent(Locale.GetString("DODGE_CHANCE"), GameManager.Instance.hero.GetDodgeChance(), GameManager.Instance.statCaps["dodge"]);
        regeneration.text = GetStatStringPercent(Locale.GetString("REGENERATION"), GameManager.Instance.currentRegenPercentIncrease, GameManager.Instance.statCaps["regeneration"]);
        ElementType activeElement = GetActiveElementBonus();
        // GetActiveElementBonus falls back to Common, so None reaches this line only through a
        // boss's element or through an active "none"-based arena rule.
        if (activeElement == ElementType.None)
        {
            elementalBonusLabel.text = string.Empty;
        }
        else
        {
            elementalBonusLabel.text = Locale.GetString("BONUS_ACTIVE", new object[] { InventoryManager.Instance.ElementStringFromElementType(activeElement) });
        }
        // Each element label shows the product from GetElementBonus as a percent; for example,
        // factors of 1.1 and 1.2 give 1.32, which is shown as +32%.
        lightLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_LIGHT"), GetElementBonus(ElementType.Light));
        fireLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_FIRE"), GetElementBonus(ElementType.Fire));
        // The tech label is fed from ElementType.Mech.
        techLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_TECH"), GetElementBonus(ElementType.Mech));
        darkLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_DARK"), GetElementBonus(ElementType.Dark));
        waterLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_WATER"), GetElementBonus(ElementType.Water));
        bioLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_BIO"), GetElementBonus(ElementType.Bio));
        commonLabel.text = GetStatStringBonusFromMultiplier(Locale.GetString("ELEM_COMMON"), GetElementBonus(ElementType.Common));
        // The rate is shown to at most two decimals per localized second, with the heroAutoAttack
        // cap from statCaps.
        autoAttack.text = GetStatPerSecond(Locale.GetString("HERO_AUTO_ATTACK"), GetHeroAutoAttacksPerSecond(), GameManager.Instance.statCaps["heroAutoAttack"]);
        // The gold bonuses are multipliers turned into percentages and are shown without a cap.
        allGoldBonus.text = GetStatStringAddPercent(Locale.GetString("ALL_GOLD_BONUS"), GetPercentBonusFromMultiplier(GameManager.Instance.GoldBonusNoLevel));
        monsterGoldBonus.text = GetStatStringAddPercent(Locale.GetString("MONSTER_GOLD_BONUS"), GetPercentBonusFromMultiplier(GameManager.Instance.MonsterGoldBonus));
        idleGold.text = GetStatStringAddPercent(Locale.GetString("IDLE_GOLD_BONUS"), GetPercentBonusFromMultiplier(GameManager.Instance.GetIdleGoldBonus()));

        // Each collection line shows unlocked items out of the total for that type, both as a fill
        // bar and as text.
        UpdateCollection(ItemType.Armor, armorProgress, armorCount);
        UpdateCollection(ItemType.Weapon, weaponProgress, weaponCount);
        UpdateCollection(ItemType.Robot, minionProgress, minionCount);
        UpdateCollection(ItemType.Artefact, artifactProgress, artifactCount);

        UpdateMedals();
    }

    /// <summary>
    /// Sends raw values rather than the converted percentages shown on screen, grouped under five
    /// keys, together with the seconds since enableTime.
    /// </summary>
    public void SendAnalytics()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        Dictionary<string, object> parameterNested = new Dictionary<string, object>();
        // This is the bare multiplier; the on-screen label subtracts 1 and multiplies by 100
        // before showing it.
        parameterNested.Add("Tap Damage Bonus", InventoryManager.Instance.currentWeapon.GetDamageMultiplier(true, true, false));
        parameterNested.Add("Critical Chance", GameManager.Instance.currentCriticalChance);
        parameterNested.Add("Critical Damage Multiplier", GameManager.Instance.currentCriticalDamageMultiplier);
        parameterNested.Add("Killing Blow Chance", GameManager.Instance.hero.GetKillingBlowChance());
        parameters["player_statistics_tap"] = parameterNested;

        parameterNested = new Dictionary<string, object>();
        parameterNested.Add("Minion Damage Bonus", InventoryManager.Instance.currentRobot.GetDamageMultiplier(true, true, false));
        parameterNested.Add("Minion Speed", GameManager.Instance.CurrentAutoAttackBonus);
        parameterNested.Add("Life Bonus", InventoryManager.Instance.currentArmor.GetLifeMultiplier(true, true, false));
        parameterNested.Add("Dodge Chance", GameManager.Instance.hero.GetDodgeChance());
        parameters["player_statistics_minion_life"] = parameterNested;

        parameterNested = new Dictionary<string, object>();
        parameterNested.Add("Light", GetElementBonus(ElementType.Light));
        parameterNested.Add("Fire", GetElementBonus(ElementType.Fire));
        parameterNested.Add("Tech", GetElementBonus(ElementType.Mech));
        parameterNested.Add("Dark", GetElementBonus(ElementType.Dark));
        parameterNested.Add("Water", GetElementBonus(ElementType.Water));
        parameterNested.Add("Bio", GetElementBonus(ElementType.Bio));
        parameterNested.Add("Common", GetElementBonus(ElementType.Common));
        parameters["player_statistics_element_bonus"] = parameterNested;

        parameterNested = new Dictionary<string, object>();
        parameterNested.Add("Hero Auto Attack", GetHeroAutoAttacksPerSecond());
        parameterNested.Add("All Gold Bonus", GameManager.Instance.GoldBonusNoLevel);
        parameterNested.Add("Monster Gold Bonus", GameManager.Instance.MonsterGoldBonus);
        parameterNested.Add("Idle Gold Bonus", GameManager.Instance.GetIdleGoldBonus());
        parameters["player_statistics_idle"] = parameterNested;

        parameterNested = new Dictionary<string, object>();
        // Only unlocked counts are sent; the totals shown in the collection labels are not
        // included.
        parameterNested.Add("Armor", InventoryManager.Instance.GetUnlockedObjectCountOfType(ItemType.Armor));
        parameterNested.Add("Weapon", InventoryManager.Instance.GetUnlockedObjectCountOfType(ItemType.Weapon));
        parameterNested.Add("Robot", InventoryManager.Instance.GetUnlockedObjectCountOfType(ItemType.Robot));
        parameterNested.Add("Artefact", InventoryManager.Instance.GetUnlockedObjectCountOfType(ItemType.Artefact));
        parameters["player_statistics_collections"] = parameterNested;

        // The elapsed time is measured from the stamp taken in OnEnable.
        AnalyticsManager.Instance.SendCheckStatisticsEvent(parameters, (DateTime.UtcNow - enableTime).TotalSeconds);
    }

    private double GetHeroAutoAttacksPerSecond()
    {
        return GameManager.Instance.currentHeroAutoAttackPerSecond;
    }

    /// <summary>
    /// In Idle mode with a boss, returns that boss's element. In Tournament mode, walks
    /// Enum.GetValues in ascending underlying-value order and returns the first element whose
    /// "&lt;element&gt;_items" rule is active. Every other path, including Idle mode without a
    /// level or boss, ends at Common.
    /// </summary>
    private ElementType GetActiveElementBonus()
    {
        if (GameManager.Instance.currentGameMode == GameMode.Idle && GameManager.Instance.currentLevel != null)
        {
            Monster monster = GameManager.Instance.currentLevel.boss;
            if (monster != null)
            {
                return monster.monsterElement;
            }
        }
        if (GameManager.Instance.currentGameMode == GameMode.Tournament)
        {
            Array elementValues = Enum.GetValues(typeof(ElementType));
            for (int i = 0; i < elementValues.Length; ++i)
            {
                ElementType element = (ElementType)elementValues.GetValue(i);
                // The rule key is the lowercased element string plus "_items"; for example, "Fire"
                // gives "fire_items", the same key built in GetBonusForArenaElement.
                string elementString = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
                string arenaDescCheckKey = elementString + "_items";
                bool arenaDescContains = MultiplayerManager.Instance.IsRuleActive(arenaDescCheckKey);
                if (arenaDescContains)
                {
                    return element;
                }
            }
        }
        return ElementType.Common;
    }

    /// <summary>
    /// The skill, bounty and arena helpers return fractions, so each is wrapped as 1 + x, while the
    /// artefact helper already returns a multiplier. For example, a skill fraction of 0.1, a
    /// matching bounty of 0.5, no arena rule and no artefacts give 1.1 × 1.5 × 1 × 1 = 1.65.
    /// </summary>
    private double GetElementBonus(ElementType element)
    {
        double multiplier = 1.0;
        multiplier *= 1 + GetBonusForElementSkill(element);
        multiplier *= 1 + GetBonusForBountyElement(element);
        multiplier *= 1 + GetBonusForArenaElement(element);
        multiplier *= GetBonusForArtefactElement(element);
        return multiplier;
    }

    /// <summary>
    /// Elements count as synergic only when they are identical and neither is None.
    /// </summary>
    public bool IsElementSynergic(ElementType element1, ElementType element2)
    {
        if (element1 == ElementType.None || element2 == ElementType.None)
        {
            return false;
        }
        return (element1 == element2);
    }

    /// <summary>
    /// Looks up the skill "&lt;element&gt;Bonus", for example "fireBonus", and turns its value into
    /// a fraction: a value of 25 gives 0.25. A null entry gives 0.
    /// </summary>
    public double GetBonusForElementSkill(ElementType element)
    {
        string elementString = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
        string skillId = string.Format("{0}Bonus", elementString);
        Skill elementSkill = InventoryManager.Instance.allSkills[skillId];
        if (elementSkill != null)
        {
            return elementSkill.value / 100.0;
        }

        return 0.0;
    }

    /// <summary>
    /// Returns bountyElementBonus only in Idle mode outside challenge mode, when the current level
    /// has a boss whose element matches. Every other case gives 0, and the caller adds 1.
    /// </summary>
    public double GetBonusForBountyElement(ElementType element)
    {
        if (GameManager.Instance.currentGameMode != GameMode.Idle || ChallengeManager.Instance.challengeModeOn)
        {
            return 0.0;
        }
        if (element == ElementType.None)
        {
            return 0.0;
        }
        if (GameManager.Instance.currentLevel != null)
        {
            Monster monster = GameManager.Instance.currentLevel.boss;
            if (monster == null)
            {
                return 0.0;
            }
            ElementType bossElement = monster.monsterElement;
            if (IsElementSynergic(element, bossElement))
            {
                return GameManager.Instance.bountyElementBonus;
            }
        }
        return 0.0;
    }

    /// <summary>
    /// Applies only in Tournament mode: returns arenaElementBonus when the "&lt;element&gt;_items"
    /// rule is active, otherwise 0.
    /// </summary>
    public double GetBonusForArenaElement(ElementType element)
    {
        if (GameManager.Instance.currentGameMode != GameMode.Tournament)
        {
            return 0.0;
        }
        string elementString = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
        string arenaDescCheckKey = elementString + "_items";
        bool arenaDescContains = MultiplayerManager.Instance.IsRuleActive(arenaDescCheckKey);
        if (arenaDescContains)
        {
            return GameManager.Instance.arenaElementBonus;
        }
        return 0.0;
    }

    /// <summary>
    /// Challenge mode turns off artefact bonuses by returning a neutral 1.0.
    /// </summary>
    public double GetBonusForArtefactElement(ElementType element)
    {
        double multiplier = 1.0;
        if (ChallengeManager.Instance.challengeModeOn)
        {
            return multiplier;
        }
        string elementString = InventoryManager.Instance.ElementStringFromElementType(element).ToLower();
        // The all-element artefact and the per-element artefact are checked separately, and each
        // one that is unlocked multiplies in 1 + value/100. For example, values of 20 and 50 give
        // 1.2 × 1.5 = 1.8.
        Artefact artefactAll = InventoryManager.Instance.artefactsDictionary["all_element_artefact"];
        if (artefactAll.IsUnlocked)
        {
            multiplier *= (1.0 + (artefactAll.CurrentValue / 100.0));
        }
        string artefactId = string.Format("{0}_artefact", elementString);
        Artefact artefact = InventoryManager.Instance.artefactsDictionary[artefactId];
        if (artefact.IsUnlocked)
        {
            multiplier *= (1.0 + (artefact.CurrentValue / 100.0));
        }
        return multiplier;
    }

    /// <summary>
    /// Walks badge values downward from Purple, stopping before DaNada. Each badge with a positive
    /// count fills the next child slot of arenaBadgeContainer in that order, so the container needs
    /// at least as many children as the number of badges shown.
    /// </summary>
    private void UpdateMedals()
    {
        int count = 0;
        for (EventBadge badge = EventBadge.Purple; badge > EventBadge.DaNada; badge--)
        {
            if (!InventoryManager.Instance.medals.ContainsKey(badge))
            {
                continue;
            }
            int medalCount = InventoryManager.Instance.medals[badge];
            if (medalCount > 0)
            {
                Transform item = arenaBadgeContainer.GetChild(count);
                Text text = item.Find("Count").GetComponent<Text>();
                Image badgeImage = item.Find("Badge").GetComponent<Image>();
                text.gameObject.SetActive(true);
                badgeImage.gameObject.SetActive(true);
                // Adding string.Empty turns the integer count into its text form.
                text.text = medalCount + string.Empty;
                badgeImage.sprite = GraphicsManager.Instance.GetEventBadge(badge);
                count++;
            }
        }
    }

    /// <summary>
    /// double.MaxValue marks "no cap"; any other valueMax adds a yellow "(MAX n%)" after the green
    /// value.
    /// </summary>
    private static string GetStatStringPercent(string text, double value, double valueMax = double.MaxValue)
    {
        if (valueMax == double.MaxValue)
        {
            return string.Format("{0}: <color=#00FF00FF>{1}%</color>", text, CommonUtils.FormatNumber(value, true));
        }
        else
        {
            return string.Format("{0}: <color=#00FF00FF>{1}%</color> <color=#FFFF00AA>({2} {3}%)</color>", text, CommonUtils.FormatNumber(value, true), Locale.GetString("MAX"), CommonUtils.FormatNumber(valueMax, true));
        }
    }

    /// <summary>
    /// Same as GetStatStringPercent, but puts a plus sign before both the value and the cap.
    /// </summary>
    private static string GetStatStringAddPercent(string text, double value, double valueMax = double.MaxValue)
    {
        if (valueMax == double.MaxValue)
        {
            return string.Format("{0}: <color=#00FF00FF>+{1}%</color>", text, CommonUtils.FormatNumber(value, true));
        }
        else
        {
            return string.Format("{0}: <color=#00FF00FF>+{1}%</color> <color=#FFFF00AA>({2} +{3}%)</color>", text, CommonUtils.FormatNumber(value, true), Locale.GetString("MAX"), CommonUtils.FormatNumber(valueMax, true));
        }
    }

    /// <summary>
    /// Only the value is converted; valueMax is passed on unchanged, so a cap given here would have
    /// to be a percentage already.
    /// </summary>
    private static string GetStatStringBonusFromMultiplier(string text, double value, double valueMax = double.MaxValue)
    {
        return GetStatStringAddPercent(text, GetPercentBonusFromMultiplier(value), valueMax);
    }

    /// <summary>
    /// The uncapped branch prints value with default double formatting, while the capped branch
    /// goes through CommonUtils.FormatNumber.
    /// </summary>
    private static string GetStatMultiplier(string text, double value, double valueMax = double.MaxValue)
    {
        if (valueMax == double.MaxValue)
        {
            return string.Format("{0}: <color=#00FF00FF>{1}X</color>", text, value);
        }
        else
        {
            return string.Format("{0}: <color=#00FF00FF>{1}X</color> <color=#FFFF00AA>({2} {3}X)</color>", text, CommonUtils.FormatNumber(value, true), Locale.GetString("MAX"), CommonUtils.FormatNumber(valueMax, true));
        }
    }

    private static string GetStatPerSecond(string text, double value, double valueMax = double.MaxValue)
    {
        // The "0.##" format keeps at most two decimals, so 1.256 becomes "1.26/" followed by the
        // localized second unit.
        string valueString = string.Format("{0:0.##}/{1}", value, Locale.GetString("TIME_SECOND"));
        if (valueMax == double.MaxValue)
        {
            return string.Format("{0}: <color=#00FF00FF>{1}</color>", text, valueString);
        }
        else
        {
            string valueMaxString = string.Format("{0:0.##}/{1}", valueMax, Locale.GetString("TIME_SECOND"));
            return string.Format("{0}: <color=#00FF00FF>{1}</color> <color=#FFFF00AA>({2} {3})</color>", text, valueString, Locale.GetString("MAX"), valueMaxString);
        }
    }

    /// <summary>
    /// With 12 unlocked out of 40, the bar fills to 0.3 and the text reads "12/40". Because the
    /// division is in float, a total of 0 gives NaN or infinity. The returned string is ignored by
    /// the callers shown.
    /// </summary>
    private static string UpdateCollection(ItemType type, Image bar, Text text)
    {
        int amount = InventoryManager.Instance.GetObjectCountOfType(type);
        int unlocked = InventoryManager.Instance.GetUnlockedObjectCountOfType(type);
        bar.fillAmount = unlocked / (float)amount;

        text.text = string.Format("{0}/{1}", unlocked, amount);

        return text.text;
    }

    /// <summary>
    /// Turns a multiplier into a percentage bonus: 1.35 gives 35, and values below 1 give negative
    /// results.
    /// </summary>
    private static double GetPercentBonusFromMultiplier(double multiplier)
    {
        return (multiplier - 1.0) * 100.0;
    }
}
