// Stand-in for the CLZF2 LZF port: LZF compression and decompression, plus reading LZF blocks from a stream of them.
using System;

/// <summary>
/// LZF stream: a control byte c below 32 is followed by c + 1 literal bytes; otherwise it is a back reference
/// of length (c >> 5) + 2 (length 7 takes an extra byte added to it) at distance ((c &amp; 31) &lt;&lt; 8 | next byte) + 1.
/// A block (as read by Decompress(output, input, ref offset)) is "ZV", 0, length (2 bytes, big-endian), stored bytes;
/// or "ZV", 1, compressed length (2 bytes), original length (2 bytes), LZF stream.
/// </summary>
public static class CLZF2
{
    const int kHashLog = 14;
    const int kMaxLiteral = 32;
    const int kMaxOffset = 1 << 13;
    const int kMaxMatch = (1 << 8) + (1 << 3);

    /// <summary>The LZF stream of the whole input (at most 1/32 longer than the input).</summary>
    public static byte[] Compress(byte[] input)
    {
        int n = input.Length;
        var output = new byte[n + n / kMaxLiteral + 2];
        var table = new int[1 << kHashLog];     // hash of 3 bytes -> last position + 1 (0 = none)
        int ip = 0, op = 0;
        int litStart = op++, litLen = 0;        // control byte of the open literal run

        while (ip < n)
        {
            if (ip + 2 < n)
            {
                int h = Hash(input, ip);
                int reference = table[h] - 1;
                table[h] = ip + 1;
                int offset = ip - reference - 1;
                if (reference >= 0 && offset < kMaxOffset
                    && input[reference] == input[ip] && input[reference + 1] == input[ip + 1] && input[reference + 2] == input[ip + 2])
                {
                    int maxLen = Math.Min(kMaxMatch, n - ip);
                    int len = 3;
                    while (len < maxLen && input[reference + len] == input[ip + len]) len++;

                    if (litLen > 0) output[litStart] = (byte)(litLen - 1);
                    else op--;                  // drop the unused control byte

                    int l = len - 2;
                    if (l < 7)
                        output[op++] = (byte)((offset >> 8) + (l << 5));
                    else
                    {
                        output[op++] = (byte)((offset >> 8) + (7 << 5));
                        output[op++] = (byte)(l - 7);
                    }
                    output[op++] = (byte)offset;

                    for (int p = ip + 1; p < ip + len && p + 2 < n; p++)
                        table[Hash(input, p)] = p + 1;
                    ip += len;
                    litStart = op++;
                    litLen = 0;
                    continue;
                }
            }

            output[op++] = input[ip++];
            if (++litLen == kMaxLiteral)
            {
                output[litStart] = kMaxLiteral - 1;
                litStart = op++;
                litLen = 0;
            }
        }

        if (litLen > 0) output[litStart] = (byte)(litLen - 1);
        else op--;

        var result = new byte[op];
        Buffer.BlockCopy(output, 0, result, 0, op);
        return result;
    }

    /// <summary>Decompresses the LZF stream in input[offset .. offset + length); null when it is not valid LZF.</summary>
    public static byte[] Decompress(byte[] input, int offset, int length)
    {
        byte[] output = new byte[Math.Max(16, length * 2)];
        int size = Decode(input, offset, length, ref output, true);
        if (size < 0) return null;
        var result = new byte[size];
        Buffer.BlockCopy(output, 0, result, 0, size);
        return result;
    }

    /// <summary>
    /// Decompresses the block at input[dataOffset] into output (from index 0) and moves dataOffset past it.
    /// Returns the decompressed size; 0 at the end of input; -1 when the bytes there are not a valid block
    /// or it does not fit in output.
    /// </summary>
    public static int Decompress(byte[] output, byte[] input, ref int dataOffset)
    {
        int p = dataOffset;
        if (p >= input.Length) return 0;
        if (p + 5 > input.Length || input[p] != 'Z' || input[p + 1] != 'V') return -1;

        int type = input[p + 2];
        int len = (input[p + 3] << 8) | input[p + 4];
        int size;
        if (type == 0)
        {
            p += 5;
            if (p + len > input.Length || len > output.Length) return -1;
            Buffer.BlockCopy(input, p, output, 0, len);
            size = len;
        }
        else if (type == 1)
        {
            if (p + 7 > input.Length) return -1;
            int originalLen = (input[p + 5] << 8) | input[p + 6];
            p += 7;
            if (p + len > input.Length || originalLen > output.Length) return -1;
            size = Decode(input, p, len, ref output, false);
            if (size != originalLen) return -1;
        }
        else return -1;

        dataOffset = p + len;
        return size;
    }

    static int Hash(byte[] b, int i)
    {
        uint v = (uint)(b[i] << 16 | b[i + 1] << 8 | b[i + 2]);
        return (int)((v * 2654435761u) >> (32 - kHashLog));
    }

    /// <summary>Decodes into output from index 0, growing it when allowed; the size, or -1 for bad data.</summary>
    static int Decode(byte[] input, int start, int length, ref byte[] output, bool grow)
    {
        int ip = start, end = start + length, op = 0;
        if (start < 0 || length < 0 || end > input.Length) return -1;

        while (ip < end)
        {
            int ctrl = input[ip++];
            if (ctrl < 32)
            {
                int run = ctrl + 1;
                if (ip + run > end || !Room(ref output, op + run, grow)) return -1;
                Buffer.BlockCopy(input, ip, output, op, run);
                ip += run;
                op += run;
            }
            else
            {
                int len = ctrl >> 5;
                if (len == 7)
                {
                    if (ip >= end) return -1;
                    len += input[ip++];
                }
                len += 2;
                if (ip >= end) return -1;
                int reference = op - (((ctrl & 31) << 8) | input[ip++]) - 1;
                if (reference < 0 || !Room(ref output, op + len, grow)) return -1;
                for (int i = 0; i < len; i++)       // byte by byte: the copy may overlap what it writes
                    output[op++] = output[reference++];
            }
        }
        return op;
    }

    static bool Room(ref byte[] output, int needed, bool grow)
    {
        if (needed <= output.Length) return true;
        if (!grow) return false;
        Array.Resize(ref output, Math.Max(needed, output.Length * 2));
        return true;
    }
}
