// Stand-in for UnityEngine's WWW: reads a file:// URL from disk or downloads an http(s) one; a yield instruction until done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A file is read in the constructor. A download starts in the constructor and is waited for (10 s at most)
    /// the first time the result is looked at, so a run does not depend on network timing. texture is null when
    /// the data is not a PNG or JPEG image.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient msHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        Task<(byte[] body, string error)> mDownload;
        byte[] mBytes;
        string mError;
        Texture2D mTexture;
        bool mTextureMade;

        public WWW(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                mError = "Malformed URL: " + url;
            else if (uri.IsFile)
                ReadFile(uri.LocalPath);
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                mDownload = Download(uri);
            else
                mError = "Unsupported URL: " + url;
        }

        /// <summary>Always true: a running download is finished here (see above).</summary>
        public bool isDone
        {
            get
            {
                Settle();
                return true;
            }
        }

        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>null when the request succeeded.</summary>
        public string error
        {
            get
            {
                Settle();
                return mError;
            }
        }

        public byte[] bytes
        {
            get
            {
                Settle();
                return mBytes ?? new byte[0];
            }
        }

        public Texture2D texture
        {
            get
            {
                Settle();
                if (!mTextureMade)
                {
                    mTextureMade = true;
                    Texture2D image = new Texture2D(2, 2);
                    if (mBytes != null && image.LoadImage(mBytes))
                        mTexture = image;
                }
                return mTexture;
            }
        }

        public void Dispose()
        {
            mDownload = null;
            mBytes = null;
            mTexture = null;
        }

        void Settle()
        {
            if (mDownload == null)
                return;
            (mBytes, mError) = mDownload.GetAwaiter().GetResult();
            mDownload = null;
        }

        void ReadFile(string path)
        {
            try
            {
                mBytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                mError = "Couldn't open file " + path + ": " + e.Message;
            }
        }

        static async Task<(byte[] body, string error)> Download(Uri uri)
        {
            try
            {
                using (HttpResponseMessage response = await msHttp.GetAsync(uri).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return (body, error);
                }
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }
    }
}
