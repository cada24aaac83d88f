/*
 * Keeps a notification count for one guild: pending join requests, boss hunt rewards and gifts,
 * plus unseen chat messages. Bind moves the four event subscriptions from the previous guild to
 * the new one and counts once. The count is rebuilt from scratch on each event rather than
 * adjusted.
 */
using UnityEngine;

public class GuildNotifications {
    public int count { get; protected set; }
    private Guild guild;

    public GuildNotifications() {
        this.count = 0;
    }

    public void Bind(Guild guild) {
        // Unsubscribing from the old guild first stops its events from recounting against the new
        // one.
        if(this.guild != null) {
            this.guild.onPendingRequestChanged -= CountNotifications;
            this.guild.onBossHuntRewardsChanged -= CountNotifications;
            this.guild.onGiftsChanged -= CountNotifications;
            this.guild.chat.onReadStatusRefreshed -= CountNotifications;
        }

        this.guild = guild;
        // Binding null drops the subscriptions but keeps the last count.
        if(guild != null) {
            guild.onPendingRequestChanged += CountNotifications;
            guild.onBossHuntRewardsChanged += CountNotifications;
            guild.onGiftsChanged += CountNotifications;
            guild.chat.onReadStatusRefreshed += CountNotifications;

            CountNotifications();
        }
    }

    private void CountNotifications() {
        if(this.guild == null) {
            Debug.LogWarning("[GuildNotifications] Cannot count notifications. No guild set.");
            return;
        }

        // For example, 2 requests, 1 reward, 0 gifts and 5 unseen messages give 8.
        this.count = 0;
        this.count += guild.pendingRequests.Count;
        this.count += guild.pendingRewards.Count;
        this.count += guild.pendingGifts.Count;
        this.count += guild.chat.unseenMessages;
    }
}
