using Diva.Export;

namespace Diva.Interface
{
    /// <summary>
    /// A JSON file to load with a volume, and what it holds.
    /// </summary>
    public class JSONPath
    {
        public JSONType _type;
        public string _path;

        public JSONPath(JSONType type, string path)
        {
            _type = type;
            _path = path;
        }
    }
}
