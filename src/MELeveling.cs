/*
 * Converts between experience points and levels. The list holds either per-level increments
 * (relatif) or absolute thresholds. Range queries use 1-based levels, and levels at or past the
 * end of the list get an infinite upper bound.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode()]
public class MELeveling : MonoBehaviour
{
	
    public bool relatif = true;
    public List<int> levelXpList = new List<int>(); 
    public string id = "";

    public MELeveling()
    {
		
    }

    //XP minimal to get specified level
    public Vector2 GetXpRangeFromLevel(int a_level)
    {
        // Levels below 1 are treated as level 1.
        if (a_level < 1)
            a_level = 1;

        // Relative example with [100, 200, 300]: level 1 gives (100, 300), level 2 gives (300,
        // 600), and level 3 or higher gives (600, infinity).
        if (relatif)
        {
            int l_xp = 0;
            for (int i = 0; i < levelXpList.Count; i++)
            {
                l_xp += levelXpList[i];
                if (i + 1 == a_level)
                {
                    if (i + 1 < levelXpList.Count)
                        return new Vector2(l_xp, l_xp + levelXpList[i + 1]);
                    else
                        return new Vector2(l_xp, float.PositiveInfinity);
                }
                else if (i == levelXpList.Count - 1)
                {
                    return new Vector2(l_xp, float.PositiveInfinity);
                }
            }
        }
        else
        {
            // Absolute example with [0, 100, 300]: level 1 gives (0, 100), and level 3 or higher
            // gives (300, infinity).
            a_level -= 1;
            if (a_level < levelXpList.Count)
            {
                if (a_level != levelXpList.Count - 1)
                    return new Vector2(levelXpList[a_level], levelXpList[a_level + 1]);
                else
                    return new Vector2(levelXpList[a_level], float.PositiveInfinity);
            }
            else if (levelXpList.Count > 0)
                return new Vector2(levelXpList[levelXpList.Count - 1], float.PositiveInfinity);
        }

        // Reached only when the list is empty.
        return Vector2.zero;
    }

    public float GetXpMaxFromLevel(int a_level)
    {
        return GetXpRangeFromLevel(a_level).y;
    }

    //get level from xp
    public int GetLevelFromXp( int a_xp)
    {
        if (a_xp < 0)
            a_xp = 0;

        if (relatif)
        {

            int l_xp = 0;
            int i = 0;

            // Counts the increments whose running sum does not exceed the xp: with [100, 200,
            // 300], xp 50 gives 0, 150 gives 1 and 700 gives 3.
            for (; i < levelXpList.Count; i++)
            {
                l_xp += levelXpList[i];

                if (l_xp > a_xp)
                    break;
            }

            return i;
        }
        else
        {
            // Index of the first threshold above the xp: with [0, 100, 300], xp 150 gives 2.
            for (int i = 0; i < levelXpList.Count; i++)
            {
                if (levelXpList[i] > a_xp)
                {
                    return i;
                }
            }
        }

        return levelXpList.Count;
    }

    public int GetMaxXp()
    {

        // The highest xp is the sum of the increments, or the last threshold; an empty list gives
        // 0.
        if (relatif)
        {
            int l_xp = 0;

            for (int i = 0; i < levelXpList.Count; i++)
            {
                l_xp += levelXpList[i];
            }

            return l_xp;
        }
        else
        {
            if (levelXpList.Count > 0)
            {
                return levelXpList[levelXpList.Count - 1];
            }
        }

        return 0;
    }
}
