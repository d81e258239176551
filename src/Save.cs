/*
 * Persists heroes and options through PlayerPrefs. A hero is captured into HeroData, serialized
 * with BinaryFormatter, Base64-encoded and stored under a numbered slot key, with the hero name
 * kept under a sibling key. The slot for a name is found through two parallel lists on the main
 * camera's s2df_main_cam component, saveFiles and playerPrefsIndex, which GetFileList rebuilds by
 * scanning every slot below the stored maxSaveFiles counter. save and load both look names up in
 * those lists, so GetFileList must run before them and again after a new name has been saved.
 * Options are three integers stored under fixed keys.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class Save {
    //end to end symbols
    public static List<string> nameSymbols = new List<string>()    {
        "1",
        "2",
        "3",
        "4",
        "5",
        "6",
        "7",
        "8",
        "9",
        "0",
       
        "q",
        "w",
        "e",
        "r",
        "t",
        "y",
        "u",
        "i",
        "o",
        "p",
       
        "a",
        "s",
        "d",
        "f",
        "g",
        "h",
        "j",
        "k",
        "l",
       
        "z",
        "x",
        "c",
        "v",
        "b",
        "n",
        "m",
        "-",
        "_",
    };
    public static int nameMaxLen = 8;
    /// <summary>
    /// These are static initializers, so Application.persistentDataPath is read once, when Save is
    /// first touched; each path appends a subfolder name after a forward slash.
    /// </summary>
    public static string dataPath = Application.persistentDataPath;
    public static string savePath = Application.persistentDataPath + "/save";
    public static string optionsPath = Application.persistentDataPath + "/options";
    public static string screenshotPath = Application.persistentDataPath + "/screenshots";

    // Saving
    public static void save(GameObject obj, string heroName)
    {
        // Returns without writing anything for an empty name or when the object lacks either
        // obj_unit or obj_player.
        if (heroName.Length <= 0) return;
        obj_unit objUnitCompo = obj.GetComponent<obj_unit>();
        obj_player objPlayerCompo = obj.GetComponent<obj_player>();
        if (!objUnitCompo || !objPlayerCompo) return;

        s2df_main_cam cam = Camera.main.GetComponent<s2df_main_cam>();

        HeroData ToSave = new HeroData(obj, objUnitCompo, objPlayerCompo);

        // index is the name's position in cam.saveFiles, which lines up with cam.playerPrefsIndex;
        // the slot number stored there, not the list position, picks the PlayerPrefs keys.
        int index = cam.saveFiles.IndexOf(heroName);
        int maxIndex = PlayerPrefs.GetInt("maxSaveFiles", 0);

        int ppIndex = -1;
        // A name missing from the lists gets the next unused slot: with maxSaveFiles at 3 it is
        // written to slot 3 and the counter becomes 4. The lists are not updated here, so
        // GetFileList has to run before save or load can find this name.
        if (index < 0 || index >= cam.playerPrefsIndex.Count)
        {
            ppIndex = maxIndex;
            maxIndex++;
            PlayerPrefs.SetInt("maxSaveFiles", maxIndex);
        }
        else
        {
            // A known name overwrites the slot it already occupies.
            ppIndex = cam.playerPrefsIndex[index];
        }

        using (MemoryStream memStream = new MemoryStream())
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            // Both keys of a slot share its number, e.g. slot 2 uses sn2 for the name and sf2 for
            // the Base64 text of the serialized HeroData; PlayerPrefs.Save then writes the changed
            // prefs to disk.
            try
            {
                // Binary Serialization
                binFormatter.Serialize(memStream, ToSave);
                // Flush the stream for writing
                memStream.Flush();
                // Reset the position to zero before reading
                memStream.Position = 0;

                // save name
                PlayerPrefs.SetString("sn" + ppIndex, heroName);
                // save file
                PlayerPrefs.SetString("sf" + ppIndex, System.Convert.ToBase64String(memStream.ToArray()));
                // save
                PlayerPrefs.Save();
            }
            // Catch serialization errors
            catch (SerializationException e)
            {
                // Only serialization failures are caught; they are logged, and in that case
                // neither key of the slot is written.
                MonoBehaviour.print("[SAVE ERROR]: " + e.Message);
                }
        }
    }

    // Loading
    public static HeroData load(string heroName)
    {
        // Returns null for an empty name and on every failure below, logging the cause in each of
        // those later cases.
        if (heroName.Length <= 0) return null;
        s2df_main_cam cam = Camera.main.GetComponent<s2df_main_cam>();
        int index = cam.saveFiles.IndexOf(heroName);
        // The name must be in cam.saveFiles as filled by GetFileList; the bound on
        // playerPrefsIndex also covers the two lists differing in length.
        if (index < 0 || index >= cam.playerPrefsIndex.Count)
        {
            MonoBehaviour.print("[LOAD ERROR]: Invalid name '" + heroName+"'.");
            return null;
        }

        int maxIndex = PlayerPrefs.GetInt("maxSaveFiles", 0);
        int ppIndex = cam.playerPrefsIndex[index];
        // A slot outside 0..maxSaveFiles-1 is rejected, e.g. slot 5 when maxSaveFiles is 5.
        if (ppIndex < 0 || ppIndex >= maxIndex)
        {
            MonoBehaviour.print("[LOAD ERROR]: Invalid ppIndex '" + ppIndex+"' ("+heroName+").\nmaxSaveFiles: "+maxIndex);
            return null;
        }

        // load save file
        string s = PlayerPrefs.GetString("sf" + ppIndex, string.Empty);
        // An empty string is the GetString default here, so it marks a slot whose file key was
        // never written.
        if (s.Length <= 0)
        {
            MonoBehaviour.print("[LOAD ERROR]: File not found (" + heroName+").");
            return null;
        }

        HeroData loaded;
        // Reverses the Base64 encoding applied by save.
        byte[] bytes = System.Convert.FromBase64String(s);

        using (MemoryStream memStream = new MemoryStream(bytes))
        {
            BinaryFormatter binFormatter = new BinaryFormatter();
            // Set the position to the beginning of the stream.
            memStream.Seek(0, SeekOrigin.Begin);
            // Binary Deserialization.
            try
            {
                // The cast expects the bytes to hold a HeroData graph as written by save.
                loaded = (HeroData)binFormatter.Deserialize(memStream);
            }
            catch (SerializationException e)
            {
                MonoBehaviour.print("[LOAD ERROR]: " + e.Message);
                loaded = null;
            }
        }

        // null if deserialization threw a SerializationException, otherwise the restored hero.
        return loaded;
    }

    public static void GetFileList(List<string> saveFiles)
    {
        // The names list is cleared first, so it ends up empty when no slot was ever allocated;
        // playerPrefsIndex is cleared only when at least one slot exists.
        saveFiles.Clear();
        int maxIndex = PlayerPrefs.GetInt("maxSaveFiles", 0);
        if (maxIndex <= 0) return;

        s2df_main_cam cam = Camera.main.GetComponent<s2df_main_cam>();
        cam.playerPrefsIndex.Clear();
        // Every slot below the counter is checked and only those with a stored name are kept, so
        // list positions and slot numbers can differ: with slots 0 to 3 and slot 1 unnamed, the
        // names list gets three entries and playerPrefsIndex gets 0, 2, 3.
        for (int i = 0; i < maxIndex; i++)
        {
            string value = PlayerPrefs.GetString("sn" + i, string.Empty);
            if (value.Length > 0) {
                saveFiles.Add(value);
                cam.playerPrefsIndex.Add(i);
            }
        }
    }

    public static void CheckCreateDirectories()
    {
    }

    // ------------------------------ OPTIONS ------------------------------
    // saving
    public static void SaveOptions(int _kt, int _vs, int _vm, bool _fs, int _res)
    {
        // Writes the keyboard type and the two volume levels under fixed keys, then saves
        // PlayerPrefs.
        PlayerPrefs.SetInt("optionsKeyboardType", _kt);
        PlayerPrefs.SetInt("optionsVolSound", _vs);
        PlayerPrefs.SetInt("optionsVolMusic", _vm);
        PlayerPrefs.Save();
    }

    //loading
    public static bool OptionsFileExists()
    {
        // -1 is the default for a missing key, so any stored keyboard type of 0 or more counts as
        // saved options, while a stored negative value reads as none.
        int tmp = PlayerPrefs.GetInt("optionsKeyboardType", -1);
        if (tmp < 0) return false;
        return true;
    }

    public static OptionsData LoadOptions()
    {
        // Missing keys read as 0, so OptionsFileExists is needed to tell saved zeros apart from no
        // saved options.
        int kt = PlayerPrefs.GetInt("optionsKeyboardType");
        int vs = PlayerPrefs.GetInt("optionsVolSound");
        int vm = PlayerPrefs.GetInt("optionsVolMusic");
        bool fs = false;
        int res = 0;
        return new OptionsData(kt, vs, vm, fs, res);
    }

    public static void TakeScreenshot(bool highRes)
    {
    }
}


/// <summary>
/// Snapshot of a hero built from its obj_unit and obj_player components; being [Serializable] lets
/// BinaryFormatter in Save write it, which also requires every stored type, such as Item, to be
/// serializable.
/// </summary>
[System.Serializable]
public class HeroData {

    public int classID;
    public int gold;
    public int invSlots;
    public int unit_level; // exp level
    public int curEXP;
    public Item[] eq_items;
    public List<List<Item>> inventory;
    public int[] levelUpgrades;
    public int[] blessingAngel, blessingDevil;
    public float offR, defR;
    public string heroName;
    public int lastAdventureDungeon;
    public int gameVersion;
    public bool isHardcore;
    public int numDeaths;

    /// <summary>
    /// Start as null and stay null when a constructor exits early.
    /// </summary>
    public List<float> bestDungeonTime = null;
    public List<int> bestDungeonHit = null;

    /// <summary>
    /// Looks both components up itself, then fills the fields exactly as the three-argument
    /// constructor does.
    /// </summary>
    public HeroData(GameObject obj)
    {
        obj_unit objUnitCompo = obj.GetComponent<obj_unit>();
        obj_player objPlayerCompo = obj.GetComponent<obj_player>();
        // classID -1 marks an empty snapshot; every other field keeps its default.
        if (!objUnitCompo || !objPlayerCompo)
        {
            classID = -1;
            return;
        }
        
        classID = objPlayerCompo.classID;
        gold = objPlayerCompo.gold;
        invSlots = objPlayerCompo.invSlots;
        unit_level = objUnitCompo.unit_level;
        curEXP = objPlayerCompo.curEXP;
        eq_items = objPlayerCompo.eq_items;
        inventory = objPlayerCompo.inventory;
        levelUpgrades = objPlayerCompo.levelUpgrades;
        blessingAngel = objPlayerCompo.blessingAngel;
        blessingDevil = objPlayerCompo.blessingDevil;
        // Both ratings are taken from the getters at capture time and stored as plain floats.
        offR = objPlayerCompo.GetOffRating();
        defR = objPlayerCompo.GetDefRating();
        heroName = objPlayerCompo.heroName;
        lastAdventureDungeon = objPlayerCompo.lastAdventureDungeon;
        // Records the running game's version from the main camera's s2df_main_cam component.
        gameVersion = Camera.main.GetComponent<s2df_main_cam>().gameVersion;
        isHardcore = objPlayerCompo.isHardcore;
        numDeaths = objPlayerCompo.numDeaths;
        bestDungeonTime = objPlayerCompo.bestDungeonTime;
        bestDungeonHit = objPlayerCompo.bestDungeonHit;
    }
    /// <summary>
    /// Called by Save.save with components it has already fetched; obj itself is not read here.
    /// </summary>
    public HeroData(GameObject obj, obj_unit objUnitCompo, obj_player objPlayerCompo)
    {
        // Same empty-snapshot rule: classID -1 and all else default.
        if (!objUnitCompo || !objPlayerCompo)
        {
            classID = -1;
            return;
        }

        classID = objPlayerCompo.classID;
        gold = objPlayerCompo.gold;
        invSlots = objPlayerCompo.invSlots;
        unit_level = objUnitCompo.unit_level;
        curEXP = objPlayerCompo.curEXP;
        eq_items = objPlayerCompo.eq_items;
        inventory = objPlayerCompo.inventory;
        levelUpgrades = objPlayerCompo.levelUpgrades;
        blessingAngel = objPlayerCompo.blessingAngel;
        blessingDevil = objPlayerCompo.blessingDevil;
        offR = objPlayerCompo.GetOffRating();
        defR = objPlayerCompo.GetDefRating();
        heroName = objPlayerCompo.heroName;
        lastAdventureDungeon = objPlayerCompo.lastAdventureDungeon;
        gameVersion = Camera.main.GetComponent<s2df_main_cam>().gameVersion;
        isHardcore = objPlayerCompo.isHardcore;
        numDeaths = objPlayerCompo.numDeaths;
        bestDungeonTime = objPlayerCompo.bestDungeonTime;
        bestDungeonHit = objPlayerCompo.bestDungeonHit;
    }
}

/// <summary>
/// Plain holder filled by LoadOptions; fields follow the constructor's argument order.
/// </summary>
[System.Serializable]
public class OptionsData
{
    public int optionsKeyboardType;
    public int optionsVolSound;
    public int optionsVolMusic;
    public bool optionsFullscreen;
    public int optionsRes;

    public OptionsData(int _kt, int _vs, int _vm, bool _fs, int _res)
    {
        optionsKeyboardType = _kt;
        optionsVolSound = _vs;
        optionsVolMusic = _vm;
        optionsFullscreen = _fs;
        optionsRes = _res;
    }
}
