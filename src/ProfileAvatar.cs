/*
 * Holds one avatar's category, sprite and unlock, frame and viewed flags.
 */
using UnityEngine;

public struct ProfileAvatar
{
    public enum Category
    {
        Armor,
        LegendaryChest,
        Mission,
        Bundle,
        Unusued
    }
    public Category category;
    public string id;
    public Sprite picture;
    public bool unlocked;
    public bool hasLegendaryFrame;
    public bool viewed;

    /// <summary>
    /// With hasLegendaryFrame set, id "knight" becomes "L_knight"; otherwise id is returned
    /// unchanged.
    /// </summary>
    public string GetID()
    {
        if (hasLegendaryFrame)
        {
            return "L_" + id;
        }

        return id;
    }

}
