/*
 * Attribute names, and the HMI configuration taken from a file name.
 */
namespace Nano3Personalisation
{
    public static class PersonalisationCte
    {
        public static string GetConfigurationHMIFromFile(string fileName)
        {
            // Visibility_HMI0 gives HMI0; with no underscore the whole name is returned.
            return fileName.Substring(fileName.LastIndexOf('_') + 1);
        }

        public static string GetAttributeHidden()
        {
            return "Hidden";
        }

        public static string GetAttributeValRank()
        {
            return "ValRank";
        }
    }
}
