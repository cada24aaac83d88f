/*
 * Gathers the monster assets of one asset bundle and, in Commit, registers each monster listed in
 * the bundle's monster table that has both a prefab and a portrait. AppendResource receives asset
 * file names one at a time and sorts them by extension and name into prefabs, portraits, the
 * table, and locale rows. Commit must follow all appends; it adds the parameters to the game
 * manager, side-loads the graphics, and then merges the locales.
 */
using System.Collections.Generic;
using UnityEngine;

public class DLCMonsterLoader {
    List<CSVData> tableOfContents;
    List<CSVData> locales;
    Dictionary<string, GameObject> prefabs;
    Dictionary<string, Texture2D> portraits;

    public DLCMonsterLoader() {
        locales = new List<CSVData>();
        prefabs = new Dictionary<string, GameObject>();
        portraits = new Dictionary<string, Texture2D>();
    }

    public void AppendResource(AssetBundle bundle, string name, string pathInBundle) {
        char[] separators = new char[] { '.' };
        // File names are split on dots, so goblin.prefab gives goblin and prefab; names without a
        // dot are ignored.
        string[] components = name.Split(separators);

        if (components.Length == 1) {
            return;
        }

        string extension = components[components.Length - 1];

        if (extension == "prefab") { // This is our actual prefab
            GameObject prefab = bundle.LoadAsset<GameObject>(pathInBundle);

            if (prefab != null) {
                // Prefabs are keyed by the part before the first dot, which must match the table's
                // index column.
                prefabs[components[0]] = prefab;
            }
        } else if (name == "monsterstoc.txt") {
            TextAsset monsterAsset = bundle.LoadAsset<TextAsset>(pathInBundle);
            CSVReadAction reader = new CSVReadAction(monsterAsset.bytes);

            // A later monsterstoc.txt replaces the table, while locale rows accumulate across
            // files.
            tableOfContents = reader.data;
        } else if (name == "monstersloc.txt") {
            TextAsset monsterLocale = bundle.LoadAsset<TextAsset>(pathInBundle);
            CSVReadAction reader = new CSVReadAction(monsterLocale.bytes);

            locales.AddRange(reader.data);
        }

        // This check runs independently of the branches above; for example, goblin_portrait.png is
        // stored under goblin.
        if (components[0].Contains("_portrait")) {
            // This is a portrait
            string trimmed = components[0].Replace("_portrait", string.Empty);
            Texture2D portrait = bundle.LoadAsset<Texture2D>(pathInBundle);
            portraits[trimmed] = portrait;
        }
    }

    public void Commit() {
        if (tableOfContents == null) {
            return;
        }

        for (int i = 0; i < tableOfContents.Count; i++) {
            string index = tableOfContents[i]["index"];
            string skelName = tableOfContents[i]["skeleton"];
            string skinName = tableOfContents[i]["skin"];

            // A monster without a matching prefab or portrait is skipped with a warning, and the
            // locales are merged regardless.
            if (!prefabs.ContainsKey(index) || !portraits.ContainsKey(index)) {
                Debug.LogWarning("[DLCMonsterLoader] " + index + " is missing components.");
                continue;
            }

            // This monster is valid
            GameManager.Instance.allMonsterParameters.Add(tableOfContents[i]);
            GraphicsManager.Instance.SideLoadMonster(prefabs[index], index, skelName, skinName, portraits[index]);
        }

        // Append locales
        Locale.AppendStrings(locales, true);
    }
}
