/*
 * Scans every .cs file under src for GetText calls that pass a literal id and then values, and
 * keeps the largest count of values seen for each id. For Korean and then Japanese, it asks
 * LanguageManager for each id with three markers and checks that each counted marker comes back.
 * It also checks that mission and desire texts built from table data contain their number and no
 * '#' or '_'. A second test opens a citizen's info, jumps to its guide, and checks that the guide
 * replaces the info and that closing the guide restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using Xunit;

/// <summary>The texts the code fills with values, and the citizen info's guide.</summary>
public class TextsAndGuideTests : GameSession
{
    [Fact]
    public void EveryTextTheCodeFillsWithValuesHasItsRowWithEachValueInBothLanguages()
    {
        Start();
        Shell.Execute("frames 600"); // the login loads its fixed texts, then the tables
        // Each GetText("ID", values...) in src, with its count of values.
        Dictionary<string, int> ids = new Dictionary<string, int>();
        // Climbs from the test binary's folder through its parents until src/Game.csproj is found;
        // if no parent has it, GetDirectoryName ends at null and Path.Combine throws.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Game.csproj"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        foreach (string file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs"))
        {
            string code = File.ReadAllText(file);
            // The pattern needs a literal id followed by a comma, so calls with no values or with
            // a computed id are not counted.
            foreach (Match call in Regex.Matches(code, @"GetText\(\s*""(\w+)""\s*,"))
            {
                // Starts at 1 because the comma the match ended on already comes before the first
                // value. For GetText("X", a, f(b, c)), the comma after a is at depth 0 and makes
                // 2, and the comma inside f is at depth 1 and is skipped. The loop stops when the
                // call's own ')' takes depth to -1.
                int values = 1;
                for (int i = call.Index + call.Length, depth = 0; depth >= 0; i++)
                {
                    // Jumps to the closing quote so that commas and parentheses inside string
                    // literals are not counted.
                    if (code[i] == '"') i = code.IndexOf('"', i + 1);
                    else if (code[i] == '(') depth++;
                    else if (code[i] == ')') depth--;
                    else if (code[i] == ',' && depth == 0) values++;
                }
                // When the same id is used with different numbers of values, the largest number is
                // kept.
                ids[call.Groups[1].Value] = Math.Max(values, ids.GetValueOrDefault(call.Groups[1].Value));
            }
        }
        // Checks that the counter works on an id whose call passes three values.
        Assert.Equal(3, ids["CLEAR_ITEM"]);

        LanguageManager lang = LanguageManager.GetInst();
        foreach (string language in new[] { "Korean", "Japanese" })
        {
            lang.SetBaseLanguage(language);
            foreach (KeyValuePair<string, int> id in ids)
            {
                // Three markers are always passed, and only the first id.Value of them must
                // appear, so a translation that drops a placeholder fails with its language and id
                // in the message.
                string text = lang.GetText(id.Key, "<1>", "<2>", "<3>");
                for (int n = 1; n <= id.Value; n++)
                    Assert.True(text.Contains("<" + n + ">"), language + " " + id.Key + ": " + text);
            }
            // The ids built from a type: each mission's goal (and room) and each desire's count filled in.
            Action<string, int> filled = (text, value) =>
                Assert.True(text.Contains(value.ToString()) && !text.Contains('#') && !text.Contains("_"), language + " " + text);
            // Fails if the number is missing or if a '#' or '_' is left in the text.
            foreach (MissionManager.MissionData mission in MissionManager.GetInst().m_lMissionDataList)
                filled(MissionManager.GetInst().GetMissionText(mission), mission.m_iMissionRef);
            foreach (CharacterManager.HappinessDesire desire in CharacterManager.GetInst().m_lHappinessDesire)
                filled(CharacterManager.GetInst().GetDesireBodyText(desire.m_iId), desire.m_iDesireRef);
        }
    }

    [Fact]
    public void TheCitizenInfosGuideOpensItsPageAndClosesBackToTheInfo()
    {
        ToLobby();
        const string INFO = "SceneController/m_pCitizenInfoPanel", GUIDE = "SceneController/m_pGuidePanel";
        Shell.Execute("call LobbyScene_Controller.OpenCitizenListPanel AllShow true");
        Shell.Execute("frames 10");
        // Tapping the first row of the list opens that citizen's info panel.
        Shell.Execute("tap SceneController/m_pCitizenListPanel/m_pReuseGrid/LobbyScene_CitizenListContent");
        Shell.Execute("frames 10");
        Assert.True(Shell.Find(INFO).activeSelf);

        Shell.Execute("call LobbyScene_CitizenInfoPanel.DirectGuideBtn");
        Shell.Execute("frames 30");
        string screen = Show(GUIDE);
        // The guide opens on the page titled GUIDE_TITLE_10 with the guide_citizen sprite, and the
        // info panel is hidden while it shows.
        Assert.Contains(GUIDE + "/Title  label \"GUIDE_TITLE_10\"", screen);
        Assert.Contains("GuideInfo/Sprite  sprite guide_citizen", screen);
        Assert.False(Shell.Find(INFO).activeSelf);

        Shell.Execute("call LobbyScene_Controller.CloseGuidePanel");
        Shell.Execute("frames 30");
        Assert.False(Shell.Find(GUIDE).activeSelf);
        Assert.True(Shell.Find(INFO).activeSelf);
        // Closing the guide must leave no OkBack dialog showing under FEEDBACK.
        Assert.False(Shell.Find(FEEDBACK + "/OkBack").activeSelf);
    }
}
