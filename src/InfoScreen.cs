/*
 * Guild information sub-screen inside GuildScreen. Bind fills the labels from the parent's guild
 * and shows the edit button only to members ranked above a plain Member. Editing through
 * CreateGuildScreen refreshes both the header and these labels. Leaving the guild first shows a
 * confirmation that includes the join limits, and opens GuildPreScreen when the player confirms.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoScreen : IGuildSubScreen
{
    public Text leaderName;
    public Text lvlRequirement;
    public Text guildPower;
    public Text privacy;
    public Text memberCount;
    public Text[] guildBonuses;

    public Button editButton;

    public override void Bind(GuildScreen parent)
    {
        base.Bind(parent);

        // Without a local player nothing is filled in, because Refresh reads localPlayer.role.
        if (parent.guild.localPlayer == null)
        {
            Debug.LogWarning("[GuildInfoScreen] Local player is not set in the active guild.");
            return;
        }

        Refresh();

    }

    public void Refresh()
    {
        GuildMember leader = parent.guild.GetLeader();
        if(leader != null)
        {
            leaderName.text = parent.guild.GetLeader().nickname;
        }
        else
        {
            leaderName.text = Locale.GetString("ELEM_NONE");
        }
        
        lvlRequirement.text = parent.guild.levelRequirement + string.Empty;
        guildPower.text = parent.guild.totalPower + string.Empty;
        privacy.text = parent.guild.privacy == Guild.Privacy.Open ? Locale.GetString("GUILD_PRIVACY_OPEN") : Locale.GetString("GUILD_PRIVACY_CLOSED");
        memberCount.text = parent.guild.memberCount + "/" + Guild.maxMemberCount;

        // This relies on the order of the Role enum: every role declared after Member gets the
        // edit button.
        if (parent.guild.localPlayer.role > GuildMember.Role.Member)
        {
            editButton.gameObject.SetActive(true);
        }
        else
        {
            editButton.gameObject.SetActive(false);
        }

        // Fills the bonuses for the first three ItemType values, so guildBonuses needs at least
        // three entries.
        for (int i = 0; i < 3; i++)
        {
            ItemType iType = (ItemType)i;
            guildBonuses[i].text = string.Format("{0}%", parent.guild.GetGuildBonusForType(iType));
        }
    }

    public void OnEditGuild()
    {
        CreateGuildScreen.Spawn(parent.guild, OnGuildEdited);
    }

    private void OnGuildEdited()
    {
        // The guild's edits can change what the header shows, so the header is refreshed along
        // with this screen.
        header.Refresh();
        Refresh();
    }

    public void OnSwitchGuild()
    {
        // The interval is stored in seconds and shown in hours; for example, 7200 gives 2.0.
        double timeEachJoins = GuildManager.Instance.intervalForMaxJoin / 3600.0;

        if (GuildManager.Instance.maxJoinPerDay == 1)
        {
            string title = Locale.GetString("GUILD_INFO_LEAVE");
            string message = Locale.GetString("LEAVE_GUILD_CONFIRMATION") + "\n" + Locale.GetString("JOIN_GUILD_ONCE", timeEachJoins);
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, false, ConfirmationWindowClosed);
        }
        else
        {
            string title = Locale.GetString("GUILD_INFO_LEAVE");
            string message = Locale.GetString("LEAVE_GUILD_CONFIRMATION") + "\n" + Locale.GetString("JOIN_GUILD_MULTIPLE", GuildManager.Instance.maxJoinPerDay, timeEachJoins);
            GameplayScene.Instance.confirmationWindow.ShowWithTitle(title, message, false, ConfirmationWindowClosed);
        }
    }

    public void ConfirmationWindowClosed(bool optionYESChosen)
    {
        // Only a "yes" answer opens GuildPreScreen; declining leaves the screen as it is.
        if (optionYESChosen)
        {
            GuildPreScreen.Spawn();
        }
    }

    public void OnGuildLeft()
    {
        // Closes the whole GuildScreen, not just this sub-screen.
        parent.OnCloseButton();
    }
}
