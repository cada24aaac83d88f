/*
 * Shows a special-offer modal for the product named by productKey. It fills three reward slots
 * with localized names, tap hints and icons, then the store price, VIP points and an optional
 * multiplier, and plays the show clip. Hide plays the hide clip, and an animation event then calls
 * AnimationComplete. On the hide clip it sends an offer-view analytics event, shows a
 * limited-offer prompt once if the offer was not bought, and destroys the window through
 * GameplayScene. _animInProgress is set when either clip starts and cleared in AnimationComplete.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferWindow : ModalWindow
{
    /// <summary>
    /// Cached in Awake; Show and Hide both play clips on it, so Awake must have run first.
    /// </summary>
    private Animator _animator;
    /// <summary>
    /// Stays true from the start of a show or hide clip until AnimationComplete; while it is true
    /// Hide does nothing, but Show does not check it.
    /// </summary>
    protected bool _animInProgress;

    /// <summary>
    /// Key for every store lookup here: offer objects, product, VIP points, multiplier and the
    /// specialOffers entry read in AnimationComplete.
    /// </summary>
    public string productKey;
    /// <summary>
    /// objectNames, objectSubtitles and iconRoots are parallel by slot and each needs at least
    /// three elements, since InitializeWindow writes indices 0 to 2.
    /// </summary>
    public Text[] objectNames;
    public Text[] objectSubtitles;
    public RectTransform[] iconRoots;
    public Text price;
    public Text vipPoints;
    /// <summary>
    /// Optional; InitializeWindow skips it when it is null.
    /// </summary>
    public Text multiplier;

    void Awake ()
    {
        _animator = GetComponent<Animator> ();
    }

    public void Show ()
    {
        // With no key the window stays inactive and nothing is filled or animated.
        if (productKey == null) {
            return;
        }

        // Content is filled before activation, and the show clip restarts from normalized time 0.
        InitializeWindow ();

        gameObject.SetActive (true);
        _animator.Play ("show_animation", -1, 0);
        _animInProgress = true;
    }

    private void InitializeWindow ()
    {
        BonusObject[] bonusObjects = StoreManager.Instance.GetSpecialOfferObjects (productKey);

        // Exactly three slots are filled, so GetSpecialOfferObjects must return at least three
        // entries for this key.
        for (int i = 0; i < 3; ++i) {
            objectNames [i].text = CommonUtils.GetBonusObjectNameLocalized (bonusObjects [i], true).ToUpper ();

            BonusObject bonusObject = bonusObjects [i];

            // These subtitle branches match OnObjectTap: objects and artefacts open a stats view,
            // the four damage boosts open an info popup, and other types get no hint because
            // tapping them does nothing.
            if (bonusObject.bonusType == BonusType.Object || bonusObject.bonusType == BonusType.Artefact) {
                objectSubtitles [i].text = Locale.GetString ("TAP_FOR_STATS");
            } else if (bonusObject.bonusType == BonusType.PremiumDamageBoost || bonusObject.bonusType == BonusType.PremiumDamageBoost2 || bonusObject.bonusType == BonusType.PremiumDamageBoost3 || bonusObject.bonusType == BonusType.PremiumDamageBoost4) {
                objectSubtitles [i].text = Locale.GetString ("TAP_FOR_INFO");
            } else {
                objectSubtitles [i].text = string.Empty;
            }

            GraphicsManager.Instance.GetBonusSpriteForType (bonusObject.bonusType, bonusObject.inventoryItemId, iconRoots [i], true);
        }

        StoreProduct product = StoreManager.Instance.GetInAppPurchaseForKey (productKey);
        // Before the store products are initialized the label shows "???" and
        // product.formattedPrice is not read.
        price.text = StoreManager.Instance.productsInitialized ? product.formattedPrice : "???";

        vipPoints.text = Locale.GetString ("VIP_POINTS_AMOUNT", StoreManager.Instance.GetVipPointsAmountForCreditsPack (productKey)).ToUpper ();

        if (multiplier != null) {
            // The multiplier is truncated by the int cast, so 2.5 would show "x2".
            multiplier.text = string.Format ("x{0}", (int)StoreManager.Instance.GetOfferMultiplier (productKey));
        }
    }

    public void OnBackButton ()
    {
        Hide ();
    }

    public void Hide ()
    {
        // A running clip blocks Hide, including the show clip, so a back press during the show
        // animation is ignored; an inactive window is also left alone.
        if (_animInProgress) {
            return;
        }

        if (!gameObject.activeInHierarchy) {
            return;
        }

        _animator.Play ("hide_animation", -1, 0);
        _animInProgress = true;
    }

    public void OnBuyButton ()
    {
        // The window stays open; buying does not hide it.
        StoreManager.Instance.LaunchInAppPurchaseWithKey (productKey, string.Empty);
    }

    public void AnimationComplete (string animName)
    {
        // Only the hide clip leads to analytics and destruction; the show clip just clears the
        // flag below.
        if (animName.Equals ("hide_animation")) {
            // On the first close the event is sent with true and the prompt appears only if not
            // purchased; promptShown is then set, so later closes take the else branch and send
            // false. The specialOffers indexer needs an entry for productKey.
            if (!StoreManager.Instance.specialOffers [productKey].promptShown) {
                AnalyticsManager.Instance.SendOfferViewEvent (true, StoreManager.Instance.specialOffers [productKey].purchased, productKey);

                if (!StoreManager.Instance.specialOffers [productKey].purchased) {
                    string offerText = Locale.GetString ("LIMITED_OFFER_STORE");
                    GameplayScene.Instance.confirmationWindow.ShowWithTitle (Locale.GetString ("OFFER").ToUpper (), offerText, true, null);
                }

                StoreManager.Instance.specialOffers [productKey].promptShown = true;
            } else {
                AnalyticsManager.Instance.SendOfferViewEvent (false, StoreManager.Instance.specialOffers [productKey].purchased, productKey);
            }

            // The flag is still cleared below after the destroy request.
            GameplayScene.Instance.DestroyModalWindow (this);
        }

        _animInProgress = false;
    }

    public virtual void Update ()
    {
        // Polled every frame, so the back key goes through the same guarded Hide path.
        if (CommonUtils.BackKeyPressed ()) {
            OnBackButton ();
        }
    }

    public void OnObjectTap (int index)
    {
        // Objects are looked up again on each tap; index is the slot number from 0 to 2.
        BonusObject[] bonusObjects = StoreManager.Instance.GetSpecialOfferObjects (productKey);
        BonusObject bonusObject = bonusObjects [index];

        if (bonusObject.bonusType == BonusType.Object) {
            // Objects are fetched by id and cast to UpgradableObject, while artefacts use the
            // typed lookup with ItemType.Artefact.
            UpgradableObject upgradableObject = (UpgradableObject)InventoryManager.Instance.GetInventoryItem (bonusObject.inventoryItemId);
            GameplayScene.Instance.objectDetailsWindow.SetTargetObject (upgradableObject);
            GameplayScene.Instance.objectDetailsWindow.Show (false);

            SoundManager.Instance.PlayInterfaceTapSound ();
        } else if (bonusObject.bonusType == BonusType.Artefact) {
            Artefact artefact = (Artefact)InventoryManager.Instance.GetInventoryItemOfType (bonusObject.inventoryItemId, ItemType.Artefact);
            GameplayScene.Instance.artefactDetailsWindow.SetArtefact (artefact);
            GameplayScene.Instance.artefactDetailsWindow.Show (false);

            SoundManager.Instance.PlayInterfaceTapSound ();
        } else if (bonusObject.bonusType == BonusType.PremiumDamageBoost || bonusObject.bonusType == BonusType.PremiumDamageBoost2 || bonusObject.bonusType == BonusType.PremiumDamageBoost3 || bonusObject.bonusType == BonusType.PremiumDamageBoost4) {
            // Boost types open the bonus confirmation without the tap sound; any other type does
            // nothing.
            GameplayScene.Instance.bonusConfirmation.ShowForBonusObject (bonusObject, 0d, 0d, null, false);
        }
    }
}
