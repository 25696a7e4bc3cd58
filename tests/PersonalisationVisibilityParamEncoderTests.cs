/*
 * xUnit tests that pin the encoder's byte layout and write-back. The fixture kernel holds a
 * communication-mode brick and a personalisation brick, BuildFile registers numbered parameters
 * for an HMI, and HiddenRanks reads the Hidden flags back after a write. xUnit builds a new
 * instance per test, so each test starts with DowngradedCom False and an empty ParamList.
 */
using System.Collections.Generic;
using System.Linq;
using Nano3Personalisation;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using PersonalisationVisibilityParam;
using Xunit;

public class PersonalisationVisibilityParamEncoderTests
{
    string communicationModePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#";
    Kernel kernel = new Kernel();
    ParametersManagerBrick extraData = new ParametersManagerBrick();
    ParametersManagerBrick personalisation = new ParametersManagerBrick();
    PersonalisationVisibilityParamEncoder encoder = new PersonalisationVisibilityParamEncoder();
    ValueAttribute paramList = new ValueAttribute("");

    public PersonalisationVisibilityParamEncoderTests()
    {
        extraData[communicationModePath + "DowngradedCom|ATB#value"] = new ValueAttribute("False");
        // The assertions later read this same ParamList attribute object, so they see whatever the
        // encoder writes into it.
        personalisation["MDL#Personalisation|CFG#HMI0|PRM#ParamList|ATB#value"] = paramList;
        kernel.ElementsProvider.Add("ATV12#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel", extraData);
        kernel.ElementsProvider.Add("ATV12#PersonalisationModule#PersonalisationModule.CD.Personalisation.ParameterModel", personalisation);
        encoder.Initialize(kernel);
    }

    IFileContent BuildFile(string hmi, int count, params int[] hiddenRanks)
    {
        string hmiPath = "MDL#Personalisation|CFG#" + hmi + "|PRM#";
        List<FileContentElement> content = new List<FileContentElement>();
        // Elements are listed from the highest rank down while MyMenuList runs upward, so list
        // position and ValRank disagree.
        for (int rank = count - 1; rank >= 0; rank--)
        {
            personalisation[hmiPath + "P" + rank + "|ATB#Hidden"] = new ValueAttribute(hiddenRanks.Contains(rank).ToString());
            personalisation[hmiPath + "P" + rank + "|ATB#ValRank"] = new ValueAttribute(rank.ToString());
            content.Add(new FileContentElement(new ValueAttribute("P" + rank)));
        }
        personalisation[hmiPath + "MyMenuList|ATB#value"] = new ValueAttribute(string.Join(";", Enumerable.Range(0, count).Select(rank => "P" + rank)));
        // The Visibility_ prefix lets GetConfigurationHMIFromFile recover the HMI name.
        return new FileContent("Visibility_" + hmi, content);
    }

    string HiddenRanks(string hmi, int count)
    {
        return string.Join(" ", Enumerable.Range(0, count).Where(rank => ParameterTool.GetAttribute(hmi, "P" + rank, "Hidden", kernel).AsBoolean()));
    }

    [Fact]
    public void EncodeContentClearsTheBitsOfHiddenParameters()
    {
        // The first byte equals the parameter count in each test; 125 is 0111 1101, which clears
        // bits 1 and 7 for the hidden ranks, and 254 clears only bit 0.
        Assert.Equal(new byte[] { 8, 0, 125, 255 }, encoder.EncodeContent(BuildFile("HMI0", 8, 1, 7)));
        Assert.Equal(new byte[] { 8, 0, 254, 255 }, encoder.EncodeContent(BuildFile("HMI1", 8, 0)));
    }

    [Fact]
    public void CanWriteDataChecksTheSize()
    {
        IFileContent file = BuildFile("HMI0", 8);
        Assert.True(encoder.CanWriteData(file, new byte[4]));
        Assert.False(encoder.CanWriteData(file, new byte[2]));
        // The indexer replaces existing keys, where Add would throw on a duplicate.
        extraData[communicationModePath + "DowngradedCom|ATB#value"] = new ValueAttribute("True");
        extraData[communicationModePath + "DowngradedMode|ATB#value"] = new ValueAttribute("DRIVE_SUP");
        // The accepted size follows the mode: 4 bytes when DowngradedCom is False, 6 under
        // DRIVE_SUP and 2 under DRIVE_LESS.
        Assert.True(encoder.CanWriteData(file, new byte[6]));
        Assert.False(encoder.CanWriteData(file, new byte[2]));
        extraData[communicationModePath + "DowngradedMode|ATB#value"] = new ValueAttribute("DRIVE_LESS");
        Assert.True(encoder.CanWriteData(file, new byte[2]));
        Assert.False(encoder.CanWriteData(file, new byte[6]));
    }

    [Fact]
    public void WriteInFileSetsHiddenAndRefreshesMyMenuParamList()
    {
        IFileContent otherFile = BuildFile("HMI1", 8);
        IFileContent myMenuFile = BuildFile("HMI0", 8);
        // Missing has no Hidden or ValRank entry, and the write is expected to go through without
        // it.
        myMenuFile.GetContent().Insert(0, new FileContentElement(new ValueAttribute("Missing")));
        // Writing to HMI1 only updates its Hidden flags and leaves ParamList empty; the HMI0 write
        // with 219 (1101 1011) hides ranks 2 and 5 and refreshes ParamList.
        encoder.WriteInFile(otherFile, new byte[] { 8, 0, 254, 255 });
        Assert.Equal("0", HiddenRanks("HMI1", 8));
        Assert.Equal("", paramList.AsString());
        encoder.WriteInFile(myMenuFile, new byte[] { 8, 0, 219, 255 });
        Assert.Equal("2 5", HiddenRanks("HMI0", 8));
        Assert.Equal("P0;P1;P3;P4;P6;P7", paramList.AsString());
    }

    [Fact]
    public void WriteInFileReadsEveryParameterOfTheLastByte()
    {
        encoder.WriteInFile(BuildFile("HMI0", 16), new byte[] { 16, 0, 190, 125 });
        // 190 clears bits 0 and 6, and 125 clears bits 1 and 7 of the second data byte, that is,
        // ranks 9 and 15.
        Assert.Equal("0 6 9 15", HiddenRanks("HMI0", 16));
        Assert.Equal("P1;P2;P3;P4;P5;P7;P8;P10;P11;P12;P13;P14", paramList.AsString());
    }

    [Fact]
    public void APartlyFilledLastByteIsEncodedAndWrittenBack()
    {
        IFileContent file = BuildFile("HMI0", 5, 1, 3);
        // With five parameters, the unused bits 5 to 7 of 245 stay set; writing 229 clears bit 4
        // as well, which hides rank 4.
        Assert.Equal(new byte[] { 5, 0, 245, 255 }, encoder.EncodeContent(file));
        encoder.WriteInFile(file, new byte[] { 5, 0, 229, 255 });
        Assert.Equal("1 3 4", HiddenRanks("HMI0", 5));
    }
}
