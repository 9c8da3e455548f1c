/*
 * Tests the factory's static helpers: reading the BID value from a settings file, parsing
 * hexadecimal text, and the creation calls throwing when only the sample is installed.
 */
using System;
using System.IO;
using Xunit;

public class FactoryTests
{
    [Fact]
    public void TryReadAapId_TakesTheLastHexBidLine()
    {
        string file = Path.GetTempFileName();
        try
        {
            // "NOEQUALS" has no '=', "BID=2=3" has two, and "bid=7" differs in case, so none of
            // them is used; of the valid lines the last one, "ff", wins and gives 255.
            File.WriteAllLines(file, new[] { "BID=1A", "NOEQUALS", "BID=2=3", "bid=7", "BID=ff" });
            int aapId = -1;
            Assert.True(PanicButtonFactory.TryReadAapId(file, ref aapId));
            Assert.Equal(255, aapId);

            File.WriteAllLines(file, new[] { "BID=zz" });
            // An unparseable value returns false and resets aapId to 0, not the earlier 255.
            Assert.False(PanicButtonFactory.TryReadAapId(file, ref aapId));
            Assert.Equal(0, aapId);

            aapId = 5;
            // A missing file returns false and leaves aapId at 5.
            Assert.False(PanicButtonFactory.TryReadAapId(file + ".missing", ref aapId));
            Assert.Equal(5, aapId);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void ParseHexInt_ReadsBase16_AndGivesZeroForBadText()
    {
        Assert.Equal(26, PanicButtonFactory.ParseHexInt("0x1A"));
        // "FFFFFFFF" wraps to -1 as a 32-bit int, while null and the nine-digit value, which
        // overflows, both give 0.
        Assert.Equal(-1, PanicButtonFactory.ParseHexInt("FFFFFFFF"));
        Assert.Equal(0, PanicButtonFactory.ParseHexInt(null));
        Assert.Equal(0, PanicButtonFactory.ParseHexInt("123456789"));
    }

    [Fact]
    public void SettingsFileReaders_FailWithoutTheHiddenStrings()
    {
        TestSupport.InstallSample();
        Assert.ThrowsAny<Exception>(() => PanicButtonFactory.CreatePanicButton());
        Assert.ThrowsAny<Exception>(() => PanicButtonFactory.CreatePanicButtonFromDatabase());
        Assert.ThrowsAny<Exception>(() => PanicButtonFactory.GetStoredValue());
    }
}
