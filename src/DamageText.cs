/*
 * Drives a floating combat label. SetDamage fills the Text with either a formatted number or a
 * localized word, depending on the hit type, and starts the matching Animator state.
 * AnimationEnded hands the label's parent object back to the object pool manager. Awake caches
 * both components, so SetDamage depends on Awake having run.
 */
using UnityEngine;
using UnityEngine.UI;

class DamageText : MonoBehaviour
{
    private Text _text;
    private Animator _animator;

    private void Awake() 
    {
        _text = GetComponent<Text>();
        _animator = GetComponent<Animator>();
    }

    public void SetDamage(double damage, HitType hitType)
    {
        // This sets the default text, so a hit type with no case still shows the formatted number
        // but starts no animation.
        _text.text = CommonUtils.FormatNumber(damage, true);

        switch (hitType) 
        {
        case HitType.Normal:
            _text.text = CommonUtils.FormatNumber(damage, true);
            PlayAnimation("damage_animation");
            break;
        case HitType.Pet:
            _text.text = CommonUtils.FormatNumber(damage, true);
            PlayAnimation("pet_damage_animation");
            break;
        case HitType.Critical:
            _text.text = CommonUtils.FormatNumber(damage, true);
            PlayAnimation("critical_damage_animation");
            break;
        case HitType.MegaHit:
            _text.text = CommonUtils.FormatNumber(damage, true);
            PlayAnimation("mega_hit_animation");
            break;
        case HitType.KillingBlow :
            // Killing blows reuse the mega hit animation and also shake the screen.
            _text.text = Locale.GetString("KILLING_BLOW");
            PlayAnimation("mega_hit_animation");
            GameplayScene.Instance.PlayShakeScreenEffect();
            break;
        case HitType.MonsterDodge :
            _text.text = Locale.GetString("DODGE");
            // Monster dodges share the monster heal animation.
            PlayAnimation("monster_heal_animation");
            break;
        case HitType.MonsterHeal :
            _text.text = Locale.GetString("HEAL");
            PlayAnimation("monster_heal_animation");
            break;
        case HitType.DoubleKill :
            _text.text = Locale.GetString("DOUBLE_KILL");
            PlayAnimation("mega_hit_animation");
            break;
        case HitType.Dodge:
            _text.text = Locale.GetString("DODGE");
            PlayAnimation("hero_damage_animation");
            break;
        case HitType.Miss:
            _text.text = Locale.GetString("MISSFIRE");
            PlayAnimation("hero_damage_animation");
            break;
        case HitType.Revive:
            _text.text = Locale.GetString("REVIVE");
            PlayAnimation("hero_damage_animation");
            break;
        case HitType.Heal:
            _text.text = Locale.GetString("HEAL");
            PlayAnimation("critical_damage_animation");
            break;
        case HitType.Hero:
            _text.text = CommonUtils.FormatNumber(damage, true);
            // A negative hero value such as -50 uses the critical animation, while zero and
            // positive values use the hero animation.
            if (damage >= 0)
            {
                PlayAnimation("hero_damage_animation");
            }
            else
            {
                PlayAnimation("critical_damage_animation");
                
            }

            break;

        case HitType.Stun :
            _text.text = Locale.GetString("STUN");
            PlayAnimation("mega_hit_animation");
            break;
        }
    }

    /// <summary>
    /// Plays the named state directly on the cached Animator; each name passed in must exist in its
    /// controller.
    /// </summary>
    public void PlayAnimation(string animationName)
    {
        _animator.Play(animationName);
    }

    public void AnimationEnded()
    {
        // The pooled object is the parent, so this component sits on a child of the pooled root,
        // which goes to the pool manager under PoolId.DamageText.
        ObjectPoolManager.Instance.Destroy(PoolId.DamageText, gameObject.transform.parent.gameObject);
    }
}
