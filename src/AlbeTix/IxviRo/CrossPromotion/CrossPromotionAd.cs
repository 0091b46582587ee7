/*
 * Holds one cross-promotion ad: a target url and an image url, whose picture DownloadImage fetches
 * with WWW and turns into a Sprite. The ad counts as available only once that sprite is built.
 * OnTouched returns the url only when the ad is available, and an empty string otherwise.
 */
using UnityEngine;
using System;
using System.Collections;

namespace AlbeTix.IxviRo.CrossPromotion
{
	public class CrossPromotionAd
	{
		Sprite _image;
		string _url;
		string _imageUrl;
		bool _available;

		public CrossPromotionAd(string url, string imageUrl){
			_image = null;
			_url = url;
			_imageUrl = imageUrl;
			_available = false;
		}

		public Sprite sprite{
			get { return _image; }
			set { _image = value; }
		}

		public string url{
			get { return _url; }
			set { _url = value; }
		}

		public delegate void ImageDownloadDelegate();

		public IEnumerator DownloadImage(ImageDownloadDelegate callback)
		{
			Debug.Log ("IxviRo image download starting from " + _imageUrl + " ...");
	        WWW www = new WWW(_imageUrl);
	        yield return www;
	        if (www.error == null){
				Debug.Log ("IxviRo image download finished");
				try
				{
					// Pivot at the centre and 56 pixels per world unit, so a 112-pixel-wide image
					// is 2 units wide.
					_image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.one * 0.5f, 56);
					Debug.Log ("IxviRo image creation");
					if (_image != null)
					{
						_available = true;
					}
				}
				catch(Exception e)
				{
					Debug.Log("IxviRo image download error: " + e.ToString());
				}
				if (_available) 
				{
					Debug.Log ("IxviRo image download correctly done");
				}
			}
			else
			{
				Debug.Log ("IxviRo image download error");
			}
			www.Dispose();
			// Called on success and on failure alike, so callers must check IsAvailable.
			if (callback != null) 
			{
				callback();
			}
		}
		public string OnTouched()
		{
			if (IsAvailable())
			{
				return _url;
			}
			return string.Empty;
		}

		public bool IsAvailable(){
			return _available;
		}		
	}
}
