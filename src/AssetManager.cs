/*
 * Loads game assets either from Unity AssetBundles downloaded by URL or from the Resources folder,
 * chosen by the useBundles flag, and serves them to callers by bundle and asset name. Loading the
 * scene at build index 1 triggers StartDownloading unless alreadySynced is set, which creates the
 * caches and then either fetches the manifest followed by every bundle listed in Required, or
 * raises the required-assets event at once. In bundle mode each bundle is fetched by a coroutine
 * that first loads its dependencies, maps its name to the chosen variant and stores it in the
 * bundles dictionary, while progress counts finished top-level bundles. Event subscriptions are
 * paired in OnEnable and OnDisable, and OnDisable also releases bundles or unused Resources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

using System.Collections.Generic;
public class AssetManager : Midelio.Singleton<AssetManager>
{
    public int VersionNumber;
    /// <summary>
    /// Variant suffix added to bundle names without a dot and matched by RemapVariantName, e.g.
    /// "hd" turns "units" into "units.hd".
    /// </summary>
    public string  bundleVariant;

    /// <summary>
    /// Inspector-editable group of bundle names; only the groups in Required are requested at
    /// startup.
    /// </summary>
    [System.Serializable]
    public class BundleList
    {
        public string Name;
        public string[] Bundles;
    }

    //Assetbundle names
    [Header("AssetBundle Names")]
    public List<BundleList> Required;
    public List<BundleList> Background;

    /// <summary>
    /// Set in Start to the manifest bundle's address, which Unity names after its output folder.
    /// </summary>
    private string url; //manifest URL

    //Paths
    [Header("Paths")]
    [SerializeField]
    private string pathToBundles;
    [SerializeField]
    private string pathToBundlesDropbox;

    /// <summary>
    /// Loaded bundles keyed by their variant-remapped name, e.g. "units.hd"; created once and
    /// reused across StartDownloading calls.
    /// </summary>
    private Dictionary<string, AssetBundle> bundles;
    /// <summary>
    /// Names whose download has begun; entries are never removed here, so it also blocks repeat
    /// downloads of the same name.
    /// </summary>
    private List<string> bundlesInLoading;
    private Dictionary<string, Object> resources;
    /// <summary>
    /// Null until LoadManifest succeeds; isReady and every dependency, hash and variant lookup rely
    /// on it.
    /// </summary>
    private AssetBundleManifest manifest;
    private string platform;

    /// <summary>
    /// Controls if you use assetbundles or not, if false, the game will behave
    /// like if downloading and using assetbundles and all the file serving/paths setup
    /// are not needed.
    /// </summary>
    private bool useBundles = false;
    
    /// <summary>
    /// Fraction of top-level bundles finished, computed in BundleFinishedLoading.
    /// </summary>
    [HideInInspector]
    public float progress;
    [HideInInspector]
    public int totalBundles = 0;
    [HideInInspector]
    public int bundlesLoaded = 0;

    private bool alreadySynced = false;

    /// <summary>
    /// Appends the platform folder, e.g. "Bundles/" becomes "Bundles/Android/", and the manifest
    /// URL becomes "Bundles/Android/Android".
    /// </summary>
    private void Start()
    {
        platform = "Android";

        pathToBundles += platform + "/";

        url = pathToBundles + platform;
    }
    

    /// <summary>
    /// ReferenceEquals tests the raw reference rather than Unity's overloaded null comparison.
    /// </summary>
    public bool isReady
    {
        get { return !ReferenceEquals(manifest, null); }
    }

    /// <summary>
    /// Handler for SceneManager.sceneLoaded; only build index 1 acts, either starting the download
    /// or raising the required-assets event directly when alreadySynced is set.
    /// </summary>
    public void OnLevelFinishedLoading(Scene scene , LoadSceneMode mode)
	{
		int level = scene.buildIndex;
		if(level == 1)
		{ 
            if (!alreadySynced)
                StartDownloading(); //Start at menu
            else
                AssetManagerEvents.FinishedLoadingAllRequiredAssets();
        }
	}

    /// <summary>
    /// Fixes the variant to "hd" and stores it under the "Variant" PlayerPrefs key.
    /// </summary>
    private void CheckVariantToUse()
    {
        bundleVariant = "hd";

        PlayerPrefs.SetString("Variant", bundleVariant);
    }
	
    private void StartDownloading()
    {   
        // -1 is SleepTimeout.NeverSleep, keeping the screen on during loading;
        // AssetManagerChangeScene restores the system setting before leaving.
        Screen.sleepTimeout = -1;

        useBundles = false;

        Debug.Log("USE BUNDLES: " + useBundles);
        
        // Keeps this object, and with it the loaded bundles, alive across the scene change that
        // follows loading.
        DontDestroyOnLoad(this.gameObject);

        pathToBundlesDropbox += "Web/";

        // The bundle dictionary survives repeat calls, while the in-loading list and resource
        // cache start fresh.
        if(bundles == null)
            bundles = new Dictionary<string, AssetBundle>();

        bundlesInLoading = new List<string>();

        resources = new Dictionary<string, Object>();

        // Without bundles nothing is downloaded, so the chain FinishedLoading then
        // FinishedLoadingAndSync runs immediately.
        if (useBundles)
        {
            StartCoroutine(LoadManifest());
        }
        else
            AssetManagerEvents.FinishedLoadingAllRequiredAssets();

    }

    /// <summary>
    /// Subscribed to the required-assets event in OnEnable; re-raises it as FinishedLoadingAndSync,
    /// which AssetManagerChangeScene answers by loading the next scene.
    /// </summary>
    private void FinishedLoading()
    {
        AssetManagerEvents.FinishedLoadingAndSync();
    }

    private IEnumerator LoadManifest()
    {
        Debug.LogWarning("MANIFEST URL " + url);

        using (WWW www = new WWW(url))
        {
            yield return www;
            
            // On error the coroutine ends here, so manifest stays null and no required bundle is
            // requested.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                yield break;
            }

            manifest = (AssetBundleManifest)www.assetBundle.LoadAsset("AssetBundleManifest",typeof(AssetBundleManifest));

            yield return null;

            // Unload(false) frees the manifest bundle but keeps the already-loaded manifest object
            // usable.
            www.assetBundle.Unload(false);


        }

        if (!isReady)
            Debug.Log("There was an error loading manifest");
        else
            Debug.Log("Manifest loaded successfully");

        LoadRequiredAssetBundles();
    }

    private void LoadRequiredAssetBundles()
    {

        // Load required asset bundles

        foreach (BundleList entry in Required)
        {
            // Track how many bundles we have to download
            this.totalBundles += entry.Bundles.Length;

            // totalBundles grows by each group's full count before any coroutine reports back, so
            // progress is measured against the whole list.
            foreach (string s in entry.Bundles)
            {
                LoadBundle(s);
            }
        }
    }

    /// <summary>
    /// Needs StartDownloading to have created the dictionary; keys are the variant-remapped names
    /// stored by LoadBundleCoroutine.
    /// </summary>
    public bool IsBundleLoaded(string bundleName)
    {
        return bundles.ContainsKey(bundleName);
    }

    /// <summary>
    /// In bundle mode BundleName is used exactly as the key and null is returned if absent;
    /// otherwise the Resources path is "BundleName/PrefabName", e.g. "UI/Button", or PrefabName
    /// alone when BundleName is empty.
    /// </summary>
    public Object GetAssetFromBundle(MidelioPrefab prefab)
    {
        if (useBundles)
        {
            if (!IsBundleLoaded(prefab.BundleName))
                return null;

            AssetBundle bundle = bundles[prefab.BundleName];
            return bundle.LoadAsset(prefab.PrefabName);
        }
        else
        {
            if (!string.IsNullOrEmpty(prefab.BundleName))
            {
                return Resources.Load(string.Format("{0}/{1}", prefab.BundleName, prefab.PrefabName));
            }
            else
            {
                return Resources.Load(prefab.PrefabName);
            }
        }
    }

    public T[] GetAllAssetsFromBundle<T>(MidelioPrefab prefab) where T : Object
    {
        if (useBundles)
        {
            string realName;
            // A name with no dot gets the current variant, e.g. "units" becomes "units.hd", to
            // match the remapped key.
            if (!prefab.BundleName.Contains("."))
            {
                realName = prefab.BundleName + "." + bundleVariant;
            }
            else
            {
                realName = prefab.BundleName;
            }

            if (!IsBundleLoaded(realName))
                return null;

            return bundles[realName].LoadAllAssets<T>();
        }
        else
        {
            // Resources.LoadAll returns every asset of type T found at or under the combined path.
            return Resources.LoadAll<T>(string.Format("{0}/{1}", prefab.BundleName, prefab.PrefabName));
        }
    }

    /// <summary>
    /// Same variant-name rule and not-loaded null result as GetAllAssetsFromBundle, but loads only
    /// the named asset plus its sub-assets; without bundles it falls back to LoadAll on the
    /// combined path.
    /// </summary>
    public T[] LoadAssetWithSubassets<T>(MidelioPrefab prefab) where T : Object
    {
        if (useBundles)
        {
            string realName;
            if (!prefab.BundleName.Contains("."))
            {
                realName = prefab.BundleName + "." + bundleVariant;
            }
            else
            {

                realName = prefab.BundleName;
            }

            if (!IsBundleLoaded(realName))
                return null;

            return bundles[realName].LoadAssetWithSubAssets<T>(prefab.PrefabName);
        }
        else
        {
            return Resources.LoadAll<T>(string.Format("{0}/{1}", prefab.BundleName, prefab.PrefabName));
        }
    }

    /// <summary>
    /// Loads the asset bundle from the assetbundle path and adds it to list of loaded assets.
    /// </summary>
    /// <param name="bundleName">Bundle name without .unity3d.</param>
    public bool LoadBundle(string bundleName)
    {
        // Returns true only when the bundle is already stored; otherwise it starts the download
        // and returns false at once, so callers must poll IsBundleLoaded or progress.
        if (IsBundleLoaded(bundleName))
        {
            return true; //Bundle is already loaded, no need to download it
        }

        //Bundle is not loaded, we download 
        StartCoroutine(LoadBundleCoroutine(bundleName));

        return false;
    }

    /// <summary>
    /// isDependency marks nested loads, which do not count toward progress.
    /// </summary>
    private IEnumerator LoadBundleCoroutine(string bundleName, bool isDependency = false)
    {
        if (!bundlesInLoading.Contains(bundleName))
        {
            bundlesInLoading.Add(bundleName);
        }
        else
        {
            // A top-level duplicate counts as finished for progress even if its first download is
            // still running.
            if (!isDependency)
                BundleFinishedLoading();

            yield break;
        }

        if (IsBundleLoaded(bundleName))
            yield break;

        // The manifest is queried with the lowercased name.
        string[] dependencies = manifest.GetAllDependencies(bundleName.ToLower());

        for (int i = 0; i < dependencies.Length; i++)
        {
            if (!bundles.ContainsKey(dependencies[i]))
            {
                // Each missing dependency is awaited in turn before this bundle downloads.
                yield return StartCoroutine(LoadBundleCoroutine(dependencies[i], true));

            }
        }

        // The remapped name serves as both download path and dictionary key, e.g. "units.sd" may
        // become "units.hd".
        bundleName = RemapVariantName(bundleName);

        string url = pathToBundles + bundleName;

        // Passing the manifest hash lets Unity reuse a cached copy while the hash is unchanged and
        // download otherwise.
        using (WWW www = WWW.LoadFromCacheOrDownload(url, manifest.GetAssetBundleHash(bundleName)))
        {
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error + ":  " + bundleName);
                // A failed top-level bundle still advances progress; it is simply absent from
                // bundles.
                if (!isDependency)
                    BundleFinishedLoading();

                yield break;
            }
            else
            {
                if (!bundles.ContainsKey(bundleName))
                {
                    bundles.Add(bundleName, www.assetBundle);
                }
            }
        }

        if (!isDependency)
            BundleFinishedLoading();
    }

    /// <summary>
    /// Called once per finished top-level bundle, e.g. after the third of four, progress becomes
    /// 0.75.
    /// </summary>
    private void BundleFinishedLoading()
    {
        // Track the progress
        bundlesLoaded++;

        // Calculate progress             
        progress = (float)bundlesLoaded / (float)totalBundles;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        AssetManagerEvents.OnFinishedLoadingAllRequiredAssets -= FinishedLoading;
        if (useBundles && !ReferenceEquals(bundles, null))
        {
            Debug.Log("Unloading Bundles");

            foreach (KeyValuePair<string,AssetBundle> pair in bundles)
            {
                // Unload(false) drops each bundle but leaves assets already loaded from it in
                // place.
                pair.Value.Unload(false);
            }

            bundles.Clear();            
            Debug.Log("Bundles Unloaded");
        }
        else
        {
            // Resources mode frees assets no longer referenced.
            Resources.UnloadUnusedAssets();
            if (resources != null)
                resources.Clear();
        }
    }

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
        AssetManagerEvents.OnFinishedLoadingAllRequiredAssets += FinishedLoading;
    }

    /// <summary>
    /// Example with variants "units.hd" and "units.sd" and bundleVariant "hd": "units.sd" splits to
    /// "units", both entries are candidates, and "units.hd" is returned; a name outside the variant
    /// list, such as "ui", comes back unchanged, as does one whose chosen variant is missing.
    /// </summary>
    private string RemapVariantName(string assetBundleName)
    {
        string[] bundlesWithVariant = manifest.GetAllAssetBundlesWithVariant();

        // If the asset bundle doesn't have variant, simply return.
        if (System.Array.IndexOf(bundlesWithVariant, assetBundleName) < 0)
            return assetBundleName;

        string[] split = assetBundleName.Split('.');

        string[] candidates = System.Array.FindAll(bundlesWithVariant, element => element.StartsWith(split[0]));

        int bestFitIndex = -1;
        bestFitIndex = System.Array.IndexOf(candidates, split[0] + "." + bundleVariant);

        if (bestFitIndex != -1)
            return candidates[bestFitIndex];
        else
            return assetBundleName;
    }
}
