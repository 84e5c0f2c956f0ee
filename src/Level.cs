/*
 * Loads the crossword and uncross level tables from sheets and switches the active table by mode.
 * Finished-level progress is kept per mode in GameData. Level holds one sheet row, and
 * RearrangeLetters reorders a letter string by the parity of its character codes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager
{
	public const int VALID_TOP_LEVELS = 7;

	private static bool _sUncrossMode;
	/** True if game is in Mode uncross */
	public static bool sUncrossMode
	{
		get { return _sUncrossMode; }
		set
		{
			_sUncrossMode = value; 
			// The setter also swaps mAllLevelConfigs, so it yields null lists until LoadLevels has
			// filled both tables.
			mAllLevelConfigs = value ? sAllLevelConfigsUncross : sAllLevelConfigsCrossword; 
		}
	}

	/** Level after finishing	*/
	public static int sLevelFinished
	{
		get
		{
			// Each mode keeps its own progress key, so switching modes never mixes counts.
			GameData data = GameData.GetInstance();
			if (sUncrossMode)
				return data.GetInt("uncross_level_finish");
			else
				return data.GetInt("level_finish");
		}
		set
		{
			GameData data = GameData.GetInstance();
			if (sUncrossMode)
				data.SetInt("uncross_level_finish", value);
			else
				data.SetInt("level_finish", value);
		}
	}

	public static List<Level> mAllLevelConfigs = null;
	static List<Level> sAllLevelConfigsCrossword;
	static List<Level> sAllLevelConfigsUncross;

	public static void LoadLevels()
	{
		sAllLevelConfigsCrossword = LoadLevels("levels_Sheet1");
		sAllLevelConfigsUncross = LoadLevels("levels_uncross_Sheet1");
		// This must follow the two loads, because the setter copies whichever list is current.
		sUncrossMode = false;	// start with crossword game mode
	}

	public static List<Level> LoadLevels(string sheet)
	{
		SimpleJSON.JSONArray sheetAry = ResourceManager.LoadSheet(sheet);

		List<Level> gameLevels = new List<Level>();
		for (int i=0; i<sheetAry.Count; ++i) {
			Level level = new Level();
			level.id =  sheetAry[i]["id"].AsInt;
			level.coin =  sheetAry[i]["coin"].AsInt;
			level.progress = sheetAry[i]["progress"].AsInt;
			level.config =  (string)sheetAry[i]["config"];
			gameLevels.Add(level);
		}

		return gameLevels;
	}

	public static string RearrangeLetters(string letters)
	{
		string newLetterOrder = string.Empty;
		// For "abcd": 'd' is even, so longFirst is 0. Since 'b' is even, even indices are
		// prepended, giving "ca". Since 'a' is odd, odd indices are appended, giving "cabd".
		// Strings shorter than two characters throw an index exception.
		int longFirst = letters[letters.Length - 1] % 2;

		for (int i = longFirst; i < letters.Length; i = i + 2)
		{
			if (letters[1 - longFirst] % 2 == 0)
			{
				newLetterOrder = letters[i] + newLetterOrder;
			}
			else
			{
				newLetterOrder += letters[i];
			}
		}
		
		for (int i = 1 - longFirst; i < letters.Length; i = i + 2)
		{
			if (letters[longFirst] % 2 == 0)
			{
				newLetterOrder = letters[i] + newLetterOrder;
			}
			else
			{
				newLetterOrder += letters[i];
			}
		}
		
		return newLetterOrder;
	}
}



//
// Level Bean accessing Sheet | cfg
//
public class Level
{
	/// <summary>
	/// Filled from the sheet columns id, coin, progress and config by LoadLevels.
	/// </summary>
	public int id;
	public int coin;
	public string config;
	public int progress;
}
