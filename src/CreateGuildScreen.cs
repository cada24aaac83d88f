/*
 * Runs the popup that creates a guild or, when spawned with an existing guild, edits it. Spawn
 * stores the target guild and callback after Instantiate, and Start then fills the fields from
 * that guild, switches the labels to edit text and hides the price. OnAction rejects names that
 * the bad-word filter flags or that are empty. It then builds GuildData from the fields and the
 * picked shield and banner ids, and starts either the create coroutine, if enough credits are
 * held, or the update coroutine. Credits are only deducted in OnGuildCreated, once creation
 * reports back.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreateGuildScreen : BaseGuildPopup {
    public Text title;
    public InputField guildName;
    public InputField guildDescription;
    public Image shield;
    public Image banner;
    public ToggleGroup privacy;
    public Toggle openGuild;
    public Toggle privateGuild;
    public InputField levelRequirement;
    public GameObject priceRoot;
    public Text price;
    public Text actionLabel;

    private string chosenShield;
    private string chosenBanner;
    private Guild guildToEdit;
    private UnityAction onEditDone;
    /// <summary>
    /// Fallback value passed to the remote config lookup in Awake.
    /// </summary>
    int createPrice = 250;

    public static CreateGuildScreen Spawn(Guild guild = null, UnityAction onEditDone = null) {
        var prefab = Resources.Load<GameObject>("Hud/Guilds/CreateGuild");
        var go = GameObject.Instantiate<GameObject>(prefab, GameplayScene.Instance.uiRoot);
        var cgs = go.GetComponent<CreateGuildScreen>();
        // These are assigned after Awake has already run but before Start, which is why the edit
        // setup lives in Start.
        cgs.guildToEdit = guild;
        cgs.onEditDone = onEditDone;
        return cgs;
    }

    protected override void Awake() {
        base.Awake();

        // Defaults for a new guild; Start overwrites them with the guild's ids in edit mode.
        this.chosenShield = "BIO";
        this.chosenBanner = "ABYSS";

        // Every character typed into the name is converted to upper case.
        guildName.onValidateInput += (string input, int charIndex, char addedChar) => { return ForceUpper(addedChar); };
        createPrice = SwrveManager.Instance.GetGuildConfigParameter<int>("creation_price", createPrice);
        price.text = "" + createPrice;
    }

    private void Start() {
        if(guildToEdit == null) {
            return;
        }

        var titleLocalizedText = title.GetComponent<LocalizedText>();
        titleLocalizedText.textId = "GUILD_INFO_EDIT_TITLE";

        guildName.text = guildToEdit.name;
        // The guild name cannot be changed when editing.
        guildName.interactable = false;

        guildDescription.text = guildToEdit.description;

        shield.sprite = GuildResources.GetShield(guildToEdit.shieldId);
        banner.sprite = GuildResources.GetBanner(guildToEdit.bannerId);

        openGuild.isOn = guildToEdit.privacy == Guild.Privacy.Open;
        privateGuild.isOn = guildToEdit.privacy == Guild.Privacy.Private;

        levelRequirement.text = guildToEdit.levelRequirement + "";

        priceRoot.SetActive(false);
        var actionLocalizedText = actionLabel.GetComponent<LocalizedText>();
        actionLocalizedText.textId = "GUILD_INFO_EDIT_COMMIT";

        this.chosenBanner = guildToEdit.bannerId;
        this.chosenShield = guildToEdit.shieldId;
    }

    public void OnGuildDescriptionEdited() {
        // Bad words in the description are replaced each time editing ends.
        guildDescription.text = Crosstales.BWF.BWFManager.ReplaceAll(guildDescription.text, Crosstales.BWF.Model.ManagerMask.BadWord, new string[] { });
    }

    public void OnStartShieldPick() {
        GuildShieldPicker.Spawn(chosenShield, OnShieldPicked);
    }

    void OnShieldPicked(string shieldId, Sprite newSprite) {
        chosenShield = shieldId;
        shield.sprite = newSprite;
    }

    public void OnStartBannerPick() {
        GuildBannerPicker.Spawn(chosenBanner, OnBannerPicked);
    }

    void OnBannerPicked(string bannerId, Sprite newSprite) {
        chosenBanner = bannerId;
        banner.sprite = newSprite;
    }

    public void OnAction() {
        // Any match from the bad-word filter rejects the name before the empty-name check runs.
        if(Crosstales.BWF.BWFManager.GetAll(guildName.text, Crosstales.BWF.Model.ManagerMask.BadWord, new string[] { }).Count > 0) {
            var errorTitle = Locale.GetString("GUILD_ERROR_NAUGHTY_TITLE");
            var errorMessage = Locale.GetString("GUILD_ERROR_NAUGHTY");
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(errorTitle, errorMessage);
            return;
        }

        var closed = false;
        // Privacy is read from the name of the active toggle: only a toggle named "Close" marks
        // the guild as private.
        foreach(var t in privacy.ActiveToggles()) {
            if(t.name == "Close") {
                closed = true;
            }
        }

        if(guildName.text.Length == 0) {
            var errorTitle = Locale.GetString("GUILD_ERROR_TITLE");
            var errorMessage = Locale.GetString("GUILD_ERROR_NO_NAME");
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(errorTitle, errorMessage);
            return;
        }

        // An empty level requirement is saved as 0, and so is one that is not a whole number.
        if(levelRequirement.text.Length == 0) {
            levelRequirement.text = "0";
        }

        var data = new GuildData();
        data.name = guildName.text;
        data.description = guildDescription.text;
        data.isPrivate = closed;
        int.TryParse(levelRequirement.text, out data.levelRequirement);
        data.bannerId = chosenBanner;
        data.shieldId = chosenShield;
        if(guildToEdit == null) {
            // Credits are only compared here; the deduction happens in OnGuildCreated.
            if(createPrice <= InventoryManager.Instance.totalCredits) {
                StartCoroutine(GuildManager.Instance.CreateGuild(data, OnGuildCreated));
            }
            else {
                GameplayScene.Instance.notEnoughCredits.ShowWithDelegate(OnNotEnoughCreditsClosed);
            }
        }
        else {
            // Editing an existing guild costs nothing.
            StartCoroutine(GuildManager.Instance.UpdateGuild(guildToEdit, data, OnGuildEdited));
        }
    }

    void OnNotEnoughCreditsClosed(bool optionYESChosen) {
        // Choosing yes clears the guild popups and opens the store.
        if(optionYESChosen) {
            GuildHudStack.ClearAllPopups();
            InventoryScreen.Instance.ShowChestScreen(false, true, "mainStore");
        }
    }

    public void OnGuildCreated(Guild g) {
        // The price is taken only after creation succeeds, so a failed request costs nothing.
        InventoryManager.Instance.totalCredits -= createPrice;
        AnalyticsManager.Instance.SendCreditsSpendEvent(createPrice, "create_guild", "create_guild", "guild", 1, 0);
        GuildHudStack.ClearAllPopups();
        g.Initialize();
        GuildScreen.Spawn(g);
    }

    public void OnGuildEdited() {
        GuildHudStack.ClearAllPopups();
        if(onEditDone != null) {
            onEditDone();
        }
    }

    /// <summary>
    /// Used by the name field's onValidateInput handler.
    /// </summary>
    char ForceUpper(char charToValidate) {
        return Char.ToUpper(charToValidate);
    }
}
