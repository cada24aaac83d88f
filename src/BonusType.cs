global using Logic;

namespace Logic
{
	/// <summary>
	/// Every kind of reward, drop, boost and chest. Invalid is the default value; None is the same
	/// value under the name some callers test.
	/// </summary>
	public enum BonusType
	{
		Invalid,
		None = Invalid,

		// currencies and resources
		Gold,
		GoldBig,
		Credits,
		Shards,
		ShardsPack1,
		ShardsPack2,
		SkillPoints,
		Energy,
		Energy1,
		Energy2,
		Life,
		VipPoints,

		// items
		Gem,
		GemStackPower,
		GemStackSpecial,
		Object,
		Artefact,
		LegendaryObject,
		Offering,
		ProfilePortrait,

		// chests
		BountyChest,
		FreeChest,
		GoldChest,
		MysteryChest,
		LegendaryChest,
		ArenaBronzeChest,
		ArenaSilverChest,
		ArenaGoldChest,

		// abilities
		AbilityCharge,
		NukeCharge,
		HealCharge,
		ShieldCharge,
		Shield,
		ExtraDPT,
		ExtraDPTCharge,
		ExtraCC,
		ExtraCCCharge,
		AutoFire,
		AutoFireCharge,
		ResetAbilityTimers,
		AbilityDurationBoost,

		// boosts
		DoubleDamage,
		DoubleLife,
		GoldBoost,
		GoldBoost4,
		AutoTapBoost,
		DamageBoost,
		DamageBoost4x,
		DamageBoost8x,
		PremiumDamageBoost,
		PremiumDamageBoost2,
		PremiumDamageBoost3,
		PremiumDamageBoost4,
		LifeBoost2x,
		LifeBoost4x,
		LifeBoost8x,

		// timed bonuses
		GoldBoostTimed,
		WeaponDamageTimed,
		LifeBoostTimed,
		MinionSpeedTimed,
		MonsterLifeTimed,
		MinionDamageTimed,
		MonsterGoldTimed,

		// permanent boosts (magic box and VIP)
		MonsterGoldBoostPermanent,
		IdleGoldBoostPermanent,
		SkipAdsPermanent,
		SkipLevelsBoost,
		EnergyBoostPermanent,
		AutoAttackBoostPermanent,
		CreditBoostPermanent,
		VipPointsBoost,
		GoldBoostPermanent,
		DailyAdsTimeBoost,
		FugitiveRewardsBoost,
	}
}
