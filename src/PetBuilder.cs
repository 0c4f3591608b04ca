/*
 * Loads a pet prefab by asset path and keeps one instance of it under rootNode, replacing any
 * previous model. Build ignores empty paths and the path already shown, then starts a coroutine
 * that queues the load with AsyncController, waits for it and swaps the model in. petAssetPath
 * records the loaded path and is cleared whenever the model is removed.
 */
using System.Collections;
using UnityEngine;

public class PetBuilder : MonoBehaviour
{
    public Transform rootNode;
    public string modelLayer;

    GameObject modelNode;
    string petAssetPath;

    public void Build(string assetPath)
    {
        if (string.IsNullOrEmpty(assetPath))
            return;
        // Only the last completed load is compared, so two Build calls with the same new path
        // before the first load finishes both start loads.
        if (assetPath == petAssetPath)
            return;

        StartCoroutine(ChangeModelAsync(assetPath));
    }

    public void ActiveModel(bool isActive)
    {
        rootNode.gameObject.SetActive(isActive);
    }
    public void RemoveModel()
    {
        if (modelNode == null)
            return;
        Destroy(modelNode);
        modelNode = null;
        petAssetPath = string.Empty;
    }

    IEnumerator ChangeModelAsync(string assetPath)
    {
        var request = LoadAssetAsync<GameObject>(assetPath);

        yield return StartCoroutine(request);

        GameObject prefab = request.GetAsset<GameObject>();

        // The path is recorded after the swap, which clears it while removing the old model.
        DoChangeModel(prefab);
        petAssetPath = assetPath;
    }

    void DoChangeModel(GameObject prefab)
    {
        // An existing model is removed before the new prefab is instantiated.
        if(modelNode != null)
        {
            Destroy(modelNode);
            modelNode = null;
            petAssetPath = string.Empty;
        }


        modelNode = Instantiate(prefab);
        modelNode.transform.SetParent(rootNode, false);
        modelNode.transform.localPosition = Vector3.zero;
        modelNode.transform.localRotation = Quaternion.identity;
        modelNode.transform.localScale = Vector3.one;

        // Only direct children of the instance get modelLayer; the root and deeper descendants
        // keep their layers.
        foreach (Transform child in modelNode.transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer(modelLayer);
        }
    }

    /// <summary>
    /// Wraps the path and requested type in a load operation and registers it with AsyncController.
    /// The caller yields on the returned operation and reads the asset from it.
    /// </summary>
    AsyncController.ResourceLoadOperation LoadAssetAsync<T>(string path) where T : Object
    {
        AsyncController.ResourceLoadOperation load = new AsyncController.ResourceLoadOperation(path, typeof(T));
        AsyncController.Instance.Add(load);
        return load;
    }
}
