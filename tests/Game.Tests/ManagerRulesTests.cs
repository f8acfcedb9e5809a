/*
 * Checks manager rules directly, without a scene or a server. Each test resets a singleton with
 * Destroy, fills its tables by hand, feeds it a parsed JSON answer where one is needed and asserts
 * the result.
 */
using ChemiJson;
using Xunit;

/// <summary>The rules of the game's managers that its jobs rest on.</summary>
public class ManagerRulesTests
{
    /// <summary>
    /// Builds a fresh manager with one REWARD text per language; the K and J prefixes show which
    /// table answered, and the @ in the text must come out as a line break.
    /// </summary>
    static LanguageManager Language()
    {
        LanguageManager.GetInst().Destroy();
        LanguageManager lang = LanguageManager.GetInst();
        lang.m_dKorean.Add("REWARD", "K #1 got #2 x#3@done");
        lang.m_dJapanese.Add("REWARD", "J #1 got #2 x#3@done");
        return lang;
    }

    [Fact]
    public void GetTextFillsArgumentsBreaksLinesAndFollowsTheLanguage()
    {
        LanguageManager lang = Language();
        // Before SetBaseLanguage the Japanese table answers.
        Assert.Equal("J Ann got gold x3\ndone", lang.GetText("REWARD", "Ann", "gold", "3"));
        // Any placeholder without an argument stays as written: two arguments fill #1 and #2 and
        // leave #3.
        Assert.Equal("J Ann got gold x#3\ndone", lang.GetText("REWARD", "Ann", "gold"));
        Assert.Equal("J Ann got #2 x#3\ndone", lang.GetText("REWARD", "Ann"));
        Assert.Equal("J #1 got #2 x#3\ndone", lang.GetText("REWARD"));
        lang.SetBaseLanguage("Korean");
        // An empty argument also leaves its placeholder untouched.
        Assert.Equal("K #1 got gold x#3\ndone", lang.GetText("REWARD", string.Empty, "gold"));
    }

    [Fact]
    public void GetTextAnswersTheKeyItDoesNotKnow()
    {
        // An unknown key comes back as itself, whatever arguments are given.
        Assert.Equal("NO_SUCH_KEY", Language().GetText("NO_SUCH_KEY", "a", "b", "c"));
    }

    [Fact]
    public void ProhibitedWordsAreFoundInAnyCase()
    {
        LanguageManager lang = Language();
        lang.m_lProhibitLanguage.Add("BadWord");
        // The word is found in any case and inside a longer name.
        Assert.True(lang.ProhibitLanguageCheck("xxbadwordxx"));
        Assert.False(lang.ProhibitLanguageCheck("goodname"));
    }

    [Fact]
    public void PrepareBuffCountsAddFromTheServerAnswerAndNeverGoNegative()
    {
        BuffManager.GetInst().Destroy();
        BuffManager buffs = BuffManager.GetInst();
        buffs.m_lPrepareBuffDataList.Add(new BuffManager.PrepareBuff { m_iId = 1, m_iCount = 2 });
        buffs.m_lPrepareBuffDataList.Add(new BuffManager.PrepareBuff { m_iId = 2 });

        // The string "4" must count like a number. Id 9 has no row in the table.
        JsonObjectCollection answer = (JsonObjectCollection)new JsonTextParser().Parse("{\"1\":3,\"2\":\"4\",\"9\":1}");
        buffs.ParsePrepareBuff(answer);

        // Answers add to the stored count: 2 + 3 = 5.
        Assert.Equal(5, buffs.GetPrepareBuffData(1).m_iCount);
        Assert.Equal(4, buffs.GetPrepareBuffData(2).m_iCount);
        // Taking 7 from 5 stops at 0 instead of going to -2.
        buffs.MinusPrepareBuff(1, 7);
        Assert.Equal(0, buffs.GetPrepareBuffData(1).m_iCount);
    }

    [Fact]
    public void RecipesTheServerListsAreUnlocked()
    {
        ItemManager.GetInst().Destroy();
        ItemManager items = ItemManager.GetInst();
        for (int id = 1; id <= 3; id++) items.m_lItemRecipeDataList.Add(new ItemManager.ItemRecipeData { m_iId = id, m_isLock = true });

        JsonObjectCollection answer = (JsonObjectCollection)new JsonTextParser().Parse("{\"recipes\":[1,3]}");
        // Only the ids the answer lists are unlocked; id 2 stays locked.
        items.ParseRecipeData((JsonArrayCollection)answer["recipes"]);

        Assert.False(items.GetItemRecipeData(1).m_isLock);
        Assert.True(items.GetItemRecipeData(2).m_isLock);
        Assert.False(items.GetItemRecipeData(3).m_isLock);
    }

    [Fact]
    public void AGuideStepIsCompletedOnce()
    {
        GuideManager.GetInst().Destroy();
        GuideManager guide = GuideManager.GetInst();
        guide.EndStep(GuideManager.LobbySceneStep.HpCure);
        // Ending the same step twice records it once.
        guide.EndStep(GuideManager.LobbySceneStep.HpCure);
        Assert.Single(guide.m_lCompleteLobbySceneStep);
    }
}
