// Stand-in for the ParametersManager framework: file content and the base of the file encoders it loads.
using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Valorizations.Files
{
    public interface IFileContent
    {
        IList<FileContentElement> GetContent();
        string GetName();
    }

    public class FileContent(string name, IList<FileContentElement> content) : IFileContent
    {
        public IList<FileContentElement> GetContent()
        {
            return content;
        }

        public string GetName()
        {
            return name;
        }
    }

    public class FileContentElement(IAttribute attribute)
    {
        public IAttribute GetAttribute()
        {
            return attribute;
        }
    }

    public abstract class FileEncoder
    {
        protected Kernel kernel;

        public void Initialize(Kernel kernel)
        {
            this.kernel = kernel;
        }

        public abstract byte[] EncodeContent(IFileContent fileToEncode);

        public abstract bool CanWriteData(IFileContent fileToWriteOn, byte[] fileData);

        public abstract void WriteInFile(IFileContent fileToEncode, byte[] fileData);
    }
}
