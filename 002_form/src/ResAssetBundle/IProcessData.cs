/*
 * Describes a processing step by type, log text and default Unity object.
 */
namespace ResAssetBundle
{
	public interface IProcessData
	{
		string Type { get; }

		string LogString { get; }

		UnityEngine.Object DefaultReturn { get; }
	}
}
