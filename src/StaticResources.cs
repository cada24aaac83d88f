/*
 * Holds inspector-assigned fonts and mission sprites on a scene object named "StaticResources",
 * found by name on first access and cached; GetFont returns the Russian font for the "ru_RU"
 * locale and the other font for every other locale.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SpriteRef 
{
	public string name;
	public Sprite sprite;

	public SpriteRef(string name, Sprite sprite) 	
	{
		this.name = name;
		this.sprite = sprite;
	}
}

public class StaticResources : MonoBehaviour
{
	[Tooltip("Fonts used by the swapper")]
	public Font curse;
	public Font russian;

	private static StaticResources _instance;
	public static StaticResources Instance 
	{
		get {
			if(_instance == null) {
				// Find only sees active objects, so a missing or inactive object makes
				// GetComponent throw here.
				_instance = GameObject.Find("StaticResources").GetComponent<StaticResources>() ;
			}
			return _instance;
		}
	}
	
	[Space(20)]
	[Tooltip("Sprites used by Missions")]
	public Sprite fugitive;
	public Sprite cosmicTV;
	public Sprite arena;
	public Sprite tappersLeague;
	public Sprite blessing;
	public Sprite evolution;
	public Sprite blessing2;
	public Sprite guilds;

	public static Font GetFont() {
		if(Locale.GetCurrentLocale() == "ru_RU") {
			return StaticResources.Instance.russian;
		}
		return StaticResources.Instance.curse;
	}
}
