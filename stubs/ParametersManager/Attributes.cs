// Stand-in for the ParametersManager framework: an attribute holding its value as a string.
namespace ParametersManager.Valorizations.Attributes
{
    public interface IAttribute
    {
        bool AsBoolean();
        string AsString();
        void ChangeFromString(object sender, string value);
    }

    public class ValueAttribute : IAttribute
    {
        string value;

        public ValueAttribute(string value)
        {
            this.value = value;
        }

        public bool AsBoolean()
        {
            return bool.Parse(value);
        }

        public string AsString()
        {
            return value;
        }

        public void ChangeFromString(object sender, string value)
        {
            this.value = value;
        }
    }
}
