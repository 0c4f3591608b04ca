/*
 * Binds UI objects that a CanvasPrinter creates to game data. On Start it parses each distinct
 * non-empty node metadata string into MetadataDictionary, publishes itself through Instance and
 * subscribes to the printer's create and destroy events. When an object appears whose metadata
 * parses as Level data, its IDataContext source is set to the level node at that index in the
 * chosen chapter. When any object is destroyed, its source is cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gravity.DravoRo;
using Gravity.DataBinding;
using static Test.NodeMetadata;
using Gravity;

public class CanvasPrinterController : BindableMonoBehaviour
{
    /// <summary>
    /// Instance returns the copy Unity places on a GameObject, once its Start has run.
    /// </summary>
    private CanvasPrinterController() { }
    private static CanvasPrinterController sceneInstance;
    public static CanvasPrinterController Instance { get { return sceneInstance; } }
    private class Nested
    {
        internal static readonly CanvasPrinterController instance = new CanvasPrinterController();
    }

    public CanvasPrinter canvasPrinter;
    public int levelNumber;
    public int puzzleNumber;
    public bool enableDebug = false;
    /// <summary>
    /// Selects which entry of GameStateManager.PageNodeList supplies the level IDs that Level
    /// metadata indexes into.
    /// </summary>
    [Tooltip("start with 0")]
    public int chapterIndex = 0;
    /// <summary>
    /// Keyed by the raw metadata string, so identical JSON on several nodes maps to one parsed
    /// Metadata.
    /// </summary>
    public Dictionary<string, Test.NodeMetadata.Metadata> MetadataDictionary;

    private GameStateManager gsm;

    void Start()
    {
        gsm = GameStateManager.Instance;
        // The dictionary has to exist before the handlers are attached, because ObjectCreated
        // looks metadata up in it.
        LoadMetadata();
        sceneInstance = this;
        canvasPrinter.ObjectCreated += new CanvasPrinter.ObjectDelegate(canvasPrinter_ObjectCreated);
        canvasPrinter.ObjectDestroyed += new CanvasPrinter.ObjectDelegate(canvasPrinter_ObjectDestroyed);
    }

    void OnDestroy()
    {
        // Removing a freshly built delegate works because delegate equality compares target and
        // method, so this detaches the handlers added in Start.
        canvasPrinter.ObjectCreated -= new CanvasPrinter.ObjectDelegate(canvasPrinter_ObjectCreated);
        canvasPrinter.ObjectDestroyed -= new CanvasPrinter.ObjectDelegate(canvasPrinter_ObjectDestroyed);    
        if (sceneInstance == this)
        {
            sceneInstance = null;
        }
    }

    void canvasPrinter_ObjectCreated(CanvasPrinter.ObjectEventArgs args)
    {
        string metadata = args.node.metadata;
        if (string.IsNullOrEmpty(metadata))
        {
            return; //填写地图时还会创建出无metadata值的UI，这会跳过
        }

        Metadata m;
        if (!MetadataDictionary.TryGetValue(metadata, out m))
        {
            return;
        }
        
        if (m.type == MetadataType.Level)
        {
            var ld = m.data as Test.NodeMetadata.LevelData;
            var idc = args.instance.GetComponent<IDataContext>();
            if (idc != null)
            {
                // Level metadata stores a position within the chapter, and this step turns it into
                // a level ID. For example, with three levelIDs, index 2 resolves, while index 3
                // logs an error and leaves Source unset.
                var node = gsm.PageNodeList[chapterIndex].NestLevelChapterData;
                if (node.levelIDs.Count <= ld.index)
                {
                    Debug.LogError("don't have node index: " + ld.index);
                    return;
                }
                var levelId = node.levelIDs[ld.index];
                idc.Source = gsm.LevelNodeDic[levelId];
            }
        }

        if (enableDebug)
        {
            Debug.LogFormat("OnGameObjectCreated. metadata={0}", metadata);
        }
    }

    void canvasPrinter_ObjectDestroyed(CanvasPrinter.ObjectEventArgs args)
    {
        var idc = args.instance.GetComponent<IDataContext>();
        if (idc != null)
        {
            idc.Source = null;
        }

        if (enableDebug)
        {
            Debug.LogFormat("OnGameObjectDestroyed.");
        }
    }

    private void LoadMetadata()
    {
        MetadataDictionary = new Dictionary<string, Metadata>();
        foreach (var node in canvasPrinter.data.nodeList)
        {
            if (string.IsNullOrEmpty(node.metadata))
            {
                continue;
            }

            // A repeated metadata string is parsed only once, and the first occurrence is kept.
            if (MetadataDictionary.ContainsKey(node.metadata))
            {
                continue;
            }

            var m = JsonExtension.FromJsonWithTypeName<Metadata>(node.metadata);
            MetadataDictionary.Add(node.metadata, m);
        }
    }
}
