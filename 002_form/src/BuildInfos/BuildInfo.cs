/*
 * Holds one public string constant, BUILD_TIMESTAMP, for other code to read.
 */
namespace BuildInfos
{
    public class BuildInfo
    {
        public const string BUILD_TIMESTAMP = "__BUILD_TIMESTAMP__";
    }
}
