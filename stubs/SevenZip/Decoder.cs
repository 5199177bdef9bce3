// Stand-in for the LZMA SDK's decoder (SevenZip.Compression.LZMA.Decoder): hands the raw LZMA data
// on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
	// The SDK's progress callback; the scripts pass none.
	public interface ICodeProgress { }
}

namespace SevenZip.Compression.LZMA
{
	public class Decoder
	{
		private byte[] properties;

		public void SetDecoderProperties(byte[] properties) { this.properties = (byte[])properties.Clone(); }

		/// <summary>Decodes from the stream's position until outSize bytes are out (-1: until the end marker); inSize is ignored as the SDK does.</summary>
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			using (LzmaStream lzma = LzmaStream.Create(properties, inStream, -1, outSize, true))
				lzma.CopyTo(outStream);
		}
	}
}
