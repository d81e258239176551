/*
 * Random equipment generation and item economy formulas, with Item as the serializable record they
 * produce. createItem clamps the level, returns an empty or gold item for those type codes, rolls
 * three to five stats and splits a quality budget among them, draws distinct stat IDs from
 * per-type tables and names the item after the stat holding the largest share. GetFullItemName and
 * GetMaxStatNameID turn that stat into a prefix index shared by the name tables, while the gold
 * and upgrade helpers and GetItemSingleBonus turn levels, quality and multipliers into numbers.
 * Item's values and valueMulti lists pair up by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class items {
    /// <summary>
    /// Stat IDs run 0..23, one per basicStep entry.
    /// </summary>
    public static int statMinID = 0;
    public static int statMaxID = 23;
    /// <summary>
    /// At this stat count GetItemSingleBonus applies no scaling; more stats shrink each bonus by 3
    /// / numStats.
    /// </summary>
    public static int statsNormal = 3;
    /// <summary>
    /// Cumulative thresholds for the stat-count roll, where index i gives i + 1 stats and negatives
    /// are skipped: a roll up to 0.45 yields 3 stats (45%), up to 0.8 yields 4 (35%), anything else
    /// 5, since 2 exceeds every roll. At least one entry must be 1 or more, or numStats could stay
    /// 0.
    /// </summary>
    public static float[] numStatsChances = new float[] {-1f, -1f, 0.45f, 0.8f, 2f};
    public static int sameStatOnItemMax = 1;
    /// <summary>
    /// Range for each non-leading stat's multiplier share in createItem.
    /// </summary>
    public static float singleQualiMin = 0.8f;
    public static float singleQualiMax = 1f;
    /// <summary>
    /// createItem clamps the item level into this range.
    /// </summary>
    public static int itemLevelMin = 1;
    public static int itemLevelMax = 100;



    public static float capCD = 30f;
    public static float capCC = 50f;
    public static float capGC = 50f;
    public static float capAS = 35f;
    public static float capMS = 25f;
    public static float capDEFdamageReduction = 0.5f;
    public static float GCdamageReduction = 0.5f;
    public static float CCdamageMulti = 2f;

    /// <summary>
    /// Linear level formulas of the form first + (level - 1) × step, used by GoldValueDirect and
    /// GoldValueSell.
    /// </summary>
    public static int goldDirect1 = 50;
    public static int goldDirectStep = 5;
    public static int goldSell1 = 20;
    public static int goldSellStep = 2;
    /// <summary>
    /// The base upgrade cost is goldUpgrade1 + quality × goldUpgradeQualityStep.
    /// </summary>
    public static int goldUpgrade1 = 44;
    public static int goldUpgradeQualityStep = 6;
    public static int invUpgrade = 250, invUpgradeStep = 150;



    public static int goldHardCap = 99999;
    public static int invHardCap = 99;

    /// <summary>
    /// The extra upgrade cost is round(upgradeCount ^ 1.5 × 50).
    /// </summary>
    public static float goldUpgradeUCPower = 1.5f;
    public static float goldUpgradeUCStep = 50f;


    /// <summary>
    /// itemTypeName is indexed by item type 0..4, itemPrefix by prefix ID 0..10.
    /// </summary>
    public static string[] itemTypeName = new string[] { "Weapon", "Armor", "Helm", "Gloves", "Boots" };
    public static string[] itemPrefix = new string[] { "War", "Azure", "Ruby", "Topaz", "Battle", "Combo", "Iron", "Blood", "Rune", "Reflex", "Wind" };
    /// <summary>
    /// One color per itemPrefix entry, eleven each, so a prefixID can index both arrays.
    /// </summary>
    public static Color[] colorPrefix = new Color[] { new Color(0.45098039215f, 0.45490196078f, 0.54901960784f, 1f),
                                                new Color(0.14901960784f, 0.34901960784f, 0.85098039215f, 1f),
                                                new Color(0.72156862745f, 0.21960784313f, 0.07843137254f, 1f),
                                                new Color(0.81568627450f, 0.68235294117f, 0.14509803921f, 1f),
                                                new Color(0.39215686274f, 0.25098039215f, 0.74901960784f, 1f),
                                                new Color(0.75294117647f, 0.58039215686f, 0.81960784313f, 1f),
                                                new Color(1f, 1f, 1f, 1f),
                                                new Color(0.67843137254f, 0.12156862745f, 0.12156862745f, 1f),
                                                new Color(0.16078431372f, 0.47058823529f, 0.63921568627f, 1f),
                                                new Color(0.47058823529f, 0.23529411764f, 0.09803921568f, 1f),
                                                new Color(0.4f, 1f, 0.87058823529f, 1f)
                                                };


    /// <summary>
    /// Rows by player class ID, columns by prefix ID; GetFullItemName falls back to row 0 for an
    /// out-of-range class.
    /// </summary>
    public static string[][] weaponNames = new string[][] {
        new string[] { "War Blade", "Gladius", "Flamberge", "Sabre", "Battle Sword", "Cutlass", "Iron Sword", "Blood Sword", "Rune Blade", "Reflex Blade", "Wind Sword" },       // knight/ barbarian
        new string[] { "War Axe", "Earth Axe", "Throwing Axe", "Storm Axe", "Battle Axe", "Feral Axe", "Iron Axe", "Blood Axe", "Rune Axe", "Block Axe", "Wind Axe" },   // paladin / berserker
        new string[] { "War Club", "Mace", "Spirit Rod", "Holy Rod", "Maul", "Flail", "Iron Hammer", "Blood Hammer", "Rune Scepter", "Reflex Club", "Wind Rod" }      // devil / Angel
    };





    // Co-dependent stats
    public static int[,] basicItemTypeStats = new int[,] {
        {0, 14, 15, 11, 12, 13, 20,18},
        {16, 0, 18, 22, 23, 11, 20, -1},
        {18, 15, 16, 22, 23, 13, 20, -1},
        {0, 14, 15, 16, 18, 12, 11, 22},
        {14, 16, 18, 22, 23, 12, 13, 20}
                                          };

    /// <summary>
    /// Rows are item types 0..4: basicItemTypeStats lists every stat an item of that type may roll,
    /// this table the candidates for its first stat, and -1 pads rows to equal length and is
    /// skipped.
    /// </summary>
    public static int[,] firstItemTypeStats = new int[,] {
        {0, 11, 12, 13, -1},
        {16, 18, -1, -1, -1},
        {16, 18, -1, -1, -1},
        {0, 16, 18, 12, 11},
        {16, 18, 12, 13, -1}
    };

    // how much points +10% stat has to add relative to level bonus               
    public static float[] basicStep = new float[] { 1.1f, 10f, 1.46f, 13.34f, 4f,  //0 - 4
                                                    4f, 4f, 1.25f, 5f, 5f,  //5 - 9
                                                    5f, 4.2f, 4.2f, 4.2f, 10f,  //10 - 14
                                                    10f, 8f, 10f, 15.3f, 10f,  //15 - 19
                                                    4f, 10f, 10f, 7f  //20 - 23
                                                  };

    // this values don't increase with quality increase
    public static int[] ignoreQuality = new int[] {1, 3, 7,8,9,10, 14, 15, 17, 19, 21, 22,23};

    public static Item createItem(int _iType, int _dLevel, int _heroLevel, int playerClassID)// the item will never be added to the inventory by this function, so only items meant to be removed directly are created!!!
    {
        int _typeID = _iType;
        // Item level is the lower of the dungeon and hero levels, clamped to 1..100: dungeon 30
        // with hero 12 gives 12.
        int _itemLevel = Mathf.Min(_dLevel, _heroLevel);

        if (_itemLevel < itemLevelMin)
            _itemLevel = itemLevelMin;
        else if (_itemLevel > itemLevelMax)
            _itemLevel = itemLevelMax;

        // A negative type returns an empty Item and type 5 a gold Item whose quality field holds
        // the gold amount, e.g. 95 at level 10.
        if (_typeID < 0) // empty item
        {
            return new Item();
        }
        if (_typeID == 5) // gold item
        {
            return new Item(_typeID, GoldValueDirect(_itemLevel));
        }

        // Any other type past the last table row falls back to row 4.
        if (_typeID >= items.basicItemTypeStats.GetLength(0)) _typeID = items.basicItemTypeStats.GetLength(0) - 1; // boots

        // number of stats
        int numStats = 0;
        float rndStats = UnityEngine.Random.Range(0f, 1f); // 0-1
        for (int i = 0; i < numStatsChances.Length; i++)
        {
            if (numStatsChances[i] > 0 && rndStats <= numStatsChances[i])
            {
                numStats = i + 1;
                break;
            }
        }


        List<float> valueMulti = new List<float>();
        // Quality budget: one random position gets numStats minus the sum of the others, each of
        // which is 0.8..1, so the multipliers always total numStats and the leading one is at
        // least 1; with three stats and others 0.9 and 0.85 it gets 1.25.
        int maxQuaID = UnityEngine.Random.Range(0, numStats);
        float fullQua = 0;
        for (int i = 0; i < numStats; i++) { 
            if (i == maxQuaID)
                valueMulti.Add(0f);
            else
            {
                float rndQua = UnityEngine.Random.Range(singleQualiMin, singleQualiMax);
                valueMulti.Add(rndQua);
                fullQua += rndQua;
            }
        }
        valueMulti[maxQuaID] = numStats - fullQua;

        List<int> possibleStat = new List<int>();
        // Copies the type's row without the -1 padding.
        for (int i = 0; i < items.basicItemTypeStats.GetLength(1); i++)
        {
            if (items.basicItemTypeStats[_typeID, i] < 0) continue;
            possibleStat.Add(items.basicItemTypeStats[_typeID, i]);
        }

        List<int> possibleFirstStat = new List<int>();
        for (int i = 0; i < items.firstItemTypeStats.GetLength(1); i++)
        {
            if (items.firstItemTypeStats[_typeID, i] < 0) continue;
            possibleFirstStat.Add(items.firstItemTypeStats[_typeID, i]);
        }

        // get stats
        List<int> stats = new List<int>();
        // The first stat comes from the first-stat candidates and the rest from the full list;
        // every pick is removed from both lists, so no stat appears twice.
        for (int i = 0; i < numStats; i++)
        {
            int a;
            if (i > 0) // not first already random
            {
                a = possibleStat[UnityEngine.Random.Range(0, possibleStat.Count)];
            }
            else
                a = possibleFirstStat[UnityEngine.Random.Range(0, possibleFirstStat.Count)];

            // remove from possible stats
            if (possibleFirstStat.Contains(a))
                possibleFirstStat.Remove(a);
            if (possibleStat.Contains(a))
                possibleStat.Remove(a);
            stats.Add(a);
        }
        // Sorting reorders stats but not valueMulti, so the large share lands on whatever stat
        // sits at position maxQuaID after sorting.
        stats.Sort();

        // CHECK MAX QUALITY (only from base lvl no dependency)

        int maxQuality = _itemLevel;


        // quality and reqLevel are both the clamped item level.
        int realItemLevel = _itemLevel;

        // Upgrade count starts at 0; durability below is round(level × 0.15..0.20) plus an integer
        // 2..4, since the upper bound 5 is excluded, e.g. 5..8 at level 20.
        int _upgradeCount = 0;
        // DURABILITY
        int _dur = (int)Mathf.Round(_itemLevel * UnityEngine.Random.Range(0.15f, 0.20f)) + UnityEngine.Random.Range(2, 5); // base_durability, not really relevant rn

        // prefix
        int __prefixID = -1;
        // The stat carrying the largest multiplier decides prefix and name; __prefixID is filled
        // through the ref argument.
        int _maxStatID = stats[maxQuaID];
        string n = GetFullItemName(_maxStatID, _typeID, playerClassID, ref __prefixID);

        return new Item(_typeID, n, maxQuality, _dur, realItemLevel , _upgradeCount, stats, valueMulti, __prefixID);
    }

    /// <summary>
    /// Sets prefixID before any return, so gold and unnamed items still receive one. Weapons take a
    /// class-specific name, e.g. class 1 with prefix 4 gives Battle Axe; other types join prefix
    /// and type name, e.g. prefix 4 on type 1 gives Battle Armor; an invalid type or prefix yields
    /// &lt;Item&gt;.
    /// </summary>
    private static string GetFullItemName(int maxStat, int iType, int playerClassID, ref int prefixID)
    {
        prefixID = GetMaxStatNameID(maxStat);
        if (iType == 5)
            return "Gold";
        if (iType < 0 || iType >= itemTypeName.Length || prefixID < 0 || prefixID >= itemPrefix.Length)
            return "<Item>";

        if (iType == 0)
        {
            if (playerClassID < 0 || playerClassID >= weaponNames.Length)
                return weaponNames[0][prefixID];
            else return weaponNames[playerClassID][prefixID];
        }
        return itemPrefix[prefixID] + " " + itemTypeName[iType];
    }

    /// <summary>
    /// Maps stat IDs 0..23 onto the eleven prefix indices; anything 3 or below, negatives included,
    /// maps to 0, and an unlisted ID yields -1.
    /// </summary>
    private static int GetMaxStatNameID(int maxStat)
    {
        if (maxStat <= 3) return 0;

        if (maxStat == 4 || maxStat == 8 || maxStat == 11) return 1;

        if (maxStat == 6 || maxStat == 10 || maxStat == 13) return 2;

        if (maxStat == 5 || maxStat == 9 || maxStat == 12) return 3;

        if (maxStat == 14) return 4;
        if (maxStat == 15 || maxStat == 7) return 5;

        if (maxStat == 16 || maxStat == 17) return 6;

        if (maxStat == 18 || maxStat == 19) return 7;

        if (maxStat == 20 || maxStat == 21) return 8;

        if (maxStat == 22) return 9;

        if (maxStat == 23) return 10;

        return -1; // ERROR
    }

    /// <summary>
    /// Level 10 gives 50 + 9 × 5 = 95.
    /// </summary>
    public static int GoldValueDirect(int iLevel)
    {
        return goldDirect1 + (iLevel - 1) * goldDirectStep;
    }

    /// <summary>
    /// Level 10 gives 20 + 9 × 2 = 38.
    /// </summary>
    public static int GoldValueSell(int iLevel)
    {
        return goldSell1 + (iLevel - 1) * goldSellStep;
    }
    /// <summary>
    /// Quality 10 with no upgrades costs 44 + 60 = 104; after 4 upgrades round(4^1.5 × 50) = 400 is
    /// added, giving 504.
    /// </summary>
    public static int GoldUpgradeCosts(Item it)
    {
        int baseCost = goldUpgrade1 + it.quality * goldUpgradeQualityStep;
        if (it.upgradeCount <= 0)
            return baseCost;
        int ucCost = (int)Mathf.Round(Mathf.Pow(it.upgradeCount, goldUpgradeUCPower) * goldUpgradeUCStep);

        return baseCost+ucCost;
    }

    /// <summary>
    /// Rounds to one decimal, e.g. 3.46 becomes 3.5; Mathf.Round sends exact halves to the even
    /// neighbour.
    /// </summary>
    public static float RS(float stat)
    {
        return Mathf.Round(stat * 10f) / 10f;
    }

    /// <summary>
    /// Bonus is basicStep[value] × valueMulti × quality × 3 / numStats, with quality left out for
    /// IDs in ignoreQuality, then rounded by RS: stat 0 with multiplier 1, quality 20 and three
    /// stats gives 1.1 × 20 = 22, or 13.2 with five stats. IDs outside basicStep, such as the -1
    /// placeholder in gold and empty items, give 0.
    /// </summary>
    public static float GetItemSingleBonus(int value, float valueMulti, int quality, int numStats)
    {
        // error handling
        if (value < 0 || value >= basicStep.Length) return 0;

        bool ignore = false;
        // Linear search of ignoreQuality; IDs listed there give the same bonus at every quality.
        for (int i = 0; i < ignoreQuality.Length; i++)
        {
            if (ignoreQuality[i] == value)
            {
                ignore = true;
                break;
            }
        }
        float res;
        if (ignore)
            res = (basicStep[value] * valueMulti * ((float)statsNormal / (float)numStats));
        else
            res = (basicStep[value] * valueMulti * quality * ((float)statsNormal / (float)numStats));

        return RS(res);
    }
}


/// <summary>
/// Serializable so it can be stored inside HeroData through BinaryFormatter; values[i] is a stat ID
/// and valueMulti[i] that stat's share of the quality budget.
/// </summary>
[System.Serializable]
public class Item
{
    public string name;                         // name item
    public int type;                            // type (weapon, helmet, armor,..) & +event
    public int quality;                         // Quality & +event   quality = maxLevel
    public int durability;                      // dies when 0
    // default values
    public int reqLevel;                    // required level based on max Quality / lowest Quality - not relevant rn
    public int upgradeCount;                    // how often this item was upgraded

    // values: index > value
    public List<int> values;    // VALUES - based on items.basicItemTypeStats: -> (int type, int element)
    public List<float> valueMulti;              // VALUE MULTIPLIER per single stat (w/o DR)
    /// <summary>
    /// -1 means no prefix; only the full constructor can set a real one.
    /// </summary>
    public int prefixID = -1;


    public Item(int _type, string _name, int _q, int _d, int _rL, int _uC, List<int> _v, List<float> _vM, int _pID)
    {
        type = _type;
        name = _name;
        quality = _q;
        durability = _d;
        reqLevel = _rL;
        upgradeCount = _uC;
        values = _v;
        valueMulti = _vM;
        prefixID = _pID;
    }

    // GOLD
    public Item(int _type, int _q)
    {
        // Gold item: quality holds the gold amount, and the single -1 entries keep both lists
        // non-empty without naming a real stat.
        type = _type;
        name = "Gold";
        quality = _q;
        durability = 0;
        reqLevel = 0;
        upgradeCount = 0;
        prefixID = -1;
        values = new List<int>() {
                -1
            };
        valueMulti = new List<float>() {
                    -1f
                };
    }

    // EMPTY
    public Item()
    {
        // Empty-slot marker: type -1, with the same -1 placeholder lists as a gold item.
        type = -1;
        name = "[empty]";
        quality = 0;
        durability = 0;
        reqLevel = 0;
        upgradeCount = 0;
        prefixID = -1;
        values = new List<int>() {
                -1
            };
        valueMulti = new List<float>() {
                    -1f
                };
    }
}
