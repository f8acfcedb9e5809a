/*
 * Checks SubUtill's static helpers by calling them with fixed inputs and comparing the results.
 * The helpers covered are JSON-style array parsing, reading a CSV header into column indexes, a
 * weighted random pick, the rules for names, ids and passwords, the client version string, and
 * turning seconds into text. Only the clock test touches other state: it tears down the
 * LanguageManager singleton before it formats.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>SubUtill's rules: the table and answer parsers, the weighted pick, the name checks and the clocks.</summary>
public class SubUtillRulesTests
{
    [Fact]
    public void JsonArrayTextsBecomeArrays()
    {
        Assert.Equal(new[] { 3, 0, 12 }, SubUtill.GetIntOneArrayStr("[3,0,12]"));
        Assert.Equal(new[] { 0.5f, 2f }, SubUtill.GetFloatOneArrayStr("[0.5,2]"));
        // The second argument is the column count of each inner array, so the result here is a 2
        // by 2 table.
        Assert.Equal(new[,] { { 101, 30 }, { 102, 70 } }, SubUtill.GetIntTwoArrayStr("[[101,30],[102,70]]", 2));
    }

    [Fact]
    public void TheHeaderLineNamesTheColumnsWithoutItsLineEnd()
    {
        // The trailing carriage return must be trimmed, or the last key would be "korean\r" and
        // the lookup would throw.
        Dictionary<string, int> header = SubUtill.SplitField("id;japanese;korean\r");
        Assert.Equal(0, header["id"]);
        Assert.Equal(2, header["korean"]);
    }

    [Fact]
    public void TheWeightedPickNeverTakesAnEntryOfWeightZero()
    {
        // Only the middle row has a nonzero weight, so every one of the 50 draws must return its
        // value, 9.
        int[,] weights = { { 7, 0 }, { 9, 5 }, { 11, 0 } };
        for (int i = 0; i < 50; i++) Assert.Equal(9, SubUtill.GetTwoArrayRandomValue(weights));
    }

    [Fact]
    public void TheWeightedPickFollowsTheWeights()
    {
        int[,] weights = { { 1, 10 }, { 2, 90 } };
        int ones = 0;
        for (int i = 0; i < 2000; i++) if (SubUtill.GetTwoArrayRandomValue(weights) == 1) ones++;
        // A 10% weight over 2000 draws expects about 200 ones. The range 100 to 320 leaves room
        // for random spread but fails on a uniform pick, which gives about 1000, or an inverted
        // one, which gives about 1800.
        Assert.InRange(ones, 100, 320);
    }

    [Fact]
    public void NickNamesTakeLettersDigitsSpacesAndAsianScriptsOnly()
    {
        Assert.True(SubUtill.NickNameCheck("Ann 99 한글 かな カナ 漢字"));
        Assert.False(SubUtill.NickNameCheck("Ann!"));
        Assert.False(SubUtill.NickNameCheck("a_b"));
    }

    [Fact]
    public void MappingIdsAreLatinAndDigitsAndPasswordsHaveNoAsianScript()
    {
        Assert.True(SubUtill.MappingIdCheck("user01"));
        Assert.False(SubUtill.MappingIdCheck("user 01"));
        Assert.True(SubUtill.MappingPasswordCheck("p@ss w0rd!"));
        Assert.False(SubUtill.MappingPasswordCheck("pass한"));
        Assert.False(SubUtill.MappingPasswordCheck("passか"));
    }

    [Fact]
    public void TheClientVersionIsThePublishNumberSpelledWithDots()
    {
        Assert.Equal("1.3.5", SubUtill.GetClientVer());
    }

    [Fact]
    public void SecondsAreShownAsDaysAndClockTime()
    {
        // The language manager is torn down first, so these expected strings hold for it in that
        // state rather than after any tables are loaded.
        LanguageManager.GetInst().Destroy();
        // 90061 is 86400 + 3600 + 60 + 1, which is one day with 01:01:01 left over. Below a day,
        // as with 3599, only the clock part is shown.
        Assert.Equal("1DAY 01:01:01", SubUtill.GetTimeBySecond(90061));
        Assert.Equal("00:59:59", SubUtill.GetTimeBySecond(3599));
        // 3725 is 3600 + 120 + 5, which gives 1 hour, 2 minutes and 5 seconds, each padded to two
        // digits.
        Assert.Equal("01HOUR 02MIN 05SEC", SubUtill.GetStringTimeBySecond(3725));
        // 176400 seconds is 2 days and 1 hour. The leftover hour is dropped and a trailing space
        // is kept. Anything under 86400 gives an empty string.
        Assert.Equal("2DAY ", SubUtill.GetStringDayBySecond(172800 + 3600));
        Assert.Equal(string.Empty, SubUtill.GetStringDayBySecond(86399));
        Assert.Equal(0, SubUtill.DateTimeToSecondTime(SubUtill.SecondTimeToDateTime(0)));
    }
}
