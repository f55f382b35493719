using UnityEngine;
using System.Xml.Serialization;
using Kapi;

// class for level tracking functionality
public class PlayerUser_Level
{

	// reads the Game Config table to figure out the exp needed for a level

    public static int GetExpForLevel(int level)

    {

        // Level 1 and below need no experience; otherwise the value comes from GameConfig, or 0
        // when the config is not loaded.
        if (level <= 1)

        {

            return 0;

        }

        if (SingletonResource<GameConfig>.Instance != null)

        {

            return (int)SingletonResource<GameConfig>.Instance.GetExpForLevel(level);

        }

        return 0;

    }


}
