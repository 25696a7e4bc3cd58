// Stand-in for the ParametersManager framework: its kernel, elements provider and parameter model.
using System.Collections.Generic;

namespace ParametersManager.Architecture
{
    public class Kernel
    {
        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();
    }

    public class ElementsProvider : Dictionary<string, object>
    {
        public T GetElement<T>(string id) where T : class
        {
            return this.GetValueOrDefault(id) as T;
        }
    }

    public class ParametersManagerBrick : Dictionary<string, object>
    {
        public object GetElement(string path)
        {
            return this.GetValueOrDefault(path);
        }
    }
}
