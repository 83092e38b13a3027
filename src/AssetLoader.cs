/*
 * Loads textures by file name, either over HTTP from Configs.STRAGE_URI plus "Textures/" or
 * through AssetBundleManager.Load, and assigns them to UI and sprite components. Downloaded
 * textures are cached, and a null cache entry marks a download in progress so other requests for
 * the same file wait for it. Each component remembers the last file requested for it, so an older
 * request that finishes late does not overwrite a newer one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using BestHTTP;

public class AssetLoader : SingletonMonoBehaviour<AssetLoader>
{
	/// <summary>
	/// File name to texture; a null value means a download is running, and failed downloads are
	/// removed so they can be tried again.
	/// </summary>
	private Dictionary<string, Texture2D> _textureCache = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Component to the file most recently requested for it.
	/// </summary>
	private Dictionary<Component, string> _waitingImageComponents = new Dictionary<Component, string>();

	void Start()
	{
	}

	private void SetColor(Component image, Color color)
	{
		if (image is Image) {
			(image as Image).color = color;
		} else if (image is RawImage) {
			(image as RawImage).color = color;
		} else if (image is SpriteRenderer) {
			(image as SpriteRenderer).color = color;
		} else if (image is UI_GraphicDeform) {
			(image as UI_GraphicDeform).color = color;
		}
	}

	private void SetTexture(Component image, Texture2D texture)
	{
		if (image is Image) {
			(image as Image).sprite = Sprite.Create(texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		} else if (image is RawImage) {
			(image as RawImage).texture = texture;
		} else if (image is SpriteRenderer) {
			(image as SpriteRenderer).sprite = Sprite.Create(texture, new Rect (0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		} else if (image is UI_GraphicDeform) {
			(image as UI_GraphicDeform).texture = texture;
		}
	}

	/// <summary>
	/// Returns when the texture is cached or the download has failed; only the first caller for a
	/// file actually sends a request.
	/// </summary>
	private IEnumerator CoLoadTexture(string fileName)
	{
		if (_textureCache.ContainsKey (fileName)) {
			if (_textureCache [fileName] == null) {
				// Ends when that download stores a texture, or fails and removes the entry.
				yield return new WaitUntil (() => !_textureCache.ContainsKey (fileName) || _textureCache [fileName] != null);
			}
			yield break;
		}
		// The null placeholder is added before the request, which makes concurrent callers wait
		// instead of downloading again.
		_textureCache.Add (fileName, null);
		var uri = Configs.STRAGE_URI + "Textures/" + fileName;
		Debug.Log ("<color=\"purple\">" + uri + "</color>");
		using (var request = new HTTPRequest (new Uri (uri))) {
			request.Send ();
			yield return request;
			if (!HTTPUtil.StatusCheck (request, request.Response)) {
				Debug.LogError ("Error " + HTTPUtil.GetErrorMessage (request.Response) + " url=[" + request.Uri + "]");
				_textureCache.Remove (fileName);
				yield break;
			}
			_textureCache [fileName] = request.Response.DataAsTexture2D;
			// A response that decodes to no texture is treated like a failure so the next call
			// retries.
			if (_textureCache [fileName] == null) {
				_textureCache.Remove (fileName);
			}
		}
	}

	private IEnumerator CoSetTexture<TImage>(UniRx.IObserver<Unit> observer, string fileName, ImageSize size, TImage image) where TImage : Component
	{
		if (size != ImageSize.UnSpecified) {
			fileName = string.Format (fileName, size.ToString ());
		}
		_waitingImageComponents [image] = fileName;
		if (!_textureCache.ContainsKey (fileName) || _textureCache [fileName] == null) {
			// The image stays black until the texture arrives, and stays black if the download
			// fails.
			SetColor (image, Color.black);
			yield return CoLoadTexture (fileName);
		}
		// Assigns only when this call is still the latest request for the component; a stale call
		// just completes its observer.
		if (_textureCache.ContainsKey (fileName) && _waitingImageComponents.ContainsKey (image) && _waitingImageComponents [image] == fileName) {
			SetTexture (image, _textureCache [fileName]);
			SetColor (image, Color.white);
			_waitingImageComponents.Remove (image);
		}
		observer.OnNext (Unit.Default);
		observer.OnCompleted ();
	}

	public UniRx.IObservable<Unit> TextureAsObservable<TImage>(string filePath, ImageSize size, TImage image) where TImage : Component
	{
		return Observable.FromCoroutine<Unit> (observer => CoSetTexture<TImage> (observer, filePath, size, image));
	}

	public UniRx.IObservable<Unit> SetTextureAsObservable<TImage>(string filePath, ImageSize size, TImage image) where TImage : Component
	{
		return Observable.FromCoroutine<Unit> (observer => SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<TImage> (observer, filePath, size, image));
	}

	/// <summary>
	/// Item icons: itemType 1 with itemId 25 gives "Icon/1_25.png"; any other type, e.g. 3, gives
	/// "Icon/3.png" with the id ignored.
	/// </summary>
	public UniRx.IObservable<Unit> SetTextureAsObservable<TImage>(TImage image, int itemType, int itemId = 0) where TImage : Component
	{
		var filePath = string.Empty;
		if (itemType == 1) {
			filePath = string.Format ("Icon/{0}_{1}.png", itemType, itemId);
		} else {
			filePath = string.Format ("Icon/{0}.png", itemType);
		}

		return Observable.FromCoroutine<Unit> (observer => SingletonMonoBehaviour<AssetBundleManager>.Instance.Load<TImage> (observer, filePath, ImageSize.UnSpecified, image));
	}
}
