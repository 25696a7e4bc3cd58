/*
 * Resolves one attribute of a personalisation parameter for a given HMI configuration from the
 * kernel's personalisation brick.
 */
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Nano3Personalisation
{
    public static class ParameterTool
    {
        static string personalisationPM = "ATV12#PersonalisationModule#PersonalisationModule.CD.Personalisation.ParameterModel";

        public static IAttribute GetAttribute(string configurationHMIName, string paramName, string attributeName, Kernel kernel)
        {
            ParametersManagerBrick personalisationParameter = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(personalisationPM);
            // For (HMI0, ACC, Hidden) this builds MDL#Personalisation|CFG#HMI0|PRM#ACC|ATB#Hidden;
            // an element that is not an IAttribute comes back as null.
            string path = "MDL#Personalisation|CFG#" + configurationHMIName + "|PRM#" + paramName + "|ATB#" + attributeName;
            return personalisationParameter.GetElement(path) as IAttribute;
        }
    }
}
