/*
 * Stores per-user key/value data as a list of blocks, loaded from and saved to one file that is
 * simply the blocks' compressed bytes placed end to end. LoadFromBuffer decodes one block: it
 * decompresses the bytes into the shared buffer, drops the first and last character, and parses
 * the rest into a Hashtable; the MD5 of the decompressed bytes becomes the block's hash. Init must
 * run first, since it sets the file path and loads it once. Hash lists the current block hashes in
 * order. Update then rebuilds the list from kept blocks (by index) and new base64 blocks, and
 * rewrites the file.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Fabric.Crashlytics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class GameVars
{
	/// <summary>
	/// One decoded block: the parsed table, its lowercase hex MD5, and the exact compressed bytes
	/// that are written back to the file unchanged.
	/// </summary>
	struct VarBlock
	{
		public Hashtable data;
		public string hash;
		public byte[] bytes;
	}

    static readonly int BUFFER_SIZE = 65535;

	static string msUserId = null;
	static string msFilePath = null;
	static List<VarBlock> msData = new List<VarBlock>();
	/// <summary>
	/// Shared decompression target that every LoadFromBuffer call overwrites, so a block's
	/// decompressed text only lasts until the next call.
	/// </summary>
	static byte[] msZipBuffer = new byte[BUFFER_SIZE];
    static MD5Managed md5 = new MD5Managed();

	public static string Hash
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < GameVars.msData.Count; i++)
			{
				if (i != 0)
					builder.Append(",");
				builder.Append(GameVars.msData[i].hash);
			}
			return builder.ToString();
		}
	}

	/// <summary>
	/// Decodes the single block that starts at dataOffset, and Decompress moves dataOffset past it.
	/// Returns null, with both outputs left null, when the decompressed size is zero or less or the
	/// JSON is not an object.
	/// </summary>
	static Hashtable LoadFromBuffer(byte[] buffer, ref int dataOffset, out string hashStr, out byte[] binData)
	{
		int offsetStart = dataOffset;
		hashStr = null;
		binData = null;
		int dataSize = CLZF2.Decompress(msZipBuffer, buffer, ref dataOffset);
		if (dataSize <= 0)
			return null;
		// The outer two characters are dropped: ten decoded characters keep positions 1 to 8. Two
		// or fewer leave an empty array.
		char[] serializedData = new char[0];
		if (dataSize > 2)
		{
			char[] chars = Encoding.UTF8.GetChars(msZipBuffer, 0, dataSize);
			if (chars.Length > 2)
			{
				string text = new string(chars, 0, chars.Length);
				string inner = text.Substring(1, text.Length - 2);
				serializedData = inner.ToCharArray();
			}
		}

        char[] dekompr =  MicroJSON.DekomprimiereSonderZeichen(serializedData);

        Hashtable data = MicroJSON.jsonDecode(dekompr) as Hashtable;
				
		if (data == null)
		return null;
        // The hash covers the decompressed bytes, not the compressed ones, and gives 16 bytes as
        // 32 hex characters.
        byte[] hashbytes = md5.ComputeHash(msZipBuffer, 0, dataSize);
		string hashText = string.Empty;
        foreach (byte b in hashbytes)
        {
            hashText += string.Format("{0:x2}", b);
        }
        hashStr = hashText;

		int offsetEnd = dataOffset;
		int totalSize = offsetEnd - offsetStart;
		// A buffer holding exactly one block is kept as it is. Otherwise only the block's own span
		// is copied: a block at 0 to 120 in a 500-byte file copies 120 bytes.
		if (offsetStart == 0 && buffer.Length == totalSize)
		{
			binData = buffer;
		}
		else
		{
			binData = new byte[totalSize];
			Buffer.BlockCopy(buffer, offsetStart, binData, 0, totalSize);
		}
        return data;
    }

	static bool DoLoad()
	{
		// The list is cleared first, so a missing file or a read failure leaves no blocks.
		msData.Clear();
		if (msFilePath == null || !File.Exists(msFilePath))
				return false;
		try
		{
			byte[] fileData = File.ReadAllBytes(msFilePath);
			string hash = null;
			byte[] bin = null;
			int offset = 0;
	        Hashtable data = null;
	        // Reading stops at the first block that fails to decode, and any bytes after it are
	        // ignored. Returns true even when no block was read.
	        while ((data = LoadFromBuffer(fileData, ref offset, out hash, out bin)) != null)
	        {
				VarBlock block = new VarBlock();
				block.data = data;
				block.hash = hash;
				block.bytes = bin;
				msData.Add(block);
	        }
	        return true;
		}
		catch (Exception e)
		{
			Crashlytics.RecordCustomException("LoadGameVars", e.Message, e.StackTrace);
			Debug.LogException(e);
		}
		return false;
	}

	public static void Init(string userId)
	{
		// Only the first call has effect. Later calls, even with another userId, are ignored.
		if (msUserId != null)
				return;
		msUserId = userId;
		try
		{
			string rootDir = BundleVersionBindings.FilesDir;

			msFilePath = Path.Combine(rootDir, userId + ".vars");
			DoLoad();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			Crashlytics.RecordCustomException("InitGameVars", e.Message, e.StackTrace);
		}
	}

	public static bool Update(string dataStr)
	{
		// A null string changes nothing. An empty string clears every block and writes an empty
		// file.
		if (dataStr == null)
			return false;
		try
		{
			// Built apart from msData, so an exception while parsing (bad base64, or a non-numeric
			// "@x") leaves the current blocks as they were.
			List<VarBlock> newBlocks = new List<VarBlock>();
			if (dataStr.Length > 0)
			{
				string[] parts = dataStr.Split(new char[] { ',' });
				for (int i = 0; i < parts.Length; i++)
				{
					string part = parts[i];
					// An empty entry or a bare "@" keeps the old block at the same position i, and
					// "@3" keeps old block 3. An out-of-range index is logged and dropped, which
					// moves every later block one place forward.
					if (string.IsNullOrEmpty(part) || part[0] == '@')
					{
						int index = i;
						if (part.Length > 1)
							index = Convert.ToInt32(part.Substring(1));
						if (index >= 0 && index < msData.Count)
							newBlocks.Add(msData[index]);
						else
							Debug.LogError("[GameVars] Referenced block out of index");
					}
					else
					{
						byte[] blockBytes = Convert.FromBase64String(part);
						string hash = null;
						byte[] unusedBin;
						int offset = 0;
						// Only the first block in the decoded bytes is parsed, but the whole
						// decoded array is stored and later written. Entries that fail to parse
						// are dropped silently.
						Hashtable data = LoadFromBuffer(blockBytes, ref offset, out hash, out unusedBin);
						if (data != null)
							newBlocks.Add(new VarBlock() { data = data, hash = hash, bytes = blockBytes });
					}
				}
			}
			msData = newBlocks;
			// FileMode.Create empties an existing file. Writing the blocks end to end gives the
			// layout DoLoad reads back.
			FileStream stream = new FileStream(msFilePath, FileMode.Create);
			try
			{
				for (int i = 0; i < msData.Count; i++)
				{
					byte[] bin = msData[i].bytes;
					stream.Write(bin, 0, bin.Length);
				}
				stream.Close();
			}
			finally
			{
				if (stream != null)
					stream.Dispose();
			}
			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			Crashlytics.RecordCustomException("UpdateGameVars", e.Message, e.StackTrace);
		}
		return false;
	}

	public static object GetObject(string key)
	{
		// Blocks are searched in order and the first one with the key wins, so earlier blocks hide
		// the same key in later ones.
		for (int i = 0; i < msData.Count; i++)
		{
			Hashtable data = msData[i].data;
			if (data != null && data.ContainsKey(key))
				return data[key];
		}
		return null;
	}

	public static string GetString(string key, string defaultValue = null)
	{
		// Missing keys and non-string values both give defaultValue.
		string value = GetObject(key) as string;
		if (value == null)
		{
			return defaultValue;
		}
		return value;
	}
}
