/*
 * Modal asking to confirm a stage reset for a credit price. Spawn loads it from Resources under
 * uiRoot. Awake starts the show clip, and the buttons are ignored while any clip runs. YES calls
 * the handler with true if credits suffice, otherwise it opens the not-enough-credits window. NO,
 * back and background all call the handler with false. Every path plays the hide clip, and its
 * completion destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ResetStageWindow : ModalWindow {
    public Button buttonYES;
    public Button buttonNO;
    public Text label;
    public Text price;
    public GameObject icon;

    /// <summary>
    /// Set by Spawn; it may be null, and every call checks it.
    /// </summary>
    private Action<bool> handler;

    private Animator _animator;
    protected bool _animInProgress;

    /// <summary>
    /// A price of exactly 0 is shown as free with the icon hidden.
    /// </summary>
    protected double creditPrice;
    
    void Awake()
    {
        _animator = GetComponent<Animator>();

        // The show clip starts on instantiation, so input is blocked until its completion event
        // clears the flag.
        _animator.Play("show_animation", -1, 0);
        _animInProgress = true;
    }

    public virtual void Update()
    {
        if (CommonUtils.BackKeyPressed())
        {
            // Called every frame on the back key; the flag guard in OnNOButton drops it during
            // clips.
            OnNOButton();
        }
    }

    public void OnBackgroundTouch()
    {
        if (_animInProgress)
        {
            return;
        }

        OnCloseButton();
    }

    public void OnCloseButton()
    {
        if (_animInProgress)
        {
            return;
        }

        if (handler != null)
        {
            handler(false);
        }

        _animator.Play("hide_animation", -1, 0);
        _animInProgress = true;

        SoundManager.Instance.PlayInterfaceTapSound();
    }

    public void OnYESButton()
    {
        if (_animInProgress)
        {
            return;
        }

        // The comparison is inclusive, so 50 credits against a price of 50 passes.
        if (InventoryManager.Instance.totalCredits >= creditPrice) {
            if (handler != null) {
                handler(true);
            }

            SoundManager.Instance.PlayInterfaceTapSound();
        } else {
            // On a shortfall the handler is not called, yet the window still hides below.
            GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
            SoundManager.Instance.PlayInterfaceErrorSound ();
        }
        
        _animator.Play("hide_animation", -1, 0);
        _animInProgress = true;
    }

    public void OnNOButton()
    {
        if (_animInProgress)
        {
            return;
        }
        
        OnCloseButton();
    }

    /// <summary>
    /// YES in the not-enough-credits window opens the main store chest screen and backs out of the
    /// evolve window.
    /// </summary>
    private void OnNotEnoughCreditsClosed(bool optionYESChosen)
    {
        if (optionYESChosen)
        {
            InventoryScreen.Instance.ShowChestScreen(false, true, "mainStore", false);
            GameplayScene.Instance.evolveWindow.OnBackButton();
        }
    }

    public void AnimationComplete(string animName)
    {
        if (animName.Equals("hide_animation"))
        {
            // Only the hide clip destroys the window; the show clip just unblocks input.
            Destroy(gameObject);
        }
        
        _animInProgress = false;
    }

    public static ResetStageWindow Spawn(double creditPrice, Action<bool> handler)
    {
        GameObject prefab = Resources.Load<GameObject> ("Hud/ResetStageWindow");
        GameObject window = Instantiate (prefab);
        // With worldPositionStays false, the prefab keeps its local layout under uiRoot.
        window.transform.SetParent (GameplayScene.Instance.uiRoot, false);

        ResetStageWindow resetWindow = window.GetComponent<ResetStageWindow> ();
        resetWindow.creditPrice = creditPrice;
        resetWindow.handler = handler;

        if (creditPrice == 0) {
            resetWindow.price.text = "(" + Locale.GetString("FREE") + ")";
            resetWindow.icon.SetActive(false);
        } else {
            // "F0" rounds to a whole number, so 1234.6 shows "1235".
            resetWindow.price.text = creditPrice.ToString("F0");
        }

        return resetWindow;
    }
}
