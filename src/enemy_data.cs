/*
 * Spawns enemies and bosses from names prefixed with Enemies/ via GSF.createObj, offsets each from
 * a room's bottom-left corner and appends every new object to the caller's list. spawn_enemy picks
 * one type at random, while spawn_boss places every entry of two lists from the main camera's
 * Version component, ringing multiple entries around the spawn point and flagging them as boss or
 * boss add. boss_ini then scales HP for either role and, for main bosses only, changes size,
 * speed, skills and AI temperament.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class enemy_data
{
    //ENEMIES
    //SPAWNER
    public static void spawn_enemy(List<GameObject> enemy_list, GameObject this_parent, Vector2 bottom_left_corner, float x, float y, int playerCount, string[] enemyTypes)
    {
        // No types means no spawn; the integer Random.Range excludes its upper bound, so every
        // index 0..Length-1 is equally likely.
        if (enemyTypes.Length <= 0) return;
        int rnd = UnityEngine.Random.Range(0, enemyTypes.Length);
        GameObject enemy = GSF.createObj(this_parent, "Enemies/" + enemyTypes[rnd], bottom_left_corner.x + x, bottom_left_corner.y + y);
        enemy_list.Add(enemy);

        // playerCount is only written for two or more players, leaving the prefab's own value
        // otherwise.
        if (playerCount > 1)
        {
            enemy.GetComponent<obj_unit>().playerCount = playerCount;
        }
    }
    public static void spawn_boss(List<GameObject> enemy_list, GameObject this_parent, Vector2 bottom_left_corner, float x, float y, int playerCount)
    {
        Version gameVersion = Camera.main.GetComponent<Version>();
        // spawn all main boss adds
        string[] objName = gameVersion.GetEnemyList(1);
        if (objName.Length>0)
            for(int i =0; i< objName.Length;i++)
            {
                // offset
                float _x = bottom_left_corner.x + x;
                float _y = bottom_left_corner.y + y;
                // Several adds sit evenly on a circle of radius 0.15 around the point, a single
                // one on the point itself: with four adds the angles are 0, 90, 180 and 270
                // degrees, giving offsets (0.15, 0), (0, 0.15), (-0.15, 0) and (0, -0.15).
                if (objName.Length > 1)
                {
                    float _degree = (float)i / (float)objName.Length * 360f;
                    float _r = 0.15f;
                    float _d = _degree * Mathf.PI / 180;
                    _x += Mathf.Cos(_d) * _r;
                    _y += Mathf.Sin(_d) * _r;
                }
                GameObject enemy = GSF.createObj(this_parent, "Enemies/" + objName[i], _x, _y);
                enemy_list.Add(enemy);
                obj_unit unitCompo = enemy.GetComponent<obj_unit>();
                unitCompo.is_boss = true;
                unitCompo.custom_late_ini = true;

                if (playerCount > 1)
                {
                    unitCompo.playerCount = playerCount;
                }
            }
        

        // secondary boss
        // spawn all boss bossAdds
        objName = gameVersion.GetEnemyList(2);
        if (objName.Length > 0)
            for (int i = 0; i < objName.Length; i++)
            {
                // offset
                float _x = bottom_left_corner.x + x;
                float _y = bottom_left_corner.y + y;
                // The second list uses the same layout on a wider 0.35 ring and flags its units as
                // is_bossAd instead of is_boss.
                if (objName.Length > 1)
                {
                    float _degree = (float)i / (float)objName.Length * 360f;
                    float _r = 0.35f;
                    float _d = _degree * Mathf.PI / 180;
                    _x += Mathf.Cos(_d) * _r;
                    _y += Mathf.Sin(_d) * _r;
                }

                GameObject enemy = GSF.createObj(this_parent, "Enemies/" + objName[i], _x, _y);
                enemy_list.Add(enemy);
                obj_unit unitCompo = enemy.GetComponent<obj_unit>();
                unitCompo.is_bossAd = true;
                unitCompo.custom_late_ini = true;

                if (playerCount > 1)
                {
                    unitCompo.playerCount = playerCount;
                }
            }
    }

    public static void boss_ini(GameObject boss, bool is_boss)
    {
        obj_unit obj_unitCompo = boss.GetComponent<obj_unit>();
        AI_unit enemyAI = boss.GetComponent<AI_unit>();

        float newHP;
        // Main boss gets (HP + 100) × 3, so 200 HP becomes 900; an add gets × 1.3, so 200 becomes
        // 260.
        if (is_boss)
            newHP = (obj_unitCompo.UNIT_HP + 100f) * 3f;
        else
            newHP = obj_unitCompo.UNIT_HP * 1.3f;

        // add HP per hero
        newHP *= 1f + GSF.bossBonusHPperHero * (obj_unitCompo.playerCount - 1);

        // update modded HP & MP regen rate
        float hp_inc_rate = newHP / obj_unitCompo.UNIT_HP;
        // Each hero past the first adds GSF.bossBonusHPperHero of that value; update_max_HP
        // receives the ratio to UNIT_HP, e.g. 900 / 200 = 4.5 for one hero, not an absolute HP.
        obj_unitCompo.update_max_HP(hp_inc_rate);


        // Adds stop here; everything below applies only to main bosses.
        if (!is_boss) return;




        // change scale
        boss.transform.localScale = new Vector3(boss.transform.localScale.x * 1.5f ,boss.transform.localScale.y * 1.5f, boss.transform.localScale.z);
        // After the 1.5× scale on x and y (z untouched), whichever of the two animation components
        // is present gets UpdateScale; either may be missing.
        AnimationController animController = boss.GetComponent<AnimationController>();
        AnimationSimple animSimple = boss.GetComponent<AnimationSimple>();
        if (animController)
        {
            animController.UpdateScale();
        }
        if (animSimple)
        {
            animSimple.UpdateScale();
        }

        // adjust boss behaviour values
        obj_unitCompo.speed += 0.6f;

        obj_unitCompo.addReplaceSkill("buff_boss_block", "buff_block", 20f);

        obj_unitCompo.AdjustBossCDs();

        // Temperament is only pushed toward thresholds: anger and certainty are raised to at least
        // 50 and 80, laziness cut to at most 40, and values already past these stay as they are.
        if (enemyAI)
        {
            if (enemyAI.behAnger < 50f)
                enemyAI.behAnger = 50f;
            if (enemyAI.behCertainty < 80f)
                enemyAI.behCertainty = 80f;
            if (enemyAI.behLaziness > 40f)
                enemyAI.behLaziness = 40f;
        }
    }
}
