/*
 * Rebuilds HMI0's ParamList from its MyMenuList, dropping each parameter whose Hidden attribute is
 * true and keeping menu order.
 */
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace Nano3Personalisation
{
    public class PersonalisationHMIDataManager(Kernel kernel)
    {
        string myMenuHMIName = "HMI0";

        public void FieldParamListFromMyMenuList()
        {
            IAttribute myMenuList = ParameterTool.GetAttribute(myMenuHMIName, "MyMenuList", "value", kernel);
            List<string> paramList = new List<string>();
            // Example: MyMenuList P0;P1;P2 with P1 hidden gives P0;P2; an empty list still yields
            // one empty name, which is looked up like any other.
            foreach (string paramName in myMenuList.AsString().Split(';'))
            {
                IAttribute hiddenAttribute = ParameterTool.GetAttribute(myMenuHMIName, paramName, PersonalisationCte.GetAttributeHidden(), kernel);
                if (!hiddenAttribute.AsBoolean())
                {
                    paramList.Add(paramName);
                }
            }
            ParameterTool.GetAttribute(myMenuHMIName, "ParamList", "value", kernel).ChangeFromString(this, string.Join(";", paramList));
        }
    }
}
