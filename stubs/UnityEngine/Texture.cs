// Stand-in for UnityEngine's Texture and Texture2D: an image's size, read from PNG or JPEG data when loaded.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG or JPEG header; false (size unchanged) for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
                return false;
            width = w;
            height = h;
            return true;
        }

        static int BigEndian(byte[] data, int at, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[at + i];
            return value;
        }

        /// <summary>PNG: the 8-byte signature, then the IHDR chunk with width and height.</summary>
        static bool ReadPngSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24)
                return false;
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                    return false;
            }
            width = BigEndian(data, 16, 4);
            height = BigEndian(data, 20, 4);
            return true;
        }

        /// <summary>JPEG: walk the marker segments to the start-of-frame one, which holds height then width.</summary>
        static bool ReadJpegSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return false;
            int at = 2;
            while (at + 9 < data.Length)
            {
                if (data[at] != 0xFF)
                    return false;
                byte marker = data[at + 1];
                if (marker == 0xFF)
                {
                    at++;
                    continue;
                }
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                {
                    height = BigEndian(data, at + 5, 2);
                    width = BigEndian(data, at + 7, 2);
                    return true;
                }
                at += 2 + BigEndian(data, at + 2, 2);
            }
            return false;
        }
    }
}
