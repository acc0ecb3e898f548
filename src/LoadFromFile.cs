/*
 * At startup loads an asset bundle file under the application's data path, instantiates everything
 * returned for the asset named House with its sub-assets, then unloads the bundle; a failed load
 * only logs.
 */
using UnityEngine;
using System.IO;


    public class LoadFromFile : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            var myLoadedAssetBundle = AssetBundle.LoadFromFile(Path.Combine(Application.dataPath, "AssetBundles/nhouse.house"));
            if (myLoadedAssetBundle == null)
            {
                Debug.Log("Failed to load AssetBundle!");
                return;
            }

            var prefabs = myLoadedAssetBundle.LoadAssetWithSubAssets("House");

            foreach (var prefab in prefabs)
            {
                Instantiate(prefab);
            }
            // Passing false keeps the instantiated objects alive.
            myLoadedAssetBundle.Unload(false);


        }
    }
