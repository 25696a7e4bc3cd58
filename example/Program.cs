/*
 * Demo that builds an in-memory kernel with a communication-mode brick and an HMI0 personalisation
 * brick of eight parameters. It encodes the Visibility_HMI0 file to bytes, clears one visibility
 * bit, writes the bytes back and prints the refreshed ParamList.
 */
using System;
using System.Collections.Generic;
using Nano3Personalisation;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using PersonalisationVisibilityParam;

string hmi0Path = "MDL#Personalisation|CFG#HMI0|PRM#";
string[] codes = { "ACC", "DEC", "LSP", "HSP", "ITH", "UFR", "FLG", "STA" };
ParametersManagerBrick extraData = new ParametersManagerBrick();
extraData.Add("MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value", new ValueAttribute("False"));
ParametersManagerBrick personalisation = new ParametersManagerBrick();
List<FileContentElement> content = new List<FileContentElement>();
for (int i = 0; i < codes.Length; i++)
{
    // Hidden is true for i = 2 and 5 (LSP, UFR), and ValRank equals the index, so in the layout
    // the tests expect their bits are 2 and 5 of the third byte, giving 219.
    personalisation.Add(hmi0Path + codes[i] + "|ATB#Hidden", new ValueAttribute((i % 3 == 2).ToString()));
    personalisation.Add(hmi0Path + codes[i] + "|ATB#ValRank", new ValueAttribute(i.ToString()));
    content.Add(new FileContentElement(new ValueAttribute(codes[i])));
}
personalisation.Add(hmi0Path + "MyMenuList|ATB#value", new ValueAttribute(string.Join(";", codes)));
// Kept in a local so its new value can be printed after WriteInFile replaces it.
ValueAttribute paramList = new ValueAttribute("");
personalisation.Add(hmi0Path + "ParamList|ATB#value", paramList);
Kernel kernel = new Kernel();
kernel.ElementsProvider.Add("ATV12#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel", extraData);
kernel.ElementsProvider.Add("ATV12#PersonalisationModule#PersonalisationModule.CD.Personalisation.ParameterModel", personalisation);

IFileContent file = new FileContent("Visibility_HMI0", content);
PersonalisationVisibilityParamEncoder encoder = new PersonalisationVisibilityParamEncoder();
encoder.Initialize(kernel);
byte[] data = encoder.EncodeContent(file);
Console.WriteLine("Encoded: " + string.Join(" ", data));
Console.WriteLine("CanWriteData: " + encoder.CanWriteData(file, data));
// Clears bit 1 (ValRank 1, DEC): 219 becomes 217, so ParamList should come out as
// ACC;HSP;ITH;FLG;STA.
BitField.Disable(ref data[2], 1);
encoder.WriteInFile(file, data);
Console.WriteLine("ParamList: " + paramList.AsString());
