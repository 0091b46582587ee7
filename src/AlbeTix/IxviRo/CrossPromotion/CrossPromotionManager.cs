using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlbeTix.IxviRo.CrossPromotion
{
	/// <summary>
	/// Holds the plugin's cross-promotion ads and downloads their images. Each finished download
	/// asks the CrossPromotionController beside it for a bubble.
	/// </summary>
	public class CrossPromotionManager : MonoBehaviour
	{
		static CrossPromotionManager s_instance = null;
		List<CrossPromotionAd> _ads = new List<CrossPromotionAd>();

		public static CrossPromotionManager GetInstance()
		{
			return s_instance;
		}

		void Awake()
		{
			s_instance = this;
		}

		/// <summary>
		/// json is the plugin's list: [{"url": store url, "imageUrl": image url}, ...].
		/// </summary>
		public void SetAds(string json)
		{
			foreach (JObject entry in JArray.Parse(json))
			{
				var ad = new CrossPromotionAd((string)entry["url"], (string)entry["imageUrl"]);
				_ads.Add(ad);
				StartCoroutine(ad.DownloadImage(OnImageDownloaded));
			}
		}

		void OnImageDownloaded()
		{
			GetComponent<CrossPromotionController>().GetNextAd(0f);
		}

		/// <summary>
		/// The index-th of the ads whose image is available, round robin; null while none is.
		/// </summary>
		public CrossPromotionAd GetAd(int index)
		{
			var available = _ads.FindAll(ad => ad.IsAvailable());
			if (available.Count == 0)
			{
				return null;
			}
			return available[index % available.Count];
		}
	}
}
