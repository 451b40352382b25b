/*
 * Exercises gtFile and its subclasses through raw pointers, which is why the class is unsafe and
 * uses fixed blocks, on temp files given unique names. Errors are read from GetErrNum rather than
 * caught as exceptions. WriteFile and ReadFile accept any gtFile, so the same helpers serve the
 * encrypting subclass.
 */
using System;
using System.IO;
using System.Text;
using MapLibNET;
using Xunit;

namespace Tests
{
	/// <summary>MapLibNET file I/O: gtFile over the kernel32 stand-in, zlib compression, encrypted files.</summary>
	public unsafe class FileTests
	{
		/// <summary>
		/// The GUID in "N" form keeps files from separate tests or runs apart.
		/// </summary>
		static string TempPath() => Path.Combine(Path.GetTempPath(), "FileTests-" + Guid.NewGuid().ToString("N") + ".bin");

		static void WriteFile(gtFile file, string path, byte[] data)
		{
			file.Open(new gtString(path), InputOutput.omWrite);
			Assert.Equal(0, file.GetErrNum());
			fixed (byte* p = data)
			{
				// Write returns the count it wrote, and anything short of the full array fails
				// here. ReadFile likewise needs the file to hold at least size bytes.
				Assert.Equal(data.Length, file.Write(p, data.Length));
			}
			file.Close();
		}

		static byte[] ReadFile(gtFile file, string path, int size)
		{
			file.Open(new gtString(path), InputOutput.omRead);
			Assert.Equal(0, file.GetErrNum());
			byte[] data = new byte[size];
			fixed (byte* p = data)
			{
				Assert.Equal(size, file.Read(p, size));
			}
			file.Close();
			return data;
		}

		/// <summary>Bytes that deflate to more than one read buffer (4096) of output.</summary>
		static byte[] Noise(int size)
		{
			// The fixed seed 7 makes the bytes the same on every run. Zeroing every third byte
			// (10000 of 30000) lets deflate shrink the data while keeping it above 4096 bytes, as
			// asserted later.
			byte[] data = new byte[size];
			new Random(7).NextBytes(data);
			for (int i = 0; i < size; i += 3)
			{
				data[i] = 0;
			}
			return data;
		}

		[Fact]
		public void WriteThenReadInPiecesThenDelete()
		{
			string path = TempPath();
			gtFile file = new gtFile(new gtString(path), InputOutput.omWrite);
			Assert.Equal(0, file.GetErrNum());
			// 26 = 8 ("line one") + 2 ("\r\n") + 11 ("second line") + 1 ("\n") + 4 ("last").
			Assert.Equal(26, file.Write(new gtString("line one\r\nsecond line\nlast")));
			file.Close();

			// Without a mode argument the file opens for reading.
			file = new gtFile(new gtString(path));
			Assert.True(file.IsOpened());
			Assert.Equal("line one", file.ReadLine().NETGetString());
			// ReadLine drops "\r\n" but consumes both bytes, so the offset is 10. ReadLine(true)
			// keeps the terminator.
			Assert.Equal(10, file.Tell());
			Assert.Equal("second line\n", file.ReadLine(true).NETGetString());
			Assert.False(file.Eof());
			Assert.Equal("last", file.ReadLine().NETGetString());
			// Eof turns true only once the unterminated last line has been read, and after that
			// ReadLine returns null.
			Assert.True(file.Eof());
			Assert.Null(file.ReadLine());
			// Origin 0 counts from the start, so bytes 5 to 7 are "one". Origin 2 counts from the
			// end, returning the length, 26.
			Assert.Equal(5, file.Seek(5, 0));
			byte[] word = new byte[3];
			fixed (byte* p = word)
			{
				Assert.Equal(3, file.Read(p, 3));
			}
			Assert.Equal("one", Encoding.ASCII.GetString(word));
			Assert.Equal(26, file.Seek(0, 2));
			file.Close();

			// This overload takes the directory and the file name separately, while the one used
			// below takes a full path.
			file.Delete(new gtString(Path.GetDirectoryName(path)), new gtString(Path.GetFileName(path)));
			Assert.Equal(0, file.GetErrNum());
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void MissingFileGivesFileError()
		{
			string path = TempPath();
			gtFile file = new gtFile(new gtString(path));
			// Opening a missing file does not throw. It leaves an error number, and Read, Exists
			// and Delete all fail quietly, keeping the same number.
			Assert.Equal(0x271a, file.GetErrNum());
			Assert.False(file.IsOpened());
			int value = 0;
			Assert.Equal(0, file.Read(&value, 4));
			Assert.Equal(0x271a, file.GetErrNum());
			Assert.False(gtFile.Exists(new gtString(path)));
			file.Delete(new gtString(path));
			Assert.Equal(0x271a, file.GetErrNum());
		}

		/// <summary>The decompressor leaves the file just after the compressed data, so what follows reads.</summary>
		[Fact]
		public void CompressThenDecompressRoundTrip()
		{
			string path = TempPath();
			byte[] data = Noise(30000);
			gtFile file = new gtFile(new gtString(path), InputOutput.omWrite);
			int packed;
			// A marker written after the compressed stream shows whether the decompressor stops
			// exactly at its end.
			int tail = 0x5a5a1234;
			fixed (byte* p = data)
			{
				packed = new gtCompress(file).Compress(p, data.Length);
			}
			file.Write(&tail, 4);
			file.Close();
			// The size on disk is exactly packed + 4, so Compress reports every byte it wrote.
			// Needing more than 4096 bytes forces several buffer refills.
			Assert.True(packed > 4096 && packed < data.Length, packed.ToString());
			Assert.Equal(packed + 4, new FileInfo(path).Length);

			file = new gtFile(new gtString(path));
			byte[] back = new byte[data.Length];
			gtDecompress decompress = new gtDecompress(file);
			fixed (byte* p = back)
			{
				Assert.Equal(data.Length, decompress.Decompress(p, back.Length));
			}
			Assert.Equal(0, decompress.GetErrNum());
			Assert.Equal(data, back);
			// Even though it reads in buffers, the decompressor leaves the offset at packed, so
			// the marker reads next.
			Assert.Equal(packed, file.Tell());
			int read = 0;
			file.Read(&read, 4);
			Assert.Equal(tail, read);

			// Too small a room for the data is an error, not a silent cut.
			file.Seek(0, 0);
			fixed (byte* p = back)
			{
				decompress.Decompress(p, 100);
			}
			Assert.Equal(0x271a, decompress.GetErrNum());
			file.Close();
			File.Delete(path);
		}

		[Fact]
		public void EncryptedWriteAndReadRoundTrip()
		{
			string path = TempPath();
			byte[] plain = Encoding.ASCII.GetBytes("map package bytes, map package bytes");
			// With a key set before writing, the stored file is 4 bytes longer than the data, and
			// no "map" appears in it in clear.
			gtAutoCryptFile crypt = new gtAutoCryptFile();
			crypt.SetKey(new gtString("secret"));
			WriteFile(crypt, path, plain);
			byte[] stored = File.ReadAllBytes(path);
			Assert.Equal(plain.Length + 4, stored.Length);
			Assert.DoesNotContain("map", Encoding.ASCII.GetString(stored));

			Assert.Equal(plain, ReadFile(crypt, path, plain.Length));
			Assert.Equal(gtAutoCryptFile.EncryptionAlgorithm.Xor_v2, crypt.GetEncryption());
			// Reading in pieces decrypts by file offset.
			crypt.Open(new gtString(path), InputOutput.omRead);
			// File offset 8 = 4 prefix bytes + 4 data bytes ("map "), so the 7 bytes read are
			// "package".
			crypt.Seek(4 + 4, 0);
			byte[] piece = new byte[7];
			fixed (byte* p = piece)
			{
				crypt.Read(p, 7);
			}
			Assert.Equal("package", Encoding.ASCII.GetString(piece));
			crypt.Close();

			// A key differing only in letter case still opens and reads the full length without
			// error, but yields different bytes.
			crypt.SetKey(new gtString("secreT"));
			Assert.NotEqual(plain, ReadFile(crypt, path, plain.Length));

			// A file written without a key reads as it stands, with or without one.
			WriteFile(new gtFile(), path, plain);
			Assert.Equal(plain, ReadFile(crypt, path, plain.Length));
			Assert.Equal(gtAutoCryptFile.EncryptionAlgorithm.None, crypt.GetEncryption());
			File.Delete(path);
		}
	}
}
