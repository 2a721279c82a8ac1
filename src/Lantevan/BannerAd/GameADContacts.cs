/*
 * Holds the banner-ad storage pieces. GameADContacts defines preference keys and image file
 * suffixes chosen by orientation. GameAdCache manages cache folders on the SD card and checks
 * whether files exist there. LocalAdInfoPackage keeps a list of LocalAdInfo records and saves it
 * to PlayerPrefs as JSON.
 */
using UnityEngine;
using Lantevan.Base;
using LitJson;
using System.IO;

namespace Lantevan.BannerAd
{
    public static class GameADContacts
    {
		public const string
		GAME_AD_VERSION_PREFERENCE = "bannerad_game_ad_version_preference",
		GAME_AD_VERSION = "bannerad_game_ad_version",
		GAME_AD_MARKETLINK = "bannerad_game_ad_marketlink",
		GAME_AD_ISCLICKED = "bannerad_game_ad_isclicked",
		GAME_AD_HTTPLINK = "bannerad_game_ad_httplink",
		GAME_AD_FULL_MARKETLINK = "bannerad_game_ad_full_marketlink",
         LOCAL_AD_INFO_PREFERENCE = "bannerad_local_ad_info_preference";


        public const string
			SUFFIX_PORTRAIT = "_PORTRAIT.jpg",
			SUFFIX_LANDSCAPE = "_LANDSCAPE.jpg";

		/// <summary>
		/// Depends on the current screen, so a 480x854 screen gives "_PORTRAIT.jpg".
		/// </summary>
		public static string currentFeatureAdSuffix
		{
			get
			{
				return ScreenUtil.isPortrait ? SUFFIX_PORTRAIT : SUFFIX_LANDSCAPE;
			}
		}

        /// <summary>
        /// For example, ("com.a.b", true) gives "/sdcard/.gameAd/com.a.b_PORTRAIT.jpg".
        /// </summary>
        public static string GenerateSavePathBy(string packageName, bool isPortrait)
        {
            return GameAdCache.CACHE_ROOT + packageName + (isPortrait ? SUFFIX_PORTRAIT : SUFFIX_LANDSCAPE);
        }


    }



    public class GameAdCache
    {
        public static string CACHE_ROOT {get{ return  "/sdcard/.gameAd/";}}

        public static string CACHE_ICON_ROOT{ get{return
		CACHE_ROOT + "icon/";}}
        /// <summary>
        /// The folders are created the first time any GameAdCache member is used.
        /// </summary>
        static GameAdCache()
        {
            EnsureFolder();
        }


        public static void EnsureFolder()
        {
            if (!Directory.Exists(CACHE_ROOT))
            {
                Directory.CreateDirectory(CACHE_ROOT);
            }

            if (!Directory.Exists(CACHE_ICON_ROOT))
            {
                Directory.CreateDirectory(CACHE_ICON_ROOT);
            }

        }

        /// <summary>
        /// fileName is relative to the icon folder, while Exist checks the cache root.
        /// </summary>
        public static bool ExistIcon(string fileName)
        {
            return File.Exists(CACHE_ICON_ROOT + fileName);
        }


        public static bool Exist(string filename)
        {
            return File.Exists(CACHE_ROOT + filename);
        }

    }

    

    public class LocalAdInfoPackage
    {

        public static string LOCAL_AD_INFO_PACKAGE_PREFERENCE = "bannerad_localAdInfoPackage_preference";
        public static string CURRENT_FEATURE_AD_INFO_PREFERENCE = "bannerad_currentFeaturedAd_preference";

        /// <summary>
        /// Reads the JSON stored by Save and rebuilds the list through JsonMapper.
        /// </summary>
        public static LocalAdInfoPackage LoadLocalAdInfoPackage()
        {
            string json = PlayerPrefs.GetString(LOCAL_AD_INFO_PACKAGE_PREFERENCE, string.Empty);
            return JsonMapper.ToObject<LocalAdInfoPackage>(json);
        }

        /// <summary>
        /// Serializes the public localAdInfoList. PlayerPrefs writes it to disk only on
        /// PlayerPrefs.Save or when the app quits.
        /// </summary>
        public void Save()
        {
            string json = JsonMapper.ToJson(this);

            PlayerPrefs.SetString(LOCAL_AD_INFO_PACKAGE_PREFERENCE, json);
        }

        /// <summary>
        /// Does a linear search and returns the first entry whose packageName matches, or null if
        /// none does.
        /// </summary>
        public LocalAdInfo Contains(string pkgName)
        {
            for (int i = 0; i < localAdInfoList.Count; i++)
            {
                LocalAdInfo adInfo = localAdInfoList[i];
                if (adInfo.packageName == pkgName)
                {
                    return adInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by packageName and removes only the first match. It returns right after Remove
        /// because the foreach cannot go on over a changed list.
        /// </summary>
        public void Remove(LocalAdInfo info)
        {
            foreach (LocalAdInfo i in localAdInfoList)
            {
                if (i.Equals(info))
                {
                    localAdInfoList.Remove(i);
                    return;
                }
            }
        }


        /// <summary>
        /// Created up front, so Contains and Remove work on a new package.
        /// </summary>
        public System.Collections.Generic.List<LocalAdInfo> localAdInfoList = new
                        System.Collections.Generic.List<LocalAdInfo>();
    }

    public class LocalAdInfo
    {
        /// <summary>
        /// JsonMapper uses this parameterless constructor when it builds entries.
        /// </summary>
        public LocalAdInfo()
        {
            showCount = 0;
        }

        public LocalAdInfo(string packageName)
        {
            this.packageName = packageName;
            showCount = 0;
        }

        /// <summary>
        /// This overloads Equals and does not override it. List.Remove, the == operator and
        /// hash-based collections still compare by reference.
        /// </summary>
        public bool Equals(LocalAdInfo info)
        {
            if (packageName == info.packageName)
            {
                return true;
            }

            return false;
        }

        public void DebugPrint()
        {
            Debug.Log(packageName);
        }

        public string packageName;

        public int showCount;
    }
}
