/*
 * Shows a modal consent window built from a Resources prefab, lets the player read the terms of
 * use or privacy policy in a scrollable panel, and records consent on accept. Spawn instantiates
 * the window and stores the callback, while Awake plays the show animation, registers the window
 * with the scene and calls LoadLegal. Accepting sets the consent flags, saves and plays the hide
 * animation, whose animation event has the scene destroy the window; OnDestroy then clears
 * Instance and runs the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// GDPR consent window
/// </summary>
public class GDPRScreen : ModalWindow
{
    /// <summary>
    /// Refers to the most recently spawned window and is reset to null in OnDestroy.
    /// </summary>
    public static GDPRScreen Instance;

    public GameObject textPanel;
    public Text textTitle;
    public RectTransform contentParent;
    public ScrollRect scrollRect;

    /// <summary>
    /// Keeps OnAccept from restarting the hide animation while one is playing; AnimationComplete
    /// clears it.
    /// </summary>
    protected bool animInProgress = false;
    protected Animator _animator;
    UnityAction callback;

    /// <summary>
    /// Spawn GDPR consent window
    /// </summary>
    public static GDPRScreen Spawn(UnityAction callback)
    {
        GameObject prefab = Resources.Load<GameObject>("Hud/GDPRScreen");
        // Awake runs inside Instantiate, so the show animation and scene registration happen
        // before the callback is assigned below.
        GameObject window = Instantiate(prefab, GameplayScene.Instance.uiRoot);
        GDPRScreen window_comp = window.GetComponent<GDPRScreen>();
        GDPRScreen.Instance = window_comp;
        Instance.callback = callback;
        return window_comp;
    }

    protected virtual void Awake()
    {
        _animator = GetComponent<Animator>();

        _animator.Play("show_animation", -1, 0f);

        // add this window to game scene
        GameplayScene.Instance.AddModalWindow(this);

        DravaRio.TPUserConsent.LoadLegal(this);
    }

    public void OnViewTermsOfUse()
    {
        string str = DravaRio.TPUserConsent.TermsAndConditions;
        // A null text leaves the panel closed and shows an error dialog instead.
        if (str == null)
        {
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(),
                Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
            return;
        }
        textTitle.text = Locale.GetString("TERMS_OF_USE");
        PopulateContent(str);
        this.textPanel.SetActive(true);
    }

    public void OnViewPrivacyPolicy()
    {
        string str = DravaRio.TPUserConsent.PrivacyPolicy;
        if (str == null)
        {
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(Locale.GetString("ERROR").ToUpper(),
                Locale.GetString("FEATURE_LOCKED_NETWORK"), true);
            return;
        }
        textTitle.text = Locale.GetString("PRIVACY_POLICY");
        PopulateContent(str);
        this.textPanel.SetActive(true);
    }

    private void PopulateContent(string text)
    {
        // destroy previous content
        foreach (Transform child in contentParent)
        {
            // Removes lines from a previously shown document so switching between the two texts
            // doesn't stack them.
            Destroy(child.gameObject);
        }

        // add paragraphs text, autmatic sizeing
        const int fontSize = 42;
        // With "\r\n" endings, "A\r\n\r\nB" splits into "A\r", "\r" and "B"; the lone "\r" has
        // length 1 and is skipped below.
        string[] lines = text.Split(new char[1] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int iLine = 0; iLine < lines.Length; iLine++)
        {
            // ignores the \r char
            if (lines[iLine].Length == 1)
                continue;

            GameObject line = new GameObject("line", typeof(RectTransform));
            Text comp = line.AddComponent<Text>();
            comp.fontSize = fontSize;
            comp.color = Color.black;
            comp.font = StaticResources.GetFont();
            comp.text = lines[iLine];
            line.transform.SetParent(contentParent, false);

            // Add a content size fitter and set it to the preferred size
            ContentSizeFitter fitter = line.AddComponent<ContentSizeFitter>();
            // Sets each line's height to its text's preferred height.
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
        // A value of 1 scrolls to the top, so each document opens at its start.
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    public void OnAccept()
    {
        DravaRio.TPUserConsent.HasConsent = true;
        GameStateManager.Instance.gdprAccepted = true;
        // Consent is saved before the animInProgress check, so a repeated tap saves again but
        // starts no second hide animation.
        GameStateManager.Instance.SaveToFile(false);
        if (animInProgress) return;

        _animator.Play("hide_animation", -1, 0f);
        animInProgress = true;
    }

    public void OnCloseText()
    {
        this.textPanel.SetActive(false);
    }

    /// <summary>
    /// Method called in animation event frame
    /// </summary>
    public void AnimationComplete(string animName)
    {
        // Any other animation name only clears animInProgress.
        if (animName.Equals("hide_animation"))
        {
            GameplayScene.Instance.DestroyModalWindow(this);
        }
        animInProgress = false;
    }

    private void OnDestroy()
    {
        Instance = null;
        // Runs whenever the window is destroyed, not only after accept.
        if (callback != null) 
            callback();
    }
}
