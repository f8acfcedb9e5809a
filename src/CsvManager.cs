/*
 * Fills the game managers' static data from semicolon-separated text tables stored as Unity
 * assets. A caller sets m_pCsvs on the shared instance from GetInst and then calls CsvFileRead.
 * CsvFileRead walks a fixed list of table names, finds each asset by name through FindCsv and
 * passes its TextAsset to the parser for that name. Every parser splits the text into lines, turns
 * the header line into a column-name-to-index map with SubUtill.SplitField, skips rows whose first
 * cell is empty, and builds one record per row into a list or dictionary owned by another manager,
 * usually clearing that collection first. Maps, shelter floors and missions are parsed a second
 * time into separate TutorialManager lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Globalization;

/// <summary>
/// Keeps no table data of its own: it reads assets and writes records into other managers, so its
/// only state is the asset array the caller supplies and the shared instance reference.
/// </summary>
public class CsvManager
{
	#region Variables
	
	/* Public */
	public UnityEngine.Object[] m_pCsvs = null;
	
	/* Private static */
	private static CsvManager m_pInst = null;
	
		
	#endregion
	
	#region Global Methods
	/***********************************************
	 *                                             *
	 * Name : Global Methods                       *
	 *                                             *
	 ***********************************************/
	
	/***********************************
	 *                                 *
	 * Name : Get                      *
	 *                                 *
	 ***********************************/
	public static CsvManager GetInst()
	{
		// Created on the first call. Every later call returns the same object until Destroy sets
		// the reference back to null.
		if (m_pInst == null)		
			m_pInst = new CsvManager();		
		return m_pInst;
	}
	
	/// <summary>
	/// Only drops the static reference. Collections already filled by CsvFileRead keep their
	/// records, and a caller that still holds the old instance can keep using it.
	/// </summary>
	public void Destroy()
	{
		// After this, GetInst returns a fresh CsvManager, so any assets assigned to the old
		// instance's m_pCsvs have to be assigned again.
		m_pInst = null;		
	}
	#endregion
	
	
	#region Instance Methods
	/***********************************************
	 *                                             *
	 * Name : Instance Methods                     *
	 *                                             *
	 ***********************************************/
	/***********************************
	 *                                 *
	 * Name : CsvFileRead              *
	 *                                 *
	 ***********************************/
	public void CsvFileRead()
	{

		//
		// parser csv
		//
		string[] arrName = { "language_system"
							, "language_item"
							, "language_monster"
							, "language_prohibit"
                          , "global"
                          , "maps", "map_themas", "map_stages", "map_unlock_conditions"
                          , "shelter_rooms", "shelter_room_levels", "shelter_room_slots", "shelter_floors", "shelter_floors_unlock_conditions"
                          , "items","item_recipes","item_grades","item_suits","item_masks","item_bots"
                          , "character_ability_cons", "character_ability_dexs", "character_ability_strs", "character_ability_lucks"
                          , "character_default_gens"
                          , "character_mutation_gens", "character_mutation_gachas", "character_mutation_pollution_levels"
                          , "character_citizen_gens", "character_citizen_gachas", "character_citizen_nameds", "character_citizen_named_gachas"
                          , "character_citizen_hp_plus_happiness", "character_citizen_happiness_product", "character_citizen_happiness_desire"
                          , "character_mutation_cure_cnts", "character_citizen_levels", "character_hairs", "character_faces"
                          , "character_first_names", "character_last_names"
                          , "buffs", "buff_packs"
                          , "monsters"
                          , "missions", "missions_open_condition", "inventory_levels", "missiles", "packages", "reward_packages", "reward_gachas", "product_cnts"
                          , "market_sales", "stage_monster_sets"
                          , "guides"
                          , "daily_rewards"
                          , "occupations"
                          , "pvp_rank_rewards"
		};

		// Runs the whole load by looking up and dispatching each name in arrName, one table at a
		// time, in list order. An exception from any parser stops the loop: a cell that fails to
		// parse, a header without a column the parser reads, or a duplicate dictionary key. Tables
		// handled before that point stay loaded and later ones are never read.
		TextAsset csvFile = null;
		// The loop counter is a local despite its field-style name. The loop ends when it reaches
		// arrName.Length, so every listed name is visited exactly once.
		for(int m_iCnt = 0; m_iCnt != arrName.Length; ++m_iCnt)
		{
			// FindCsv returns null when no asset has the name, and every parser reads csvFile.text
			// straight away, so each listed name needs a matching TextAsset in m_pCsvs.
			csvFile = FindCsv(arrName[m_iCnt]);
			// Dispatch is by the same string that was looked up. A listed name with no case here
			// is fetched but never parsed, so adding a table means adding its name to arrName and
			// a case that calls its parser.
			switch (arrName[m_iCnt])
			{
				// The first three language tables all write into the same two LanguageManager
				// dictionaries, so their ids share one key space.
				case "language_system" :					LanguageSystemSetting(csvFile);			break;
				case "language_item" :						LanguageItemSetting(csvFile);			break;
				case "language_monster" :					LanguageMonsterSetting(csvFile);		break;
				case "language_prohibit" :					LanguageProhibitSetting(csvFile);		break;
				// The global table runs right after the language tables, and its key/value strings
				// are stored without conversion.
				case "global" :								GlobalSetting(csvFile);					break;
                // Maps, themes, stages and unlock conditions are separate tables. Each parser
                // fills its own collection and does not look up records from the others.
                case "maps":                                MapsSetting(csvFile); break;
                case "map_themas":                          MapThemasSetting(csvFile); break;
                case "map_stages":                          MapStagesSetting(csvFile); break;
                case "map_unlock_conditions":               MapUnlockConditionsSetting(csvFile); break;
                // The shelter tables fill RoomManager. Levels and slots are grouped per room id
                // into dictionaries, while rooms, floors and floor unlock conditions are flat
                // lists.
                case "shelter_rooms":                       ShelterRoomSetting(csvFile); break;
                case "shelter_room_levels":                 ShelterRoomLevelsSetting(csvFile); break;
                case "shelter_room_slots":                  ShelterRoomSlotsSetting(csvFile); break;
                case "shelter_floors":                      ShelterDefaultFloorsSetting(csvFile); break;
                case "shelter_floors_unlock_conditions":    ShelterFloorsUnlockConditions(csvFile); break;
                // The item tables all go to ItemManager. The base item, recipe, grade, suit, mask
                // and bot rows are kept in separate lists, and nothing here links them together.
                case "items":                               ItemsSetting(csvFile); break;
                case "item_recipes":                        ItemRecipesSetting(csvFile); break;
                case "item_grades":                         ItemGradeSetting(csvFile); break;
                case "item_suits":                          ItemSuitsSetting(csvFile); break;
                case "item_masks":                          ItemMasksSetting(csvFile); break;
                case "item_bots":                           ItemBotsSetting(csvFile); break;
                // The four ability tables each map one stat value to its bonuses. They are stored
                // as lists in file order, one per stat.
                case "character_ability_cons":              CharacterAbilityConSetting(csvFile); break;
                case "character_ability_dexs":              CharacterAbilityDexSetting(csvFile); break;
                case "character_ability_strs":              CharacterAbilityStrSetting(csvFile); break;
                case "character_ability_lucks":             CharacterAbilityLuckSetting(csvFile); break;
                case "character_default_gens":              CharacterDefaultGenSetting(csvFile); break;
                case "character_mutation_gens":             CharacterMutationGenSetting(csvFile); break;
                case "character_mutation_gachas":            CharacterMutationGachaSetting(csvFile); break;
                case "character_mutation_pollution_levels":  CharacterMutationPollutionLevelSetting(csvFile); break;
                case "character_citizen_gens":               CharacterCitizenGenSetting(csvFile); break;
                case "character_citizen_gachas":             CharacterCitizenGachaSetting(csvFile); break;
                case "character_citizen_nameds":             CharacterCitizenNamedSetting(csvFile); break;
                case "character_citizen_named_gachas":       CharacterCitizenNamedGachaSetting(csvFile); break;
                case "character_citizen_hp_plus_happiness": CharacterCitizenHpPlusHappinessSetting(csvFile); break;
                // The table name ends in "product" but the parser and its target are called
                // HappinessCreate. The table name in the case label is the one that must match the
                // asset.
                case "character_citizen_happiness_product": CharacterCitizenHappinessCreateSetting(csvFile); break;
                case "character_citizen_happiness_desire":  CharacterCitizenHappinessDesireSetting(csvFile); break;
                case "character_mutation_cure_cnts":         CharacterMutationCureSetting(csvFile); break;
                case "character_citizen_levels":             CharacterCitizenLevelSetting(csvFile); break;
                case "character_hairs":                      CharacterHairsSetting(csvFile); break;
                case "character_faces":                      CharacterFacesSetting(csvFile); break;
                case "character_first_names":                CharacterFirstNamesListSetting(csvFile); break;
                case "character_last_names":                 CharacterLastNamesListSetting(csvFile); break;
                case "buffs":                                BuffSetting(csvFile); break;
                case "buff_packs":                           BuffPackSetting(csvFile); break;
                case "monsters":                             MonsterSetting(csvFile); break;
                // Missions are parsed before their open conditions, and both go through
                // MissionManager methods instead of a collection exposed as a field.
                case "missions":                             MissionSetting(csvFile); break;
                case "missions_open_condition":              MissionOpenConditionSetting(csvFile); break;
                case "inventory_levels":                     InventorySetting(csvFile); break;
                case "missiles":                             MissileSetting(csvFile); break;
                // Both reward tables go to RewardManager. Packages are grouped by id into a
                // dictionary, while gachas are a flat list.
                case "reward_packages":                      RewardPackageSetting(csvFile); break;
                case "reward_gachas":                        RewardGachaSetting(csvFile); break;
                case "product_cnts":                         ProductionSetting(csvFile); break;
                case "market_sales":                         MarketSaleSetting(csvFile); break;
                // Monster sets are stored in MonsterManager next to the monster list filled
                // earlier, but they are parsed on their own without checking monster ids.
                case "stage_monster_sets":                   MonsterSetSetting(csvFile); break;
                case "guides":                               GuideSetting(csvFile); break;
                case "daily_rewards":                        DailyRewardSetting(csvFile); break;
                case "occupations":                          OccupationSetting(csvFile);     break;
                // The last table in the list. If the loop reaches here without an exception, every
                // listed table that has a case has been parsed.
                case "pvp_rank_rewards":                     PvPRankRewardsSetting(csvFile); break;
			}
		}
	}

	/* Find Csv */
	private TextAsset FindCsv( string name )
	{
		// Linear search in array order. The first asset whose name equals the argument exactly
		// (ordinal and case-sensitive) wins, so a later asset with the same name is never reached.
		for(int m_iCnt=0;m_iCnt!=m_pCsvs.Length;++m_iCnt)
		{
			// Compares against each object's name, so an element that is itself null would throw
			// here before any later element is checked.
			if(m_pCsvs[m_iCnt].name.Equals(name))
			{
				// The cast with as gives null when the matching asset is not a TextAsset. The
				// caller then gets the same null as for a name that is missing.
				return m_pCsvs[m_iCnt] as TextAsset;
			}
		}

		// Reached when nothing matches, and also when m_pCsvs is an empty array.
		return null;
	}

	/***********************************
	 *                                 *
	 * Name : Csv File Parsing Setting *
	 *                                 *
	 ***********************************/
	// Language System
	private void LanguageSystemSetting(TextAsset csvFile)
	{
		// Every parser starts the same way: it splits the text on '\n', treats the first line as
		// the header and the rest as data rows. A newline at the very end of the file produces one
		// empty last line, which the first-cell check below skips.
		string[] aLine = csvFile.text.Split('\n');
		// SplitField's result is used as a map from header name to column index, so rows are read
		// by column name and the table's columns may come in any order. A header missing a name
		// used below makes the dictionary indexer throw KeyNotFoundException.
		Dictionary<string, int> dField = SubUtill.SplitField( aLine[ 0 ] ); 
		for (int i = 1; i < aLine.Length; i++)
		{
			// Cells are split on ';' with no quoting, so no cell value in any table can contain a
			// semicolon.
			string[] aData = aLine[i].Split(';');
			// A row whose first cell is empty counts as blank and is skipped. This also drops a
			// real data row that leaves its first column empty.
			if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
			if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
			// The id is the raw cell text, not a number, so "10" and "010" become two different
			// keys.
			string sId = aData[dField["id"]];
			// Neither language dictionary is cleared in this class, so an id repeated within this
			// table or across the item and monster language tables makes Dictionary.Add throw
			// ArgumentException.
			LanguageManager.GetInst().m_dKorean.Add(sId, aData[dField["korean"]]);
			// The Japanese text goes in under the same id as the Korean, so both dictionaries
			// always hold the same key set after each row.
			LanguageManager.GetInst().m_dJapanese.Add(sId, aData[dField["japanese"]]);
		}
	}
	// Language Item
	private void LanguageItemSetting(TextAsset csvFile)
	{
		// Same shape as the system-language parser and writes into the same two dictionaries. Item
		// text ids must therefore differ from every system id, which is already stored when this
		// runs.
		string[] aLine = csvFile.text.Split('\n');
		Dictionary<string, int> dField = SubUtill.SplitField( aLine[ 0 ] ); 
		for (int i = 1; i < aLine.Length; i++)
		{
			string[] aData = aLine[i].Split(';');
			if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
			if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
			string sId = aData[dField["id"]];
			// The Korean entry is added first. If the id clashes, Add throws here before the
			// Japanese dictionary is touched.
			LanguageManager.GetInst().m_dKorean.Add(sId, aData[dField["korean"]]);
			LanguageManager.GetInst().m_dJapanese.Add(sId, aData[dField["japanese"]]);
		}
	}
	/// <summary>
	/// Third parser to write into the shared language dictionaries. Its ids must avoid both the
	/// system and item ids added earlier in the same load.
	/// </summary>
	private void LanguageMonsterSetting( TextAsset csvFile)
	{
		string[] aLine = csvFile.text.Split('\n');
		Dictionary<string, int> dField =SubUtill.SplitField( aLine[ 0 ] );
		for (int i = 1; i < aLine.Length; i++)
		{
			string[] aData = aLine[i].Split(';');
			if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
			if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
			string sId = aData[dField["id"]];
			LanguageManager.GetInst().m_dKorean.Add(sId, aData[dField["korean"]]);
			LanguageManager.GetInst().m_dJapanese.Add(sId, aData[dField["japanese"]]);
		}
	}
    /// <summary>
    /// Builds the list of prohibited words. Unlike the other language tables, this list is cleared
    /// first, so parsing it again replaces its contents instead of adding to them.
    /// </summary>
    public void LanguageProhibitSetting( TextAsset csvFile)
    {
        
        // Writes a line to the Unity console every time this table is parsed.
        Debug.Log("prohibit set");
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField =SubUtill.SplitField( aLine[ 0 ] );
        // Cleared before the loop so only this table's rows end up in the list.
        LanguageManager.GetInst().m_lProhibitLanguage.Clear();
        for (int i = 1; i < aLine.Length; i++)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            // Only the language column is kept. Removing '\r' matters because splitting on '\n'
            // leaves it at the end of each line of a CRLF file, and a word stored with it would
            // fail exact string comparisons.
            LanguageManager.GetInst().m_lProhibitLanguage.Add(aData[dField["language"]].Replace("\r",string.Empty));
        }
    }
	/// <summary>
	/// Loads key/value pairs for GlobalManager as raw strings, with no conversion. The map is
	/// cleared first, but a key repeated inside the table still makes Add throw ArgumentException.
	/// </summary>
	private void GlobalSetting(TextAsset csvFile)
	{
		string[] aLine = csvFile.text.Split('\n');
		Dictionary<string, int> dField =SubUtill.SplitField( aLine[ 0 ] );
		GlobalManager.GetInst().m_dGlobalMap.Clear();
		for (int i = 1; i < aLine.Length; i++)
		{
			string[] aData = aLine[i].Split(';');
			if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
			if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
			// Key and value are read by header name, so the table may hold other columns, which
			// are simply ignored.
			string sKey = aData[dField["key"]];
			string sValue = aData[dField["value"]];
			GlobalManager.GetInst().m_dGlobalMap.Add(sKey, sValue);
		}
	}
    /// <summary>
    /// Builds one MapData per row for MapManager, then makes a second full pass over the same lines
    /// and builds another MapData per row for TutorialManager. Both passes parse identically, so a
    /// change to how any column is read must be made in both loops or tutorial maps will drift from
    /// the real ones.
    /// </summary>
    private void MapsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Cleared first so each load replaces the map list. Entries are appended in file order and
        // are not sorted by id.
        MapManager.GetInst().m_lMapDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MapManager.MapData m_psModel = new MapManager.MapData();
            // id and nextId are plain ints. Nothing here checks that nextId names a row in this
            // table.
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iNextId = int.Parse(aData[dField["nextId"]]);
            m_psModel.m_strName = aData[dField["name"]];
            // Only the exact value 1 gives true: 0, 2 and -1 all give false, and text that is not
            // an integer throws FormatException.
            m_psModel.m_isActive = int.Parse(aData[dField["isActive"]]) == 1 ? true : false;
            m_psModel.m_iLevel = int.Parse(aData[dField["level"]]);
            // SubUtill.GetIntOneArrayStr turns the cell into an int array. The stage ids it holds
            // are not checked against the stage table here.
            m_psModel.m_aStageData = SubUtill.GetIntOneArrayStr(aData[dField["stage"]]);
            // Lock and clear state do not come from the table: every map starts locked and not
            // cleared, even when isDefaultUnlock is 1. That flag is only stored in m_isDefault.
            m_psModel.m_isLock = true;
            m_psModel.m_isClear = false;
            // The unlock condition cell is parsed as an int array and kept as ids. The condition
            // records themselves are loaded by a separate parser.
            m_psModel.m_aUnlockCondition = SubUtill.GetIntOneArrayStr(aData[dField["unlockConditionId"]]);
            m_psModel.m_iUnlockGold = int.Parse(aData[dField["unlockGold"]]);
            m_psModel.m_isDefault = int.Parse(aData[dField["isDefaultUnlock"]]) == 1 ? true : false;
            // adBoxRate, bossMonsterRate and the boss ids are whole numbers. A decimal such as 0.5
            // in any of these cells throws FormatException and stops the load.
            m_psModel.m_iAdBoxRate = int.Parse(aData[dField["adBoxRate"]]);
            m_psModel.m_iBossRate = int.Parse(aData[dField["bossMonsterRate"]]);
            m_psModel.m_iBossId = int.Parse(aData[dField["bossMonsterId"]]);
            m_psModel.m_iBossClearGachaId = int.Parse(aData[dField["bossClearGachaId"]]);
            // The four clear-reward columns are read with GetIntTwoArrayStr and 2 as its second
            // argument, the same call used for every paired rate column in the stage table.
            m_psModel.m_aFirstClearItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["firstClearItemCountRate"]], 2);
            m_psModel.m_aFirstClearItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["firstClearItemSetRate"]], 2);
            m_psModel.m_aSecondClearItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["secondClearItemCountRate"]], 2);
            m_psModel.m_aSecondClearItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["secondClearItemSetRate"]], 2);
            MapManager.GetInst().m_lMapDataList.Add(m_psModel);
        }

        // The tutorial list is cleared before its own pass, just as the MapManager list was
        // cleared before the first one.
        TutorialManager.Instance.m_lTutoMapData.Clear();
        // dField is reused because both passes read the same header line.
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            // A new MapData is constructed here instead of reusing the one from the first pass, so
            // nothing created for MapManager ends up in the tutorial list.
            MapManager.MapData m_psModel = new MapManager.MapData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iNextId = int.Parse(aData[dField["nextId"]]);
            m_psModel.m_strName = aData[dField["name"]];
            m_psModel.m_isActive = int.Parse(aData[dField["isActive"]]) == 1 ? true : false;
            m_psModel.m_iLevel = int.Parse(aData[dField["level"]]);
            m_psModel.m_aStageData = SubUtill.GetIntOneArrayStr(aData[dField["stage"]]);
            // Tutorial maps start in the same locked, uncleared state as the main ones.
            m_psModel.m_isLock = true;
            m_psModel.m_isClear = false;
            m_psModel.m_aUnlockCondition = SubUtill.GetIntOneArrayStr(aData[dField["unlockConditionId"]]);
            m_psModel.m_iUnlockGold = int.Parse(aData[dField["unlockGold"]]);
            m_psModel.m_isDefault = int.Parse(aData[dField["isDefaultUnlock"]]) == 1 ? true : false;
            m_psModel.m_iAdBoxRate = int.Parse(aData[dField["adBoxRate"]]);
            m_psModel.m_iBossRate = int.Parse(aData[dField["bossMonsterRate"]]);
            m_psModel.m_iBossId = int.Parse(aData[dField["bossMonsterId"]]);
            m_psModel.m_iBossClearGachaId = int.Parse(aData[dField["bossClearGachaId"]]);
            m_psModel.m_aFirstClearItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["firstClearItemCountRate"]], 2);
            m_psModel.m_aFirstClearItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["firstClearItemSetRate"]], 2);
            m_psModel.m_aSecondClearItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["secondClearItemCountRate"]], 2);
            m_psModel.m_aSecondClearItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["secondClearItemSetRate"]], 2);
            TutorialManager.Instance.m_lTutoMapData.Add(m_psModel);
        }
    }
    /// <summary>
    /// Each theme row keeps its id, name and two id arrays, one for item boxes and one for buff
    /// boxes, both parsed with the same one-level helper used for map stages.
    /// </summary>
    private void MapThemasSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Cleared first, then appended in file order. Lookups by theme id have to search the list.
        MapManager.GetInst().m_lThemaDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MapManager.ThemaData m_psModel = new MapManager.ThemaData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strName = aData[dField["name"]];
            m_psModel.m_aItemBoxIds = SubUtill.GetIntOneArrayStr(aData[dField["itemBoxIds"]]);
            m_psModel.m_aBuffBoxIds = SubUtill.GetIntOneArrayStr(aData[dField["buffBoxIds"]]);
            MapManager.GetInst().m_lThemaDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// The widest record in this class: one StageData per row, mixing ints, floats and paired rate
    /// arrays. Every column listed must exist in the header, and apart from the array cells handled
    /// by SubUtill each must hold a number that parses, because one bad cell stops the whole load.
    /// </summary>
    private void MapStagesSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        StageManager.GetInst().m_lStageDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            StageManager.StageData m_psModel = new StageManager.StageData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            // sizeX and sizeY are stored as given. Zero or negative sizes are not rejected here.
            m_psModel.m_iSizeX = int.Parse(aData[dField["sizeX"]]);
            m_psModel.m_iSizeY = int.Parse(aData[dField["sizeY"]]);
            // Every rate column from here on goes through GetIntTwoArrayStr with 2 as its second
            // argument, so they all share the same cell format.
            m_psModel.m_aMonsterSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["monsterSetRate"]], 2);
            m_psModel.m_aMonsterItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["monsterItemCountRate"]], 2);
            m_psModel.m_aMonsterItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["monsterItemSetRate"]], 2);
            // buffBoxCnt is a single count, stored apart from the paired count-rate arrays that
            // follow it.
            m_psModel.m_iBuffBoxCnt = int.Parse(aData[dField["buffBoxCnt"]]);
            m_psModel.m_aBoxBuffCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["boxBuffCountRate"]], 2);
            m_psModel.m_aBoxBuffSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["boxBuffSetRate"]], 2);
            m_psModel.m_aBuffCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["buffCountRate"]], 2);
            m_psModel.m_aBuffSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["buffSetRate"]], 2);
            m_psModel.m_iItemBoxCnt = int.Parse(aData[dField["itemBoxCnt"]]);
            m_psModel.m_aBoxItemCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["boxItemCountRate"]], 2);
            m_psModel.m_aBoxItemSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["boxItemSetRate"]], 2);
            m_psModel.m_aCitizenCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["citizenCountRate"]], 2);
            m_psModel.m_aCitizenSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["citizenSetRate"]], 2);
            // The citizen and mutation default-set columns use the same paired format as the rate
            // columns around them.
            m_psModel.m_aCitizenDefault = SubUtill.GetIntTwoArrayStr(aData[dField["citizenDefaultSet"]], 2);
            m_psModel.m_aMutationCntRate = SubUtill.GetIntTwoArrayStr(aData[dField["mutationCountRate"]], 2);
            m_psModel.m_aMutationSetRate = SubUtill.GetIntTwoArrayStr(aData[dField["mutationSetRate"]], 2);
            m_psModel.m_aMutationDefault = SubUtill.GetIntTwoArrayStr(aData[dField["mutationDefaultSet"]], 2);
            // isGoldRate is parsed as an int but isRubyRate as a float, so 0.5 is a valid ruby
            // rate while the same text in the gold rate column throws FormatException.
            m_psModel.m_iGoldRate = int.Parse(aData[dField["isGoldRate"]]);
            // minGold and maxGold are stored independently. Nothing here checks that the minimum
            // is not above the maximum. The ruby bounds below work the same way.
            m_psModel.m_iMinGold = int.Parse(aData[dField["minGold"]]);
            m_psModel.m_iMaxGold = int.Parse(aData[dField["maxGold"]]);
            m_psModel.m_fRubyRate = float.Parse(aData[dField["isRubyRate"]], CultureInfo.InvariantCulture);
            m_psModel.m_iMinRuby = int.Parse(aData[dField["minRuby"]]);
            m_psModel.m_iMaxRuby = int.Parse(aData[dField["maxRuby"]]);
            m_psModel.m_iThemaId = int.Parse(aData[dField["themaId"]]);
            // Map pieces are a one-level int array, read with the same helper as the map's stage
            // list.
            m_psModel.m_aMapPieces = SubUtill.GetIntOneArrayStr(aData[dField["mapPieces"]]);
            // Damage, timing and box-opening values are floats, so fractional seconds are allowed
            // in these cells.
            m_psModel.m_fSufferDamageTime = float.Parse(aData[dField["sufferDamageTime"]], CultureInfo.InvariantCulture);
            m_psModel.m_fSufferDamage = float.Parse(aData[dField["sufferDamage"]], CultureInfo.InvariantCulture);
            m_psModel.m_iRescueExp = int.Parse(aData[dField["rescueExp"]]);
            m_psModel.m_iBoxExp = int.Parse(aData[dField["boxExp"]]);
            m_psModel.m_fBuffBoxOpenTime = float.Parse(aData[dField["buffBoxOpenTime"]], CultureInfo.InvariantCulture);
            m_psModel.m_fItemBoxOpenTime = float.Parse(aData[dField["itemBoxOpenTime"]], CultureInfo.InvariantCulture);
            m_psModel.m_fRescueTime = float.Parse(aData[dField["rescueTime"]], CultureInfo.InvariantCulture);
            // revivalRuby is the last field read. The record is only appended once every field has
            // parsed, so a failure never leaves a half-filled stage in the list.
            m_psModel.m_iRevivalRuby = int.Parse(aData[dField["revivalRuby"]]);
            StageManager.GetInst().m_lStageDataList.Add(m_psModel);
            
        }
    }
    /// <summary>
    /// Each map unlock condition keeps type, refId and ref as plain ints, with no enum cast. Rows
    /// are kept in file order in a list, so a condition is found by searching for its id.
    /// </summary>
    private void MapUnlockConditionsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Cleared first so a second load does not append duplicates.
        MapManager.GetInst().m_lUnlockConditionDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MapManager.UnlockConditionData m_psModel = new MapManager.UnlockConditionData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iType = int.Parse(aData[dField["type"]]);
            m_psModel.m_iRefId = int.Parse(aData[dField["refId"]]);
            m_psModel.m_iRef = int.Parse(aData[dField["ref"]]);
            MapManager.GetInst().m_lUnlockConditionDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// One RoomsData per shelter room type, all plain ints. Level, slot and floor details for a
    /// room live in the other shelter tables, linked only by the ids they hold.
    /// </summary>
    private void ShelterRoomSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Cleared first, then appended in file order.
        RoomManager.GetInst().m_lRoomsData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.RoomsData m_psModel = new RoomManager.RoomsData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iType = int.Parse(aData[dField["type"]]);
            m_psModel.m_iTypeKind = int.Parse(aData[dField["typeKind"]]);
            m_psModel.m_iRelationJobId = int.Parse(aData[dField["relationJobId"]]);
            m_psModel.m_iPlusHappiness = int.Parse(aData[dField["plusHappiness"]]);
            m_psModel.m_iRelationAbilityType = int.Parse(aData[dField["relationAbilityType"]]);
            m_psModel.m_iPlusExp = int.Parse(aData[dField["plusExp"]]);
            RoomManager.GetInst().m_lRoomsData.Add(m_psModel);
        }
    }
    /// <summary>
    /// Groups level rows under their shelterRoomId in a dictionary of lists, so a room's whole
    /// upgrade path comes from a single key lookup.
    /// </summary>
    private void ShelterRoomLevelsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Clearing the whole dictionary first means the grouping below always starts with no keys,
        // so each room's list holds only rows from this load.
        RoomManager.GetInst().m_dRoomLevelData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.RoomLevelData RoomLevel = new RoomManager.RoomLevelData();

            // The room id becomes the dictionary key and is not stored on RoomLevelData, so a
            // level entry taken out of its list no longer shows which room it belongs to.
            int RoomKey = int.Parse(aData[dField["shelterRoomId"]]);
            RoomLevel.m_iLevel = int.Parse(aData[dField["level"]]);
            // Each level's slots cell is parsed into an int array. These are slot numbers, matched
            // against the slot table only by code outside this class.
            RoomLevel.m_aSlot = SubUtill.GetIntOneArrayStr(aData[dField["slots"]]);
            RoomLevel.m_iCreateGold = int.Parse(aData[dField["productGold"]]);
            RoomLevel.m_iPlusHappiness = int.Parse(aData[dField["plusHappiness"]]);
            RoomLevel.m_iPlusCitizenLive = int.Parse(aData[dField["plusMaxInsideCharacterCnt"]]);
            RoomLevel.m_iUpgradeGold = int.Parse(aData[dField["upgradeGold"]]);
            RoomLevel.m_iHp = int.Parse(aData[dField["hp"]]);
            // The skin name is a raw string and is stored without removing '\r'.
            RoomLevel.m_strSkinName = aData[dField["skinName"]];

            // Rows for the same room are appended in file order. For example, rows (room 3, level
            // 1), (room 3, level 2), (room 8, level 1) give {3: [level 1, level 2], 8: [level 1]}.
            // The lists are not sorted by level, so they keep whatever order the table uses.
            if (RoomManager.GetInst().m_dRoomLevelData.ContainsKey(RoomKey))
                RoomManager.GetInst().m_dRoomLevelData[RoomKey].Add(RoomLevel);
            else
            {
                // The first row seen for a room creates its list, which holds that row from the
                // start.
                List<RoomManager.RoomLevelData> temp = new List<RoomManager.RoomLevelData>();
                temp.Add(RoomLevel);
                RoomManager.GetInst().m_dRoomLevelData.Add(RoomKey, temp);
            }

            
        }
    }
    /// <summary>
    /// Groups slot rows under their shelterRoomId in the same way the level rows are grouped,
    /// keeping file order within each room.
    /// </summary>
    private void ShelterRoomSlotsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RoomManager.GetInst().m_dRoomSlotData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.RoomSlotData RoomSlot = new RoomManager.RoomSlotData();

            int RoomKey = int.Parse(aData[dField["shelterRoomId"]]);
            RoomSlot.m_iSlot = int.Parse(aData[dField["slot"]]);
            // The position cell is parsed as a float array by SubUtill.GetFloatOneArrayStr, the
            // only float array read in this class.
            RoomSlot.m_aPosition = SubUtill.GetFloatOneArrayStr(aData[dField["position"]]);
            RoomSlot.m_iAnimationtype = int.Parse(aData[dField["animationType"]]);
            RoomSlot.m_iDirection = int.Parse(aData[dField["direction"]]);

            // A room that appears in the room table but has no slot rows gets no key here. A
            // lookup for it with the dictionary indexer would throw KeyNotFoundException.
            if (RoomManager.GetInst().m_dRoomSlotData.ContainsKey(RoomKey))
                RoomManager.GetInst().m_dRoomSlotData[RoomKey].Add(RoomSlot);
            else
            {
                List<RoomManager.RoomSlotData> temp = new List<RoomManager.RoomSlotData>();
                temp.Add(RoomSlot);
                RoomManager.GetInst().m_dRoomSlotData.Add(RoomKey, temp);
            }
        }
    }
    /// <summary>
    /// Loads the shelter floor layout three times over: into RoomManager's working list, into its
    /// original list, and in a second pass into TutorialManager's own list.
    /// </summary>
    private void ShelterDefaultFloorsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Both RoomManager floor lists are cleared together so they always start a load empty and
        // in step.
        RoomManager.GetInst().m_lRoomFloorData.Clear();
        RoomManager.GetInst().m_lOriginalRoomFloorData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.RoomFloorData Room = new RoomManager.RoomFloorData();

            Room.m_iId = int.Parse(aData[dField["id"]]);
            Room.m_iNowFloor = int.Parse(aData[dField["floor"]]);
            Room.m_iShelterRoomId = int.Parse(aData[dField["shelterRoomId"]]);
            Room.m_iUnlockGold = int.Parse(aData[dField["unlockGold"]]);
            // Unlock condition ids come from a one-level int array. The conditions themselves are
            // read by ShelterFloorsUnlockConditions.
            Room.m_aUnlockConditionId = SubUtill.GetIntOneArrayStr(aData[dField["unlockConditionIds"]]);

            // Level, lock state and the work-slot map are runtime state, not table data: every
            // floor starts at level 1, locked, with its own new empty slot dictionary so no two
            // floors share one.
            Room.m_iLevel = 1;
            Room.m_isLock = true;
            Room.m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>();

            // The same Room is added to both RoomManager lists. The tutorial pass below constructs
            // its own rooms instead.
            RoomManager.GetInst().m_lRoomFloorData.Add(Room);
            RoomManager.GetInst().m_lOriginalRoomFloorData.Add(Room);
        }

        // The tutorial floor list is cleared and rebuilt from the same lines, using the same
        // column handling as the pass above.
        TutorialManager.Instance.m_lTutoRoomFloorData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            // A new RoomFloorData for each tutorial row, so tutorial floors are built separately
            // from the RoomManager ones.
            RoomManager.RoomFloorData Room = new RoomManager.RoomFloorData();

            Room.m_iId = int.Parse(aData[dField["id"]]);
            Room.m_iNowFloor = int.Parse(aData[dField["floor"]]);
            Room.m_iShelterRoomId = int.Parse(aData[dField["shelterRoomId"]]);
            Room.m_iUnlockGold = int.Parse(aData[dField["unlockGold"]]);
            Room.m_aUnlockConditionId = SubUtill.GetIntOneArrayStr(aData[dField["unlockConditionIds"]]);

            Room.m_iLevel = 1;
            Room.m_isLock = true;
            // Tutorial floors also each get their own empty work-slot dictionary.
            Room.m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>();
            TutorialManager.Instance.m_lTutoRoomFloorData.Add(Room);
        }
    }
    /// <summary>
    /// Same shape as the map unlock conditions (id, type, refId, ref), but kept in RoomManager's
    /// list for shelter floors.
    /// </summary>
    private void ShelterFloorsUnlockConditions(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RoomManager.GetInst().m_lFloorUnlockConditionData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.FloorUnlockCondition m_psModel = new RoomManager.FloorUnlockCondition();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iType = int.Parse(aData[dField["type"]]);
            m_psModel.m_iRefId = int.Parse(aData[dField["refId"]]);
            m_psModel.m_iRef = int.Parse(aData[dField["ref"]]);
            RoomManager.GetInst().m_lFloorUnlockConditionData.Add(m_psModel);
        }
    }
    /// <summary>
    /// One ItemData per row. Flags here are encoded as integers, where only 1 means true, unlike
    /// the suit, buff and market tables, which use bool.Parse text.
    /// </summary>
    private void ItemsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemData m_psModel = new ItemManager.ItemData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iType = int.Parse(aData[dField["type"]]);
            // grade and gradeLevel are stored on the item as given. The grade table has the same
            // two columns, but nothing here links an item to a grade row.
            m_psModel.m_iGrade = int.Parse(aData[dField["grade"]]);
            m_psModel.m_iGradeLevel = int.Parse(aData[dField["gradeLevel"]]);
            m_psModel.m_iUseGrade = int.Parse(aData[dField["useGrade"]]);
            m_psModel.m_strResName = aData[dField["resName"]];
            // isSell, isCollectionShow and isPillage all follow the rule that only 1 is true.
            m_psModel.m_isSell = int.Parse(aData[dField["isSell"]]) == 1 ? true : false;
            // The decompose columns are paired arrays read with GetIntTwoArrayStr and 2, the same
            // format as the stage rate columns.
            m_psModel.m_aDecomposeCountRate = SubUtill.GetIntTwoArrayStr(aData[dField["decomposeCountRate"]], 2);
            m_psModel.m_aDecomposeItemRate = SubUtill.GetIntTwoArrayStr(aData[dField["decomposeItemRate"]], 2);
            m_psModel.m_isCollectionShow = int.Parse(aData[dField["isCollectionShow"]]) == 1 ? true : false;
            // Collection state always starts false at load, whatever the table holds.
            m_psModel.m_isCollect = false;
            m_psModel.m_isPillage = int.Parse(aData[dField["isPillage"]]) == 1 ? true : false;
            ItemManager.GetInst().m_lItemDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Each recipe links a recipe item, a product item and the items it needs. Every recipe starts
    /// locked.
    /// </summary>
    private void ItemRecipesSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemRecipeDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemRecipeData m_psModel = new ItemManager.ItemRecipeData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iRecipeIemId = int.Parse(aData[dField["recipeItemId"]]);
            m_psModel.m_iProductItemId = int.Parse(aData[dField["productItemId"]]);
            // needItems is a paired int array (GetIntTwoArrayStr with 2), unlike the single-id
            // columns beside it.
            m_psModel.m_aNeedItems = SubUtill.GetIntTwoArrayStr(aData[dField["needItems"]], 2);
            // Read from the needSecs column, so the stored time is in the table's own seconds
            // unit.
            m_psModel.m_iNeedTime = int.Parse(aData[dField["needSecs"]]);
            m_psModel.m_iNeedGold = int.Parse(aData[dField["needGold"]]);
            // The lock state is not read from the table. It is always true after a load.
            m_psModel.m_isLock = true;
            ItemManager.GetInst().m_lItemRecipeDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Per-grade economy values. The fuel column is stored as m_iSellFuel next to sellGold and
    /// clearRuby.
    /// </summary>
    private void ItemGradeSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemGrade.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemGrade m_psModel = new ItemManager.ItemGrade();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iType = int.Parse(aData[dField["type"]]);
            m_psModel.m_iGrade = int.Parse(aData[dField["grade"]]);
            m_psModel.m_iGradeLevel = int.Parse(aData[dField["gradeLevel"]]);
            m_psModel.m_iSellGold = int.Parse(aData[dField["sellGold"]]);
            m_psModel.m_iClearRuby = int.Parse(aData[dField["clearRuby"]]);
            m_psModel.m_iSellFuel =int.Parse(aData[dField["fuel"]]);
            ItemManager.GetInst().m_lItemGrade.Add(m_psModel);
        }
    }
    /// <summary>
    /// Suit stats per suit item. sexSharing is read with bool.Parse, which accepts only "true" or
    /// "false" (any case, surrounding whitespace allowed), so a 0 or 1 in that cell throws
    /// FormatException.
    /// </summary>
    private void ItemSuitsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemSuitDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemSuitData m_psModel = new ItemManager.ItemSuitData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iSuitItemId = int.Parse(aData[dField["suitItemId"]]);
            m_psModel.m_isSexSharing = bool.Parse(aData[dField["sexSharing"]]);
            // The four stat bonuses and the speed and rp bonuses are whole numbers.
            m_psModel.m_iCon = int.Parse(aData[dField["con"]]);
            m_psModel.m_iDex = int.Parse(aData[dField["dex"]]);
            m_psModel.m_iLuck = int.Parse(aData[dField["luck"]]);
            m_psModel.m_iStr = int.Parse(aData[dField["str"]]);
            m_psModel.m_iPlusSpeed = int.Parse(aData[dField["plusSpeed"]]);
            m_psModel.m_iPlusRp = int.Parse(aData[dField["plusRp"]]);
            ItemManager.GetInst().m_lItemSuitDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Same stat and bonus columns as suits, without the sexSharing flag.
    /// </summary>
    private void ItemMasksSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemMaskDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemMaskData m_psModel = new ItemManager.ItemMaskData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iMaskItemId = int.Parse(aData[dField["maskItemId"]]);
            m_psModel.m_iCon = int.Parse(aData[dField["con"]]);
            m_psModel.m_iDex = int.Parse(aData[dField["dex"]]);
            m_psModel.m_iLuck = int.Parse(aData[dField["luck"]]);
            m_psModel.m_iStr = int.Parse(aData[dField["str"]]);
            m_psModel.m_iPlusSpeed = int.Parse(aData[dField["plusSpeed"]]);
            m_psModel.m_iPlusRp = int.Parse(aData[dField["plusRp"]]);
            ItemManager.GetInst().m_lItemMaskDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Bot combat values. Detect range and attack delay are floats, and the missile id is kept as
    /// an int with no check against the missile table.
    /// </summary>
    private void ItemBotsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        ItemManager.GetInst().m_lItemBotDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            ItemManager.ItemBotData m_psModel = new ItemManager.ItemBotData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iBotItemId = int.Parse(aData[dField["botItemId"]]);
            // Stored in m_fDetectRagne, the field name as the record declares it.
            m_psModel.m_fDetectRagne = float.Parse(aData[dField["detectRange"]], CultureInfo.InvariantCulture);
            m_psModel.m_iAttackDamage = int.Parse(aData[dField["attackDamage"]]);
            m_psModel.m_fAttackDelay = float.Parse(aData[dField["attackDelay"]], CultureInfo.InvariantCulture);
            m_psModel.m_iMissileId = int.Parse(aData[dField["missileId"]]);
            ItemManager.GetInst().m_lItemBotDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps one con value to its hp and gold bonuses. The table has no id column, so entries are
    /// reached by list position or by searching m_iValue, in file order.
    /// </summary>
    private void CharacterAbilityConSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lAbilityConDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.AbilityConData m_psModel = new CharacterManager.AbilityConData();
            // The stat value itself comes from the column named con and is kept in m_iValue.
            m_psModel.m_iValue = int.Parse(aData[dField["con"]]);
            m_psModel.m_iPlusHp = int.Parse(aData[dField["plusHp"]]);
            m_psModel.m_iPlusCreateGold = int.Parse(aData[dField["plusProductGold"]]);
            CharacterManager.GetInst().m_lAbilityConDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps a dex value to avoid rate, gold bonus and invasion avoid rate, stored as a list in file
    /// order like the con table.
    /// </summary>
    private void CharacterAbilityDexSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lAbilityDexDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.AbilityDexData m_psModel = new CharacterManager.AbilityDexData();
            m_psModel.m_iValue = int.Parse(aData[dField["dex"]]);
            m_psModel.m_iAvoidRate = int.Parse(aData[dField["avoidRate"]]);
            m_psModel.m_iPlusCreateGold = int.Parse(aData[dField["plusProductGold"]]);
            m_psModel.m_iInvasionAvoidRate = int.Parse(aData[dField["invasionAvoidRate"]]);
            CharacterManager.GetInst().m_lAbilityDexDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps a str value to an extra item-carry count and gold bonus.
    /// </summary>
    private void CharacterAbilityStrSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lAbilityStrDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.AbilityStrData m_psModel = new CharacterManager.AbilityStrData();
            m_psModel.m_iValue = int.Parse(aData[dField["str"]]);
            m_psModel.m_iPlusGetItemMaxCnt = int.Parse(aData[dField["plusGetItemMaxCnt"]]);
            m_psModel.m_iPlusCreateGold = int.Parse(aData[dField["plusProductGold"]]);
            CharacterManager.GetInst().m_lAbilityStrDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps a luck value to gold bonus and three rate values. The minusZeroItemCntRate column is
    /// stored as m_iMinusItemZeroCntRate.
    /// </summary>
    private void CharacterAbilityLuckSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lAbilityLuckDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.AbilityLuckData m_psModel = new CharacterManager.AbilityLuckData();
            m_psModel.m_iValue = int.Parse(aData[dField["luck"]]);
            m_psModel.m_iPlusCreateGold = int.Parse(aData[dField["plusProductGold"]]);
            m_psModel.m_iRandomEventRate = int.Parse(aData[dField["randomEventRate"]]);
            m_psModel.m_iMinusItemZeroCntRate = int.Parse(aData[dField["minusZeroItemCntRate"]]);
            m_psModel.m_iInvasionCriticalRate = int.Parse(aData[dField["invasionCriticalRate"]]);
            CharacterManager.GetInst().m_lAbilityLuckDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Default generation rows hold arrays of allowed sex types, skin colours and job ids, each
    /// parsed with the one-level int helper.
    /// </summary>
    private void CharacterDefaultGenSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lDefaultGenDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CharacterGenData m_psModel = new CharacterManager.CharacterGenData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_aSexType = SubUtill.GetIntOneArrayStr(aData[dField["sexType"]]);
            m_psModel.m_aSkinColor = SubUtill.GetIntOneArrayStr(aData[dField["skinColorId"]]);
            m_psModel.m_aJobId = SubUtill.GetIntOneArrayStr(aData[dField["jobId"]]);
            CharacterManager.GetInst().m_lDefaultGenDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Mutation generation keeps a paired pollution-level array and one-level mask and suit id
    /// arrays.
    /// </summary>
    private void CharacterMutationGenSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lMutationGenDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.MutationGenData m_psModel = new CharacterManager.MutationGenData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_aStartPollutionLevel = SubUtill.GetIntTwoArrayStr(aData[dField["pollutionLevel"]], 2);
            m_psModel.m_aMaskId = SubUtill.GetIntOneArrayStr(aData[dField["itemMaskId"]]);
            m_psModel.m_aSuitId = SubUtill.GetIntOneArrayStr(aData[dField["itemSuitId"]]);
            CharacterManager.GetInst().m_lMutationGenDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Only an id and a display-name string are kept from each mutation gacha row.
    /// </summary>
    private void CharacterMutationGachaSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lMutationGachaDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.MutationGachaData m_psModel = new CharacterManager.MutationGachaData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strShowName = aData[dField["showName"]];
            CharacterManager.GetInst().m_lMutationGachaDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps a pollution level to the citizen generation ids allowed at that level. There is no id
    /// column, so the level is the only key.
    /// </summary>
    private void CharacterMutationPollutionLevelSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lMutationPollutionLevelDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.MutationPollutionLevelData m_psModel = new CharacterManager.MutationPollutionLevelData();
            m_psModel.m_iLevel = int.Parse(aData[dField["level"]]);
            m_psModel.m_aCitizenGenIds = SubUtill.GetIntOneArrayStr(aData[dField["citizenGenIds"]]);
            CharacterManager.GetInst().m_lMutationPollutionLevelDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Each citizen generation row keeps a rare type and, per stat, the cell parsed as a one-level
    /// int array, along with allowed mask, suit and bot ids.
    /// </summary>
    private void CharacterCitizenGenSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenGenDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenGenData m_psModel = new CharacterManager.CitizenGenData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iRareType = int.Parse(aData[dField["rareType"]]);
            // Each stat cell is stored in its PotentialRange field as whatever array the helper
            // returns. Its length is not checked here.
            m_psModel.m_aConPotentialRange = SubUtill.GetIntOneArrayStr(aData[dField["con"]]);
            m_psModel.m_aDexPotentialRange = SubUtill.GetIntOneArrayStr(aData[dField["dex"]]);
            m_psModel.m_aStrPotentialRange = SubUtill.GetIntOneArrayStr(aData[dField["str"]]);
            m_psModel.m_aLuckPotentialRange = SubUtill.GetIntOneArrayStr(aData[dField["luck"]]);
            m_psModel.m_aMaskId = SubUtill.GetIntOneArrayStr(aData[dField["itemMaskId"]]);
            m_psModel.m_aSuitId = SubUtill.GetIntOneArrayStr(aData[dField["itemSuitId"]]);
            m_psModel.m_aBotId = SubUtill.GetIntOneArrayStr(aData[dField["itemBotId"]]);
            CharacterManager.GetInst().m_lCitizenGenDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Citizen gacha rows hold two paired arrays, default generation ids and citizen generation
    /// ids, both read with GetIntTwoArrayStr and 2.
    /// </summary>
    private void CharacterCitizenGachaSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenGachaDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenGachaData m_psModel = new CharacterManager.CitizenGachaData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_aDefaultGenIds = SubUtill.GetIntTwoArrayStr(aData[dField["defaultGenId"]], 2);
            m_psModel.m_aCitizenGenIds = SubUtill.GetIntTwoArrayStr(aData[dField["genId"]], 2);
            CharacterManager.GetInst().m_lCitizenGachaDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Named citizens are fixed characters: every appearance, stat and equipment value is a single
    /// int, plus a buff id array. Every one starts as not collected.
    /// </summary>
    private void CharacterCitizenNamedSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenNamedDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenNamedData m_psModel = new CharacterManager.CitizenNamedData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strName = aData[dField["name"]];
            m_psModel.m_iSexType = int.Parse(aData[dField["sexType"]]);
            m_psModel.m_iSkinColorId = int.Parse(aData[dField["skinColorId"]]);
            m_psModel.m_iJobId = int.Parse(aData[dField["jobId"]]);
            m_psModel.m_iRareType = int.Parse(aData[dField["rareType"]]);
            m_psModel.m_iFaceId = int.Parse(aData[dField["faceId"]]);
            m_psModel.m_iHairId = int.Parse(aData[dField["hairId"]]);
            m_psModel.m_iCon = int.Parse(aData[dField["con"]]);
            m_psModel.m_iDex = int.Parse(aData[dField["dex"]]);
            m_psModel.m_iStr = int.Parse(aData[dField["str"]]);
            m_psModel.m_iLuck = int.Parse(aData[dField["luck"]]);
            // Equipment slots hold single item ids here, unlike the generation tables, which hold
            // arrays of allowed ids.
            m_psModel.m_iSuitItemId = int.Parse(aData[dField["itemSuitId"]]);
            m_psModel.m_iMaskItemId = int.Parse(aData[dField["itemMaskId"]]);
            m_psModel.m_iBotItemId = int.Parse(aData[dField["itemBotId"]]);
            m_psModel.m_aBuffIds = SubUtill.GetIntOneArrayStr(aData[dField["buffIds"]]);
            // Collection state is runtime data and is reset to false on every load.
            m_psModel.m_isCollect = false;
            CharacterManager.GetInst().m_lCitizenNamedDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Only an id and a display name per named-citizen gacha, the same shape as the mutation gacha
    /// rows.
    /// </summary>
    private void CharacterCitizenNamedGachaSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenNamedGachaDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenNamedGachaData m_psModel = new CharacterManager.CitizenNamedGachaData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strShowName = aData[dField["showName"]];
            CharacterManager.GetInst().m_lCitizenNamedGachaDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Pairs an hpRate value with a happiness bonus. The column named plusHappiness is stored as
    /// m_iHappinessBonus.
    /// </summary>
    private void CharacterCitizenHpPlusHappinessSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenHpPlusHappiness.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenHpPlusHappiness m_psModel = new CharacterManager.CitizenHpPlusHappiness();
            m_psModel.m_iHp = int.Parse(aData[dField["hpRate"]]);
            m_psModel.m_iHappinessBonus = int.Parse(aData[dField["plusHappiness"]]);
            CharacterManager.GetInst().m_lCitizenHpPlusHappiness.Add(m_psModel);
        }
    }
    /// <summary>
    /// Filled from the character_citizen_happiness_product table: pairs a happinessRate with a gold
    /// amount, kept in file order.
    /// </summary>
    private void CharacterCitizenHappinessCreateSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lHappinessCreate.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.HappinessCreate m_psModel = new CharacterManager.HappinessCreate();
            m_psModel.m_iHappinessRate = int.Parse(aData[dField["happinessRate"]]);
            m_psModel.m_iGold = int.Parse(aData[dField["gold"]]);
            CharacterManager.GetInst().m_lHappinessCreate.Add(m_psModel);
        }
    }
    /// <summary>
    /// Each desire row casts desireType straight to CharacterManager.DesireType. A C# enum cast
    /// does not validate, so a number with no named member is stored unchanged.
    /// </summary>
    private void CharacterCitizenHappinessDesireSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lHappinessDesire.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.HappinessDesire m_psModel = new CharacterManager.HappinessDesire();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_eDesireType = (CharacterManager.DesireType)int.Parse(aData[dField["desireType"]]);
            m_psModel.m_iDesireRefId = int.Parse(aData[dField["desireRefId"]]);
            m_psModel.m_iDesireRef = int.Parse(aData[dField["desireRef"]]);
            m_psModel.m_iPlusHappiness = int.Parse(aData[dField["plusHappiness"]]);
            // accelRuby is the last field read. The whole row must parse before the record is
            // appended.
            m_psModel.m_iAccelRuby = int.Parse(aData[dField["accelRuby"]]);
            CharacterManager.GetInst().m_lHappinessDesire.Add(m_psModel);
        }
    }
    /// <summary>
    /// Hair rows keep separate resource names for mutation and citizen looks plus the sex type they
    /// fit.
    /// </summary>
    private void CharacterHairsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lHairDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.HairData m_psModel = new CharacterManager.HairData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strMutationResName = aData[dField["mutationResName"]];
            m_psModel.m_strCitizenResName = aData[dField["citizenResName"]];
            m_psModel.m_iSexType = int.Parse(aData[dField["sexType"]]);
            CharacterManager.GetInst().m_lHairDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Face rows use the same four columns as hair rows and go into their own list.
    /// </summary>
    private void CharacterFacesSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lFaceDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.FaceData m_psModel = new CharacterManager.FaceData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strMutationResName = aData[dField["mutationResName"]];
            m_psModel.m_strCitizenResName = aData[dField["citizenResName"]];
            m_psModel.m_iSexType = int.Parse(aData[dField["sexType"]]);
            CharacterManager.GetInst().m_lFaceDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// One row per citizen level: exp to the next level, hp, rp and gold bonuses, level-up cost and
    /// a first-level-up rate.
    /// </summary>
    private void CharacterCitizenLevelSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lCitizenLevelDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.CitizenLevelData m_psModel = new CharacterManager.CitizenLevelData();
            m_psModel.m_iLevel = int.Parse(aData[dField["level"]]);
            m_psModel.m_iNextExp = int.Parse(aData[dField["nextExp"]]);
            m_psModel.m_iPlusHp = int.Parse(aData[dField["plusHp"]]);
            m_psModel.m_iPlusRp = int.Parse(aData[dField["plusRp"]]);
            m_psModel.m_iPlusCreateGold = int.Parse(aData[dField["plusProductGold"]]);
            m_psModel.m_iLevelUpGold = int.Parse(aData[dField["levelUpGold"]]);
            m_psModel.m_iFirstLevelUpRate = int.Parse(aData[dField["firstLevelUpRate"]]);
            CharacterManager.GetInst().m_lCitizenLevelDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Maps a cure count (cnt) to a wait time taken from the waitSecs column, stored as
    /// m_iCureTime.
    /// </summary>
    private void CharacterMutationCureSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lMutationCureDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.MutationCureData m_psModel = new CharacterManager.MutationCureData();
            m_psModel.m_iCureCnt = int.Parse(aData[dField["cnt"]]);
            m_psModel.m_iCureTime = int.Parse(aData[dField["waitSecs"]]);
            CharacterManager.GetInst().m_lMutationCureDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Only the name column is kept, as a plain string list. Duplicate names are accepted because a
    /// list, not a set, receives them.
    /// </summary>
    private void CharacterFirstNamesListSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lFirstNameList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.GetInst().m_lFirstNameList.Add(aData[dField["name"]]);
        }
    }
    /// <summary>
    /// Same handling as first names, into the separate last-name list.
    /// </summary>
    private void CharacterLastNamesListSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        CharacterManager.GetInst().m_lLastNameList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            CharacterManager.GetInst().m_lLastNameList.Add(aData[dField["name"]]);
        }
    }
    /// <summary>
    /// Buff definitions. type is cast to BuffManager.Type without validation, and the four flag
    /// columns use bool.Parse, so they need "true"/"false" text and throw on 0 or 1.
    /// </summary>
    private void BuffSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        BuffManager.GetInst().m_lBuffDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            BuffManager.buffData m_psModel = new BuffManager.buffData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_eType = (BuffManager.Type)int.Parse(aData[dField["type"]]);
            m_psModel.m_iConditionValue = int.Parse(aData[dField["conditionValue"]]);
            m_psModel.m_iConsumeType = int.Parse(aData[dField["consumeType"]]);
            m_psModel.m_iConsumeValue = int.Parse(aData[dField["consumeValue"]]);
            m_psModel.m_iConsumeAccrueType = int.Parse(aData[dField["consumeAccrueType"]]);
            // value is a float, unlike most other numeric buff columns, so fractional strengths
            // are allowed.
            m_psModel.m_fValue = float.Parse(aData[dField["value"]], CultureInfo.InvariantCulture);
            m_psModel.m_isValueAccrue = bool.Parse(aData[dField["isValueAccrue"]]);
            m_psModel.m_isDebuff = bool.Parse(aData[dField["isDebuff"]]);
            m_psModel.m_isGetEffectShow = bool.Parse(aData[dField["isGetEffectShow"]]);
            m_psModel.m_isActiveEffectShow = bool.Parse(aData[dField["isActiveEffectShow"]]);
            m_psModel.m_strResName = aData[dField["resName"]];
            m_psModel.m_isRevivalReAdd = bool.Parse(aData[dField["isRevivalReAdd"]]);
            BuffManager.GetInst().m_lBuffDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Buff packs group buff ids into an array and name a resource for the pack.
    /// </summary>
    private void BuffPackSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        BuffManager.GetInst().m_lBuffPackDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            BuffManager.BuffSetData m_psModel = new BuffManager.BuffSetData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_aBuffIds = SubUtill.GetIntOneArrayStr(aData[dField["buffIds"]]);
            // Removing '\r' keeps a CRLF file from leaving a carriage return on the stored
            // resource name.
            m_psModel.m_strResName = aData[dField["resName"]].Replace("\r", string.Empty);
            BuffManager.GetInst().m_lBuffPackDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Monster definitions with mixed int, float and string columns. The kill flag is runtime state
    /// and starts false for every monster.
    /// </summary>
    private void MonsterSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        MonsterManager.GetInst().m_lMonsterDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MonsterManager.MonsterData m_psModel = new MonsterManager.MonsterData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strResName = aData[dField["resName"]];
            m_psModel.m_strThumbnailName = aData[dField["thumbnailName"]];
            m_psModel.m_iGrade = int.Parse(aData[dField["grade"]]);
            m_psModel.m_iHp = int.Parse(aData[dField["hp"]]);
            m_psModel.m_iSpeed = int.Parse(aData[dField["speed"]]);
            m_psModel.m_iCollisionDamage = int.Parse(aData[dField["collisionDamage"]]);
            m_psModel.m_iExp = int.Parse(aData[dField["exp"]]);
            m_psModel.m_strShowName = aData[dField["showName"]];
            // The long-attack missile id is kept as a number. Nothing here checks it against the
            // missile table, which is parsed later in the load.
            m_psModel.m_iLongAttackMissileId = int.Parse(aData[dField["longAttackMissileId"]]);
            m_psModel.m_iLongAttackDamage = int.Parse(aData[dField["longAttackDamage"]]);
            m_psModel.m_fLongAttackDelay = float.Parse(aData[dField["longAttackDelay"]], CultureInfo.InvariantCulture);
            m_psModel.m_iPollutionDamage = int.Parse(aData[dField["pollutionDamage"]]);
            m_psModel.m_isKill = false;
            MonsterManager.GetInst().m_lMonsterDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Open conditions give a type, two refs and a list of mission ids, which may be written as an
    /// inclusive range with '~' or as a plain list.
    /// </summary>
    private void MissionOpenConditionSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        // Clearing and adding go through MissionManager methods instead of a collection exposed as
        // a field.
        MissionManager.GetInst().ClearMissionOpenCondi();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MissionManager.MissionOpenCondition m_psModel = new MissionManager.MissionOpenCondition();
            m_psModel.m_eOpenType = (MissionManager.MissionOpenType)int.Parse(aData[dField["openType"]]);
            m_psModel.m_iOpenRef1 = int.Parse(aData[dField["openRef1"]]);
            m_psModel.m_iOpenRef2 = int.Parse(aData[dField["openRef2"]]);

            // Checked for '~' before the list helper is used, because the two formats are parsed
            // differently.
            string missionIds = aData[dField["missionIds"]];
            if (missionIds.IndexOf('~') != -1)
            {
                // Only the text before the first '~' and the text after it are used. For example,
                // "101~104" gives start 101 and end 104.
                int startIndex = int.Parse(missionIds.Split('~')[0]);
                int endIndex = int.Parse(missionIds.Split('~')[1]);

                // Inclusive size: 104 - 101 + 1 = 4, filled as 101, 102, 103, 104. An end one
                // below the start gives an empty array, and an end further below makes the size
                // negative, which throws.
                int[] missions = new int[endIndex - startIndex + 1];

                for (int j = 0; j < missions.Length; ++j)
                    missions[j] = startIndex + j;
                m_psModel.m_aMissionIds = missions;
            }
            else
                m_psModel.m_aMissionIds = SubUtill.GetIntOneArrayStr(missionIds);

            MissionManager.GetInst().AddMisisonOpenCondition(m_psModel);
        }
    }
    /// <summary>
    /// Each mission row is parsed twice, once for MissionManager through AddMission and once into
    /// TutorialManager's list, with the same column handling in both passes.
    /// </summary>
    private void MissionSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        MissionManager.GetInst().ClearMission();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MissionManager.MissionData m_psModel = new MissionManager.MissionData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_eMissionType = (MissionManager.MissionType)int.Parse(aData[dField["missionType"]]);
            // missionRefId, questId and rewardRefId may be blank. A blank cell skips the
            // assignment and leaves the field at whatever MissionData starts with, while every
            // other numeric cell must hold a number.
            if(!aData[dField["missionRefId"]].Equals(string.Empty))
                m_psModel.m_iMissionRefId = int.Parse(aData[dField["missionRefId"]]);
            if(!aData[dField["questId"]].Equals(string.Empty))
                m_psModel.m_iQuestId = int.Parse(aData[dField["questId"]]);
            m_psModel.m_iMissionRef = int.Parse(aData[dField["missionRef"]]);
            // The reward type is cast to RewardManager.Type without validation, like the other
            // enum columns in these tables.
            m_psModel.m_eRewardType = (RewardManager.Type)int.Parse(aData[dField["rewardType"]]);
            if(!aData[dField["rewardRefId"]].Equals(string.Empty))
                m_psModel.m_iRewardRefId = int.Parse(aData[dField["rewardRefId"]]);
            m_psModel.m_iRewardRef = int.Parse(aData[dField["rewardRef"]]);
            // isLobbyMission and isDefault treat any non-zero value as true, the opposite of the
            // maps and items flags, where only 1 is true: a 2 here gives true but gives false for
            // a map's isActive.
            m_psModel.m_isLobbyMission = int.Parse(aData[dField["isLobbyMission"]]) == 0 ? false : true;
            m_psModel.m_iServerType = int.Parse(aData[dField["serverType"]]);
            m_psModel.m_isDefault = int.Parse(aData[dField["isDefault"]]) == 0 ? false : true;
            // Progress is runtime state and always starts at zero.
            m_psModel.m_iProgress = 0;
            MissionManager.GetInst().AddMission(m_psModel);
        }

        // The tutorial mission list is cleared and rebuilt from the same lines, using the same
        // column handling as the pass above.
        TutorialManager.Instance.m_lTutoMissionData.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            // A new MissionData for each tutorial row, so the tutorial list holds records built
            // separately from those handed to AddMission.
            MissionManager.MissionData m_psModel = new MissionManager.MissionData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_eMissionType = (MissionManager.MissionType)int.Parse(aData[dField["missionType"]]);
            if (!aData[dField["missionRefId"]].Equals(string.Empty))
                m_psModel.m_iMissionRefId = int.Parse(aData[dField["missionRefId"]]);
            if (!aData[dField["questId"]].Equals(string.Empty))
                m_psModel.m_iQuestId = int.Parse(aData[dField["questId"]]);
            m_psModel.m_iMissionRef = int.Parse(aData[dField["missionRef"]]);
            m_psModel.m_eRewardType = (RewardManager.Type)int.Parse(aData[dField["rewardType"]]);
            if (!aData[dField["rewardRefId"]].Equals(string.Empty))
                m_psModel.m_iRewardRefId = int.Parse(aData[dField["rewardRefId"]]);
            m_psModel.m_iRewardRef = int.Parse(aData[dField["rewardRef"]]);
            m_psModel.m_isLobbyMission = int.Parse(aData[dField["isLobbyMission"]]) == 0 ? false : true;
            m_psModel.m_iServerType = int.Parse(aData[dField["serverType"]]);
            m_psModel.m_isDefault = int.Parse(aData[dField["isDefault"]]) == 0 ? false : true;
            m_psModel.m_iProgress = 0;
            TutorialManager.Instance.m_lTutoMissionData.Add(m_psModel);
        }
    }
    /// <summary>
    /// One row per inventory level: the slot count from maxCount and the ruby upgrade cost from
    /// upgradeRuby.
    /// </summary>
    private void InventorySetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        InventoryManager.GetInst().m_lInventoryDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            InventoryManager.InventoryData m_psModel = new InventoryManager.InventoryData();
            m_psModel.m_iLevel = int.Parse(aData[dField["level"]]);
            m_psModel.m_iCount = int.Parse(aData[dField["maxCount"]]);
            m_psModel.m_iUpgrade = int.Parse(aData[dField["upgradeRuby"]]);
            InventoryManager.GetInst().m_lInventoryDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Missile definitions. Range, speed, explosion range and knockback are floats, and the
    /// resource name has any '\r' removed.
    /// </summary>
    private void MissileSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        MissileManager.GetInst().m_lMissileDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MissileManager.MissileData m_psModel = new MissileManager.MissileData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iMoveType = int.Parse(aData[dField["moveType"]]);
            m_psModel.m_fAttackRange = float.Parse(aData[dField["attackRange"]], CultureInfo.InvariantCulture);
            m_psModel.m_iBuffId = int.Parse(aData[dField["buffId"]]);
            m_psModel.m_fSpeed = float.Parse(aData[dField["speed"]], CultureInfo.InvariantCulture);
            m_psModel.m_iExplosionId = int.Parse(aData[dField["explosionId"]]);
            m_psModel.m_fExplosionRange = float.Parse(aData[dField["explosionRange"]], CultureInfo.InvariantCulture);
            m_psModel.m_fKnockbackPower = float.Parse(aData[dField["knockbackPower"]], CultureInfo.InvariantCulture);
            // Removing '\r' keeps a CRLF file from leaving a carriage return on the resource name.
            m_psModel.m_strResName = aData[dField["resName"]].Replace("\r", string.Empty);
            MissileManager.GetInst().m_lMissileDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Reward packages are grouped by their id: several rows with the same id become one list of
    /// rewards under that key, in file order.
    /// </summary>
    private void RewardPackageSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RewardManager.GetInst().m_dPackageRewardDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RewardManager.RewardData RewardPackage = new RewardManager.RewardData();

            // The package id becomes the dictionary key and is not stored on RewardData.
            int packageKey = int.Parse(aData[dField["id"]]);
            RewardPackage.m_eType = (RewardManager.Type)int.Parse(aData[dField["type"]]);
            RewardPackage.m_iRefId = int.Parse(aData[dField["refId"]]);
            // ref is kept as a raw string, not parsed, so its format is left to whatever reads the
            // reward.
            RewardPackage.m_strRef = aData[dField["ref"]];
            
            // For example, rows (7, gold), (7, item), (9, ruby) give {7: [gold, item], 9: [ruby]}.
            if (RewardManager.GetInst().m_dPackageRewardDataList.ContainsKey(packageKey))
                RewardManager.GetInst().m_dPackageRewardDataList[packageKey].Add(RewardPackage);
            else
            {
                List<RewardManager.RewardData> temp = new List<RewardManager.RewardData>();
                temp.Add(RewardPackage);
                RewardManager.GetInst().m_dPackageRewardDataList.Add(packageKey, temp);
            }
        }
    }
    /// <summary>
    /// Gacha rows keep only an id and a display name, in file order.
    /// </summary>
    private void RewardGachaSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RewardManager.GetInst().m_lGachaDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RewardManager.Gacha m_psModel = new RewardManager.Gacha();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strShowName = aData[dField["showName"]];
            RewardManager.GetInst().m_lGachaDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Production rows pair a count with a number of seconds, stored in RoomManager's gold-creation
    /// list.
    /// </summary>
    private void ProductionSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RoomManager.GetInst().m_lCreateGoldDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RoomManager.CreateGoldData m_psModel = new RoomManager.CreateGoldData();
            m_psModel.m_iCnt = int.Parse(aData[dField["count"]]);
            m_psModel.m_iSecond = int.Parse(aData[dField["second"]]);
            RoomManager.GetInst().m_lCreateGoldDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Shop offers. Purchase counters are runtime state: each load resets the current buy count and
    /// refresh timestamp to zero.
    /// </summary>
    private void MarketSaleSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        MarketManager.GetInst().m_lMarketSaleDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MarketManager.MarketSaleData m_psModel = new MarketManager.MarketSaleData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_iGrade = int.Parse(aData[dField["grade"]]);
            m_psModel.m_strInAppName = aData[dField["inAppName"]];
            m_psModel.m_iRewardType = int.Parse(aData[dField["rewardType"]]);
            m_psModel.m_iRewardRefId = int.Parse(aData[dField["rewardRefId"]]);
            m_psModel.m_iRewardRef = int.Parse(aData[dField["rewardRef"]]);
            m_psModel.m_iBuyType = int.Parse(aData[dField["buyType"]]);
            // price stays a string while jpPrice is parsed as an int, so the two price columns use
            // different formats.
            m_psModel.m_strPrice = aData[dField["price"]];
            m_psModel.m_iJpPrice = int.Parse(aData[dField["jpPrice"]]);
            // consumable, isHot and isActive use bool.Parse, so they need "true"/"false" text. A 0
            // or 1 in those cells throws FormatException.
            m_psModel.m_isConsumable = bool.Parse(aData[dField["consumable"]]);
            m_psModel.m_iTimeType = int.Parse(aData[dField["timeType"]]);
            m_psModel.m_iTimeValue = int.Parse(aData[dField["timeValue"]]);
            m_psModel.m_iMaxBuyCnt = int.Parse(aData[dField["maxBuyCnt"]]);
            m_psModel.m_iNowBuyCnt = 0;
            m_psModel.m_iRefreshTs = 0;
            m_psModel.m_strImgName = aData[dField["imgName"]];
            m_psModel.m_isHot = bool.Parse(aData[dField["isHot"]]);
            // The bonus column is stored as m_iBouns, the field name as the record declares it.
            m_psModel.m_iBouns = int.Parse(aData[dField["bonus"]]);
            m_psModel.m_isActive = bool.Parse(aData[dField["isActive"]]);
            MarketManager.GetInst().m_lMarketSaleDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Stage monster sets keep an id and a paired monster-set array, read with GetIntTwoArrayStr
    /// and 2.
    /// </summary>
    private void MonsterSetSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        MonsterManager.GetInst().m_lMonsterSetDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            MonsterManager.MonsterSetData m_psModel = new MonsterManager.MonsterSetData();
            m_psModel.m_iId =int.Parse(aData[dField["id"]]);
            m_psModel.m_aSet = SubUtill.GetIntTwoArrayStr(aData[dField["monsterSet"]],2);
            MonsterManager.GetInst().m_lMonsterSetDataList.Add(m_psModel);
        }
    }
    /// <summary>
    /// Guide pages keep an id and an image name, with any '\r' removed from the image name.
    /// </summary>
    private void GuideSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        GuideManager.GetInst().m_lGuideList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            GuideManager.GuideData m_psModel = new GuideManager.GuideData();
            m_psModel.m_iId = int.Parse(aData[dField["id"]]);
            m_psModel.m_strImgName = aData[dField["imgName"]].Replace("\r", string.Empty);
            GuideManager.GetInst().m_lGuideList.Add(m_psModel);
        }
    }
    /// <summary>
    /// One reward per daily-reward row, keyed only by its day number in a list kept in file order.
    /// </summary>
    private void DailyRewardSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RewardManager.GetInst().m_lDailyRewardDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RewardManager.DailyRewardData m_psData = new RewardManager.DailyRewardData();
            m_psData.m_iDay = int.Parse(aData[dField["day"]]);
            // The reward type is cast to RewardManager.Type without validation.
            m_psData.m_eType =  (RewardManager.Type)int.Parse(aData[dField["rewardType"]]);
            m_psData.m_iRefId = int.Parse(aData[dField["rewardRefId"]]);
            m_psData.m_iRef = int.Parse(aData[dField["rewardRef"]]);

            RewardManager.GetInst().m_lDailyRewardDataList.Add(m_psData);
        }
    }
    /// <summary>
    /// Occupation targets for invasions: resources, combat values, allowed generation, mask and
    /// suit ids, and a reward array. Every target starts not cleared.
    /// </summary>
    private void OccupationSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        InvasionManager.GetInst().m_lOccupationDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            InvasionManager.OccupationData m_psData = new InvasionManager.OccupationData();
            m_psData.m_iId = int.Parse(aData[dField["id"]]);
            m_psData.m_iGold = int.Parse(aData[dField["gold"]]);
            m_psData.m_iFuel = int.Parse(aData[dField["fuel"]]);
            m_psData.m_iTotalDp = int.Parse(aData[dField["totalDp"]]);
            m_psData.m_iAp = int.Parse(aData[dField["ap"]]);
            m_psData.m_iUnitCount = int.Parse(aData[dField["unitCount"]]);
            m_psData.m_iAvoidRate = int.Parse(aData[dField["avoidRate"]]);
            m_psData.m_iCriticalRate = int.Parse(aData[dField["criticalRate"]]);
            m_psData.m_aDefaultGenIds = SubUtill.GetIntOneArrayStr(aData[dField["defaultGenIds"]]);
            m_psData.m_aMaskIds = SubUtill.GetIntOneArrayStr(aData[dField["maskIds"]]);
            m_psData.m_aSuitIds = SubUtill.GetIntOneArrayStr(aData[dField["suitIds"]]);
            // The rewards cell is read with 3 as the second argument, where the rate columns
            // elsewhere use 2. Its cell format therefore differs from theirs.
            m_psData.m_aRewards = SubUtill.GetIntTwoArrayStr(aData[dField["rewards"]],3);
            m_psData.m_isClear = false;
            // uniq is read with bool.Parse and needs "true"/"false" text, while the other values
            // in this row are plain ints.
            m_psData.m_isUniq = bool.Parse(aData[dField["uniq"]]);
            m_psData.m_iBackGroundId = int.Parse(aData[dField["backGroundId"]]);

            InvasionManager.GetInst().m_lOccupationDataList.Add(m_psData);
        }
    }
    /// <summary>
    /// PvP rank rewards pair a rank with a reward array read the same way as occupation rewards,
    /// using 3 as the second argument.
    /// </summary>
    private void PvPRankRewardsSetting(TextAsset csvFile)
    {
        string[] aLine = csvFile.text.Split('\n');
        Dictionary<string, int> dField = SubUtill.SplitField(aLine[0]);
        RewardManager.GetInst().m_lPvPRankRewardDataList.Clear();
        for (int i = 1; i < aLine.Length; ++i)
        {
            string[] aData = aLine[i].Split(';');
            if (aData.Length == 0 || aData[0].CompareTo(string.Empty) == 0) continue;
            if (aData[aData.Length - 1].Length > 0 && aData[aData.Length - 1][aData[aData.Length - 1].Length - 1] == '\r') aData[aData.Length - 1] = aData[aData.Length - 1].Substring(0, aData[aData.Length - 1].Length - 1);
            RewardManager.PvPRankRewardData m_psData = new RewardManager.PvPRankRewardData();
            m_psData.m_iRank = int.Parse(aData[dField["rank"]]);
            // Shares the reward cell format of the occupation table, not that of the paired rate
            // columns.
            m_psData.m_aRewards = SubUtill.GetIntTwoArrayStr(aData[dField["rewards"]], 3);

            RewardManager.GetInst().m_lPvPRankRewardDataList.Add(m_psData);
        }
    }
	#endregion
}
