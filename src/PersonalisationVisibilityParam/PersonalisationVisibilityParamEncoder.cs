/*
 * Converts the hidden flags of a file's parameters into a bitmap and back. The byte array has a
 * two-byte header (element count, then zero), followed by one bit per parameter, padded to an even
 * length. Each parameter's bit position comes from its rank attribute in the HMI configuration,
 * and a set bit means the parameter is not hidden. CanWriteData checks the incoming array's length
 * before WriteInFile applies it, and relaxes that check when the extra-data parameter model
 * reports downgraded communication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Files;
using ParametersManager.Architecture;
using Nano3Personalisation;

namespace PersonalisationVisibilityParam
{
    public class PersonalisationVisibilityParamEncoder : FileEncoder
    {
        /// <summary>
        /// Key under which the kernel's elements provider returns the parameter brick; the two
        /// paths below are looked up inside that brick.
        /// </summary>
        string extraDataPM = "ATV12#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        string downgradedComPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        string downgradedModePath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedMode|ATB#value";

        private bool DowngradedCom(ParametersManagerBrick envPm)
        {
            IAttribute paramAtt = envPm.GetElement(downgradedComPath) as IAttribute;
            return(paramAtt.AsBoolean());
        }

        private string DowngradedMode(ParametersManagerBrick envPm)
        {
            IAttribute paramAtt = envPm.GetElement(downgradedModePath) as IAttribute;
            return(paramAtt.AsString());
        }
        #region tools

        public override byte[] EncodeContent(IFileContent fileToEncode)
        {
            IList<FileContentElement> fileContent = fileToEncode.GetContent();
            // One bit per element rounded up to whole bytes, plus two header bytes, then made
            // even. For example, 10 elements give (10+7)/8 + 2 = 4 bytes, and 17 elements give 5,
            // which is padded to 6.
            int fileSize = (fileContent.Count + 7) / 8 + 2;
            if (fileSize % 2 != 0)
            {
                fileSize = fileSize + 1;
            }
            Byte[] fileData = new Byte[fileSize];
            // Convert.ToByte throws OverflowException if the content holds more than 255 elements.
            fileData[0] = System.Convert.ToByte(fileContent.Count);
            fileData[1] = 0;
            for(int i=2;i<fileSize;i++)
            {
                // Every bit starts set, so any element that is not hidden, and every padding bit,
                // reads as visible.
                fileData[i] = 255;
            }

            int index = 0;
            int rank = 0;
            string configurationHMIName = PersonalisationCte.GetConfigurationHMIFromFile(fileToEncode.GetName());
            string hiddenName = PersonalisationCte.GetAttributeHidden();
            string indexName = PersonalisationCte.GetAttributeValRank();

            foreach(FileContentElement fileElement in fileContent)
            {
                IAttribute paramAttribute = fileElement.GetAttribute();
                IAttribute hiddenAttribute = ParameterTool.GetAttribute(configurationHMIName, paramAttribute.AsString(), hiddenName, kernel);
                IAttribute attributeIndex = ParameterTool.GetAttribute(configurationHMIName, paramAttribute.AsString(), indexName, kernel);


                ushort fileIndex = ushort.Parse(attributeIndex.AsString());
                // Turns the rank into a byte index and a bit rank. The byte index is then shifted
                // past the two header bytes.
                BitField.RetrievePosition(fileIndex, ref index, ref rank, true);
                index = index+2;
                byte data = fileData[index];
                if (hiddenAttribute.AsBoolean())
                {
                    // BitField.Disable gets a copy of the byte, and its return value is written
                    // back into the array.
                    fileData[index] = BitField.Disable(ref data, (byte)rank);
                }
            }
            Trace(fileToEncode, fileData);
            return fileData;
        }

        public override bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData)
        {
            Boolean result = false;
            int fileDataLength = fileData.Length;
            // Uses the same size formula as EncodeContent, so a freshly encoded array always
            // matches here.
            int fileContentLength = (fileToWriteOn.GetContent().Count + 7) / 8 + 2;
            if (fileContentLength % 2 != 0)
            {
                fileContentLength = fileContentLength + 1;
            }
            // An empty array never passes the exact-size test.
            if (fileDataLength != 0 && fileDataLength == fileContentLength)
            {
                result = true;
            }
            else
            {
                ParametersManagerBrick extraDataParameter = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(extraDataPM);
                if (DowngradedCom(extraDataParameter))
                {
                    switch (DowngradedMode(extraDataParameter))
                    {
                        // In this mode, data longer than expected is also accepted. Any mode other
                        // than the two listed leaves the result false.
                        case "DRIVE_SUP":
                            if (fileDataLength >= fileContentLength)
                            {
                                result = true;
                            }
                            break;
                        case "DRIVE_LESS":
                            // In this mode, shorter data is accepted, including an empty array.
                            if (fileDataLength <= fileContentLength)
                            {
                                result = true;
                            }
                            break;
                    }
                }
            }
            return result;
        }

        public override void WriteInFile(IFileContent fileToEncode, Byte[] fileData)
        {
            IList<FileContentElement> fileContent = fileToEncode.GetContent();
            int index = 0;
            int rank = 0;
            Boolean valueHasChanged = false;
            string configurationHMIName = PersonalisationCte.GetConfigurationHMIFromFile(fileToEncode.GetName());
            string hiddenName = PersonalisationCte.GetAttributeHidden();
            string indexName = PersonalisationCte.GetAttributeValRank();

            foreach (FileContentElement fileElement in fileContent)
            {
                IAttribute paramAttribute = fileElement.GetAttribute();
                IAttribute hiddenAttribute = ParameterTool.GetAttribute(configurationHMIName, paramAttribute.AsString(), hiddenName, kernel);
                IAttribute attributeIndex = ParameterTool.GetAttribute(configurationHMIName, paramAttribute.AsString(), indexName, kernel);
                


                // Elements missing either attribute are skipped. They keep index from the previous
                // element, and that index is what the break test below sees.
                if (hiddenAttribute != null && attributeIndex != null)
                {
                    ushort fileIndex = ushort.Parse(attributeIndex.AsString());
                    BitField.RetrievePosition(fileIndex, ref index, ref rank, true);
                    index = index + 2;
                    // The bound comes from the count in header byte 0, not from the array length.
                    // With a count of 10, only byte indices up to (10+7)/8 + 1 = 3 are read.
                    if (index <= ((fileData[0] + 7) / 8 + 1))
                    {
                        // A cleared bit means hidden, the inverse of what EncodeContent writes.
                        Boolean valeur = !BitField.IsTrue(fileData[index], (byte)rank);
                        if (valeur != hiddenAttribute.AsBoolean())
                        {
                            // The attribute is only changed when the decoded value differs,
                            // passing this encoder as the source of the change.
                            hiddenAttribute.ChangeFromString(this, valeur.ToString());
                            valueHasChanged = true;
                        }
                    }
                }
                // Stops the loop once the computed byte index lies past the end of the data.
                if (index > fileData.Length)
                    break;
            }
            Trace(fileToEncode, fileData);
            if (valueHasChanged)
            {
                PersonalisationHMIDataManager personalizedHmi = new PersonalisationHMIDataManager(kernel);
                // The HMI list is refreshed only when something changed and the file name is
                // non-empty and ends in '0'.
                if (fileToEncode.GetName().Length != 0 &&
                    fileToEncode.GetName()[fileToEncode.GetName().Length - 1] == '0')
                {
                    personalizedHmi.FieldParamListFromMyMenuList();
                }
            }
        }


        /// <summary>
        /// Formats each byte as a decimal number followed by a space into a local string.
        /// </summary>
        void Trace(IFileContent fileToEncode, Byte[] fileData)
        {
            string hex = string.Empty;

            for (int i = 0; i < fileData.Length; i++)
            {
                hex += string.Format("{0} ", fileData[i]);
            }
        }
        #endregion
    }
}
