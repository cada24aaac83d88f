/*
 * Holds one location's settings that Level.Load reads: boss index, monster count and monster
 * level.
 */
using UnityEngine;
using MsgPack.Serialization;

public class Location
{
    public string locationName;
    public string backgroundImage;
    public string bossIndex;
    public int numberOfMonsters;
	public int monsterLevel;
	public BonusObject locationReward;

    public Location()
    {

    }

}
