/*
 * Coder contracts for the 7-Zip code: progress reported as input and output sizes, setting encoder
 * or decoder properties, writing properties to a stream, and command-line switch kinds.
 */
namespace SevenZip
{
	public interface ICodeProgress
	{
		void SetProgress(long inSize, long outSize);
	}

	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	}

	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}

	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(System.IO.Stream outStream);
	}
}

namespace SevenZip.CommandLineParser
{
	public enum SwitchType
	{
		Simple = 0,
		PostMinus = 1,
		LimitedPostString = 2,
		UnLimitedPostString = 3,
		PostChar = 4,
	}
}
