/*
 * Loads textures by key and shares one result per key. Each key gets an AsyncSubject in
 * mTextureCache. The first request starts a fetch that tries streaming assets, then the local
 * cache file, then http or https, and keeps the first texture found. Web downloads are written to
 * temporaryCachePath so later runs find them locally. mTextureProgress records running fetches so
 * repeated calls do not start duplicates. A fetch that finds nothing or fails leaves the subject
 * open and removes its progress entry, so a later call retries. GetSprite wraps textures into
 * cached sprites, and PrefetchStoreSprites starts them for store listings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UniRx;

public class TextureCache
{
    string mCachePath;
    string mStreamingAssetsPrefix;
    /// <summary>
    /// AsyncSubject replays its final value to subscribers who arrive after completion, so later
    /// callers get the texture at once.
    /// </summary>
    Dictionary<string, AsyncSubject<Texture2D>> mTextureCache = new Dictionary<string, AsyncSubject<Texture2D>>();
    /// <summary>
    /// Subscriptions of fetches still running, keyed like mTextureCache; an entry is removed when
    /// its fetch ends.
    /// </summary>
    Dictionary<string, IDisposable> mTextureProgress = new Dictionary<string, IDisposable>();
    Dictionary<string, AsyncSubject<Sprite>> mSpriteCache = new Dictionary<string, AsyncSubject<Sprite>>();

    public TextureCache(string cachePath)
    {
        mCachePath = cachePath;
        mStreamingAssetsPrefix = Application.streamingAssetsPath + "/" + cachePath;
    }

    public string GetCachePath(System.Uri uri)
    {
        // Flattens the host, path and query into one file name, e.g. "http://host/img/a/b.png" becomes
        // "host__img__a__b.png", so no subfolders are needed.
        string subpath = (uri.Host + uri.PathAndQuery).TrimStart(new char[] { '/' });
        return Path.Combine(Application.temporaryCachePath, subpath.Replace("/", "__"));
    }

    void WriteTextureToCache(System.Uri key, byte[] bytes)
    {
        if (bytes == null)
            return;
        // Overwrites any earlier file for the same URI.
        File.WriteAllBytes(GetCachePath(key), bytes);
    }

    IObservable<Texture2D> FetchTextureFromResources(System.Uri uri)
    {
        if (uri == null || string.IsNullOrEmpty(uri.AbsolutePath))
            return Observable.Empty<Texture2D>();

        string key = uri.AbsolutePath;
        string url = Utils.PathToFileUrl(mStreamingAssetsPrefix + key);
        // CatchIgnore turns a missing file or invalid texture into an empty completion, so Concat
        // moves on to the next source.
        return Observable.CatchIgnore(UniRx.ObservableWWW.GetWWW(url)
            .SelectMany(www =>
            {
                Texture2D texture = www.texture;
                if (texture == null)
                    return Observable.Throw<Texture2D>(new System.Exception("requested file is not a valid texture: " + key));

                return Observable.Return(texture);
            }));
    }

    IObservable<Texture2D> FetchTextureFromCache(System.Uri uri)
    {
        if (uri == null)
            return Observable.Empty<Texture2D>();

        // Uses the same flattened file name that WriteTextureToCache writes, so earlier web
        // downloads are found here.
        string url = Utils.PathToFileUrl(GetCachePath(uri));
        return Observable.CatchIgnore(UniRx.ObservableWWW.GetWWW(url)
            .SelectMany(www =>
            {
                Texture2D texture = www.texture;
                if (texture == null)
                    return Observable.Throw<Texture2D>(new System.Exception("requested file is not a valid texture: " + uri.ToString()));

                return Observable.Return(texture);
            }));
    }

    IObservable<Texture2D> FetchTextureFromWeb(System.Uri uri, bool saveToCache=true)
    {
        if (uri == null || (uri.Scheme != "http" && uri.Scheme != "https"))
            return Observable.Empty<Texture2D>();

        return Observable.CatchIgnore(UniRx.ObservableWWW.GetWWW(uri.AbsoluteUri)
            .SelectMany(www =>
            {
                Texture2D texture = www.texture;
                if(texture == null)
                    return Observable.Throw<Texture2D>(new System.Exception("requested URL is not a valid texture: " + uri.ToString()));

                if(saveToCache)
                    WriteTextureToCache(uri, www.bytes);
                return Observable.Return(texture);
            }));
    }

    public IObservable<Texture2D> GetTexture(string key)
    {
        IDisposable progress;
        AsyncSubject<Texture2D> cachedTexture;

        if (!mTextureCache.TryGetValue(key, out cachedTexture))
        {
            cachedTexture = new AsyncSubject<Texture2D>();
            mTextureCache.Add(key, cachedTexture);
        }

        // A fetch starts only if no texture has arrived yet and none is already running for the
        // key.
        if (!cachedTexture.IsCompleted && !mTextureProgress.TryGetValue(key, out progress))
        {
            bool completed = false;
            Action completeProgress = () =>
            {
                completed = true;
                // Guards against the callback firing before Subscribe has returned and assigned
                // progress; then progress is never stored.
                if (progress != null)
                {
                    mTextureProgress.Remove(key);
                    progress = null;
                }
            };

            string uriString = key;
            if (!uriString.Contains("://"))
                uriString = "asset:///" + uriString.TrimStart(new char[] { '/' });

            Uri uri;
            IObservable<Texture2D> observable;
            try
            {
                uri = new Uri(uriString);
                // FirstOrDefault ends after the first texture, or yields null if every source
                // completes empty.
                observable = FetchTextureFromResources(uri)
                    .Concat(FetchTextureFromCache(uri))
                    .Concat(FetchTextureFromWeb(uri))
                    .FirstOrDefault();
            }
            catch (Exception ex)
            {
                // An invalid URI string goes through the error path, so it is logged and retried
                // like any failed fetch.
                observable = Observable.Throw<Texture2D>(ex);
            }

            progress = observable.Subscribe(tex =>
            {
                // A null from FirstOrDefault leaves the subject open, so the key can be fetched
                // again.
                if (tex != null && !cachedTexture.IsCompleted)
                {
                    cachedTexture.OnNext(tex);
                    cachedTexture.OnCompleted();
                }
            }, err =>
            {
                Debug.LogException(err);
                completeProgress();
            }, () =>
            {
                completeProgress();
            });
            // If the fetch finished during Subscribe, the subscription is already over and must
            // not be recorded, or the key would never fetch again.
            if (!completed)
                mTextureProgress.Add(key, progress);
        }

        return cachedTexture;
    }

    public IObservable<Sprite> GetSprite(string key)
    {
        // Empty keys return at once and are not cached.
        if (string.IsNullOrEmpty(key))
            return Observable.Empty<Sprite>();

        AsyncSubject<Sprite> cachedSprite;
        if (!mSpriteCache.TryGetValue(key, out cachedSprite))
        {
            cachedSprite = new AsyncSubject<Sprite>();
            mSpriteCache.Add(key, cachedSprite);

            IObservable<Texture2D> textureTask = GetTexture(key);
            // The sprite covers the whole texture with its pivot at the bottom-left. It completes
            // when the texture subject does, and waits as long as that subject stays open.
            textureTask.Select(tex =>
            {
                return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0, 0));
            }).Subscribe(cachedSprite);
        }

        return cachedSprite;
    }

    public IObservable<Sprite> GetSprite(PlayerDataModels.StoreListing listing)
    {
        if (listing == null)
            return Observable.Empty<Sprite>();

        // Uses the image URL as the key, so listing sprites share the cache with direct key
        // lookups.
        return GetSprite(listing.ImageUrl);
    }

    public void PrefetchStoreSprites(PlayerDataModels.Store store)
    {
        if (store == null || store.Listings == null)
            return;

        // Results are discarded; the calls only start and cache the fetches.
        foreach (PlayerDataModels.StoreListing listing in store.Listings)
        {
            if (string.IsNullOrEmpty(listing.ImageUrl))
                continue;
            GetSprite(listing);
        }
    }
}
