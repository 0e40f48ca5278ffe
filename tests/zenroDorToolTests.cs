/*
 * Checks that capability flags survive a round trip through two bytes. It also checks that
 * CountryCodeManager fills its map from a file of quoted two-column lines, and that a missing file
 * leaves the map empty and writes a log line.
 */
using System;
using System.IO;
using ns_zenroDorTool;
using Xunit;

public class zenroDorToolTests
{
    [Fact]
    public void capabilityFlagsGoToBytesAndBack()
    {
        zenroDorCapbility capbility = new zenroDorCapbility { irDisable = true, apEnable = true, batchCmdEnable = true, dscEnable = true, eblongEnable = true };
        byte[] bytes = capbility.parseToBytes();
        Assert.Equal(new byte[] { 0x02, 0x55 }, bytes);

        zenroDorCapbility parsed = new zenroDorCapbility { zwDisable = true, includeEnable = true, groupCmdEnable = true };
        // zwDisable, includeEnable and groupCmdEnable are set beforehand, so the assert shows that
        // parse also clears flags missing from the bytes.
        parsed.parse(bytes);
        Assert.Equal(new[] { true, false, true, false, true, false, true, true },
            new[] { parsed.irDisable, parsed.zwDisable, parsed.apEnable, parsed.includeEnable, parsed.batchCmdEnable, parsed.groupCmdEnable, parsed.dscEnable, parsed.eblongEnable });
    }

    [Fact]
    public void countryTableIsReadFromItsFile()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "'CN','China'\n'US','United States'\n");
        CountryCodeManager manager = new CountryCodeManager(file);
        // The file is deleted before the map is read, so the constructor must load everything at
        // once.
        File.Delete(file);
        Assert.Equal(2, manager.countryCodeMap.Count);
        Assert.Equal("China", manager.countryCodeMap["CN"]);
        Assert.Equal("United States", manager.countryCodeMap["US"]);
    }

    [Fact]
    public void missingCountryFileLeavesTheTableEmptyAndIsLogged()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
        CountryCodeManager manager = new CountryCodeManager(file);
        Assert.Empty(manager.countryCodeMap);
        // The entry is expected on the last line of the shared log, in Namespace.Class.Method form
        // followed by a colon and the missing path.
        string[] log = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "mylog.txt"));
        Assert.Contains("ns_zenroDorTool.CountryCodeManager.Parser:", log[^1]);
        Assert.Contains(file, log[^1]);
    }
}
