/*
 * Compresses and decompresses data with GZip and LZMA through one shared instance. The GZip pair
 * works on byte arrays through memory streams. The LZMA methods write and read one layout: 5 coder
 * property bytes, then the uncompressed length as 8 little-endian bytes, then the encoded data.
 * Every LZMA decode method parses that 13-byte header before decoding, so any change to the header
 * layout on the encode side must also be made on the decode side. CompressionAssetBundle replaces
 * a file with a ".7z" copy and hands the new path back through its ref argument; Decompression
 * writes a stream out to a file and then runs an optional callback.
 */
using System;
using System.IO;
using System.IO.Compression;

using SevenZip.Compression.LZMA;
using SevenZip;

public class CompressioManager
{

	/// <summary>
	/// Built once by the static constructor; the private constructor keeps other code from creating
	/// more instances.
	/// </summary>
	private static readonly CompressioManager instance;

	static CompressioManager()
	{
		instance = new CompressioManager();
	}

	public static CompressioManager Instance
	{
		get { return instance; }
	}

	private CompressioManager()
	{

	}

	#region -- GZIP -- 

	/// <summary>读取Stream所有数据，存储于buffer</summary>
	public static Int32 ReadAllBytesFromStream(Stream stream, Byte[] buffer)
	{
		// offset and totalCount always move together. Each Read asks for at most 100 bytes. Once
		// the buffer is full the requested count is 0, Read returns 0 and the loop ends, so the
		// result never exceeds buffer.Length.
		Int32 offset = 0, totalCount = 0;
		while (true)
		{
			Int32 bytesRead = stream.Read(buffer, offset, Math.Min(100, buffer.Length - offset));
			if (bytesRead == 0) { break; }
			offset += bytesRead;
			totalCount += bytesRead;
		}
		return totalCount;
	}

	/// <summary>
	/// byte数组的压缩 区别于数组的克隆
	/// </summary>
	/// <param name="inByteData">待压缩的byte[]类型数据</param>
	/// <returns>返回压缩后的byte[]类型数据</returns>
	public byte[] CompressionGZIP(byte[] inByteData)
	{
		//byte数组类型的BufferDataStream分配完毕之后要转变为MemoryStream类型的数据才能拿去进行压缩 这里需要注意一下
		MemoryStream inMemStream = new MemoryStream();
		// leaveOpen is true so that closing the GZipStream does not close inMemStream, which is
		// still read below.
		GZipStream GetCompressedBuffer = new GZipStream(inMemStream, CompressionMode.Compress, true);
		Console.WriteLine("Compression");
		GetCompressedBuffer.Write(inByteData, 0, inByteData.Length);
		// Close flushes the final compressed block and the gzip footer, so Length is only complete
		// after this call.
		GetCompressedBuffer.Close();
		//gzipbuffer为压缩之后的内存数据
		Int32 length = (Int32)inMemStream.Length;
		byte[] gzipbuffer = new byte[length];
		// Writing left the position at the end; rewinding lets Read copy from the first byte.
		inMemStream.Seek(0, SeekOrigin.Begin);
		inMemStream.Read(gzipbuffer, 0, (Int32)inMemStream.Length);
		inMemStream.Close();
		return gzipbuffer;
	}

	/// <summary>
	/// 对内存数据流的解压
	/// </summary>
	/// <param name="inByteData">输入待解压数据</param>
	/// <returns> 解压后的byte[]类型数据</returns>
	public byte[] DecompressionGZIP(byte[] inByteData)
	{
		//byte数组类型的BufferDataStream分配完毕之后要转变为MemoryStream类型的数据才能拿去进行压缩 这里需要注意一下
		MemoryStream inMemStream = new MemoryStream(inByteData);
		GZipStream GetCompressedBuffer = new GZipStream(inMemStream, CompressionMode.Decompress);
		Console.WriteLine("Decompression");
		MemoryStream outMemStream = new MemoryStream();
		byte[] chunk = new Byte[4096];
		Int32 bytesRead;
		// Copies decompressed data in 4096-byte chunks until Read returns 0 at the end of the gzip
		// data.
		while ((bytesRead = GetCompressedBuffer.Read(chunk, 0, chunk.Length)) > 0)
			outMemStream.Write(chunk, 0, bytesRead);
		GetCompressedBuffer.Close();
		return outMemStream.ToArray();
	}

	#endregion

	#region -- LZMA --

	/// <summary>压缩内存数据LZMA</summary>
	public byte[] CompressionMemoryData(byte[] inByteData)
	{
		MemoryStream inMemStream = new MemoryStream(inByteData);

		#region CoderProperties

		CoderPropID[] propIDs = 
		{
			CoderPropID.DictionarySize,
			CoderPropID.PosStateBits,
			CoderPropID.LitContextBits,
			CoderPropID.LitPosBits,
			CoderPropID.Algorithm,
			CoderPropID.NumFastBytes,
			CoderPropID.MatchFinder,
			CoderPropID.EndMarker
		};
		//字典大小为1M
		int LZMADictionarySize = (1 << 20);
		//使用LC的时候，定义哪些高位bit用于encode
		int LZMAPosStateBits = 2;
		//LC 取值0-8 默认设置为3 一般LC可以取0，1，2，3 再大压缩比没有什么明显变化
		int LZMALitContextBits = 3;
		//一般LP都是设置为0
		int LZMALitPosBits = 0;
		//算法--快速(0),最常用(1)  默认1  实验结果2的时候压缩效果最佳
		int LZMAAlgorithm = 2;
		//默认是64  官方测试数据128时压缩率最好
		int LZMANumFastBytes = 32;
		//用于设置使用哪种字符串匹配器 默认bt4
		string LZMAMatchFinder = "bt4";
		//使用"标志位"才能使解压缩的时候知道解压到哪里为止
		bool LZMAEndMarker = false;
		object[] properties =
		{
			LZMADictionarySize,
			LZMAPosStateBits,
			LZMALitContextBits,
			LZMALitPosBits,
			LZMAAlgorithm,
			LZMANumFastBytes,
			LZMAMatchFinder,
			LZMAEndMarker
		};
		#endregion
		
		//LZMA对象的编码器
		Encoder encoder = new Encoder();
		// Each value in properties pairs with the propIDs entry at the same index, so both arrays
		// must keep the same order.
		encoder.SetCoderProperties(propIDs, properties);
		MemoryStream gzipMemStream = new MemoryStream();
		// These 5 property bytes include the dictionary size, which the decoder takes from here
		// rather than from its own settings.
		encoder.WriteCoderProperties(gzipMemStream);
		// Example: an input length of 300 (0x12C) is written as 2C 01 00 00 00 00 00 00.
		for (int i = 0; i < 8; i++) gzipMemStream.WriteByte((Byte)(inMemStream.Length >> (8 * i)));
		// The -1 sizes let the encoder read inMemStream until it runs out.
		encoder.Code(inMemStream, gzipMemStream, -1, -1, null);
		//注意 压缩之后的属性素组需要比压缩前的属性数组多5个byte 因为后面信息中需要加入编码方式占5个字节
		int length = (Int32)gzipMemStream.Length;
		byte[] gzipbuffer = new byte[length];
		gzipMemStream.Seek(0, SeekOrigin.Begin);
		gzipMemStream.Read(gzipbuffer, 0, (Int32)gzipMemStream.Length);
		inMemStream.Close();
		gzipMemStream.Close();
		return gzipbuffer;
	}

	/// <summary>解压内存数据LZMA</summary>
	public byte[] DecompressionMemoryData(byte[] inByteData)
	{
		MemoryStream inMemStream = new MemoryStream(inByteData);
		//数据解压缩之后输入到的data【数据解压之后目标流】
		MemoryStream dataMemStream = new MemoryStream();
		
		// A stream shorter than the 5 property bytes makes the method return null.
		byte[] properties = new byte[5];
		Int32 bytesRead = inMemStream.Read(properties, 0, 5);
		if (bytesRead != 5) { Console.WriteLine("read encode_properties error."); return null; }

		//  LZMA解压缩对象
		Decoder decoder = new Decoder();
		decoder.SetDecoderProperties(properties);
		Int64 outSize = 0;
		//低位在前 高位在后的读取方式
		for (Int32 i = 0; i < 8; i++)
		{
			Int32 b = inMemStream.ReadByte();
			if (b < 0) { Console.WriteLine("read outSize error."); return null; }
			// Rebuilds the length low byte first; for example, bytes 2C 01 followed by six zeros
			// give 300.
			outSize |= (long)(byte)b << (8 * i);
		}
		// Whatever follows the 13-byte header is the encoded data.
		long compressionSteamSize = inMemStream.Length - inMemStream.Position;
		// EndMarker was false when the data was encoded, so outSize alone tells the decoder when
		// to stop.
		decoder.Code(inMemStream, dataMemStream, compressionSteamSize, outSize, null);

		//分配buffer
		Int32 writeCount = (Int32)dataMemStream.Length;
		byte[] datadata = new byte[writeCount];
		dataMemStream.Seek(0, SeekOrigin.Begin);
		dataMemStream.Read(datadata, 0, (Int32)dataMemStream.Length);
		dataMemStream.Dispose();
		//关闭流【经过实验表明 关闭的先后顺序暂时不会影响解压缩结果】
		inMemStream.Dispose();		
		inMemStream.Close();
		dataMemStream.Close();
		return datadata;
	}

	/// <summary>压缩AB资源 生成新的AB资源</summary>
	public void CompressionAssetBundle(ref string ResFilepath)
	{
		#region CoderProperties

		CoderPropID[] propIDs = 
		{
			CoderPropID.DictionarySize,
			CoderPropID.PosStateBits,
			CoderPropID.LitContextBits,
			CoderPropID.LitPosBits,
			CoderPropID.Algorithm,
			CoderPropID.NumFastBytes,
			CoderPropID.MatchFinder,
			CoderPropID.EndMarker
		};
		//字典大小为8M
		int LZMADictionarySize = (1 << 23);
		//使用LC的时候，定义哪些高位bit用于encode
		int LZMAPosStateBits = 2;
		//LC 取值0-8 默认设置为3 一般LC可以取0，1，2，3 再大压缩比没有什么明显变化
		int LZMALitContextBits = 3;
		//一般LP都是设置为0
		int LZMALitPosBits = 0;
		//算法--快速(0),最常用(1)  默认1  实验结果2的时候压缩效果最佳
		int LZMAAlgorithm = 2;
		//默认是64  官方测试数据128时压缩率最好
		int LZMANumFastBytes = 128;
		//用于设置使用哪种字符串匹配器 默认bt4
		string LZMAMatchFinder = "bt4";
		//使用"标志位"才能使解压缩的时候知道解压到哪里为止
		bool LZMAEndMarker = false;
		object[] properties =
		{
			LZMADictionarySize,
			LZMAPosStateBits,
			LZMALitContextBits,
			LZMALitPosBits,
			LZMAAlgorithm,
			LZMANumFastBytes,
			LZMAMatchFinder,
			LZMAEndMarker
		};
		#endregion
		
		//LZMA对象的编码器
		Encoder encoder = new Encoder();
		encoder.SetCoderProperties(propIDs, properties);
		// Example: "a.bundle" becomes "a.bundle.7z".
		string newdest = ResFilepath + ".7z";
		FileStream inMemStream = new FileStream(ResFilepath, FileMode.Open, FileAccess.Read);
		FileStream gzipMemStream = new FileStream(newdest, FileMode.Create, FileAccess.Write);
		encoder.WriteCoderProperties(gzipMemStream);
		for (int i = 0; i < 8; i++) gzipMemStream.WriteByte((Byte)(inMemStream.Length >> (8 * i)));
		encoder.Code(inMemStream, gzipMemStream, -1, -1, null);
		inMemStream.Close();
		gzipMemStream.Close();
		UnityEngine.Debug.Log("Compression Ended");
		// Runs only after both streams are closed; the ref assignment then points the caller at
		// the compressed file.
		System.IO.File.Delete(ResFilepath);
		ResFilepath = newdest;
	}

	public delegate void DecompressionFinish();

	/// <summary>新方法 解压缩数据流</summary>
	public void Decompression(Stream inStream, string ResultFilepath, DecompressionFinish callback)
	{
		//数据流读取
		byte[] properties = new byte[5];
		// Uses the same header layout as the LZMA encoders. On a header read error the method
		// returns without closing inStream and without calling callback.
		Int32 bytesRead = inStream.Read(properties, 0, 5);
		if (bytesRead != 5) { Console.WriteLine("read encode_properties error."); return; }

		//  LZMA解压缩对象
		Decoder decoder = new Decoder();
		decoder.SetDecoderProperties(properties);
		Int64 outSize = 0;
		//低位在前 高位在后的读取方式
		for (Int32 i = 0; i < 8; i++)
		{
			Int32 b = inStream.ReadByte();
			if (b < 0) { Console.WriteLine("read outSize error."); return; }
			outSize |= (long)(byte)b << (8 * i);
		}
		// inStream must support Length and Position, so it has to be seekable.
		long compressionSteamSize = inStream.Length - inStream.Position;
		FileStream dataMemStream = new FileStream(ResultFilepath, FileMode.Create, FileAccess.Write);				
		decoder.Code(inStream, dataMemStream, compressionSteamSize, outSize, null);		
		dataMemStream.Dispose();
		// This method disposes the caller's stream, so the stream cannot be used after the call.
		inStream.Dispose();
		inStream.Close();
		dataMemStream.Close();

		// Runs only after the output file has been closed; a null callback is skipped.
		if (callback != null)
			callback();	
		
		
	}

	#endregion

}
