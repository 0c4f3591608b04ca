/*
 * Lazily created singleton that loads files from a Data folder under Resources, deserializes them
 * as JSON or BSON according to fileFormat, and caches each result by its relative path. A cached
 * object is returned only when its runtime type equals the requested type exactly. A first miss
 * deserializes the asset, unloads it and caches the result, even when that result is null. PreLoad
 * fills the same cache from a caller's asset, replacing any entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 数据管理器：用来管理所有游戏内的数据读取、缓存
/// </summary>
public class DataManager
{
    /// <summary>
    /// 数据文件格式
    /// </summary>
    public enum FileFormat
    {
        Json,   //文本格式
        Bson,   //Json格式的二进制数据
        Binary, //自定义二进制数据
    }

    /// <summary>
    /// 配置文件在Resources目录下的根路径
    /// </summary>
    public const string BaseDirectory = "Data";
    /// <summary>
    /// 当前打包时选择的FileFormat
    /// </summary>
    public DataManager.FileFormat fileFormat = FileFormat.Json;

    /// <summary>
    /// Used only for JSON loads, so enum fields can be written as names; the BSON path does not get
    /// it.
    /// </summary>
    private StringEnumConverter stringEnumConverter = new StringEnumConverter();
    private Dictionary<string, object> dataDictionary = new Dictionary<string, object>();

    /// <summary>
    /// 获取DataManager的单例
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    /// <summary>
    /// Its static constructor runs on first access to Instance, so the manager is created lazily
    /// and once.
    /// </summary>
    private class Nested
    {

        //静态构造函数确保生成单例
        static Nested()
        {
            instance = new DataManager();
        }

        internal static readonly DataManager instance;
    }

    /// <summary>
    /// 加载指定类型的数据
    /// </summary>
    /// <returns>加载的数据</returns>
    /// <param name="path">相对于Data目录的相对路径</param>
    public object Load(string path, Type type)
    {
        // A failed load is cached as null, so a missing file is reported only on the first
        // request.
        if (dataDictionary.ContainsKey(path))
        {
            var loadedData = dataDictionary[path];
            if (loadedData == null)
            {
                return null;
            }

            var loadedType = loadedData.GetType();
            // The match is exact: data cached as Weapon and then requested as Item returns null
            // with an error, despite the inheritance.
            if (loadedType != type)
            {
                Debug.LogErrorFormat("Type not match, loaded={0}, expected={1}", loadedData.GetType(), type);
                return null;
            }

            return loadedData;
        }

        var data = LoadData(path, type);
        dataDictionary.Add(path, data);
        return data;
    }

    public T Load<T>(string path)
    {
        // Throws when T is a value type and the load yields null.
        return (T)Load(path, typeof(T));
    }

    object LoadData(string path, Type type)
    {
        return LoadFromResources(path, type);
    }

    private object LoadFromResources(string path, Type type)
    {
        // For path "Items" this gives "Data/Items", a Resources path without extension.
        var fullPath = string.Format("{0}/{1}", BaseDirectory, path);
        var textAsset = Resources.Load<TextAsset>(fullPath);
        if (textAsset == null)
        {
            Debug.LogErrorFormat("File {0} is not found.", fullPath);
            return null;
        }

        object result = Deserialize(textAsset, type);
        // The text asset is released after deserializing, since only the object is cached.
        Resources.UnloadAsset(textAsset);

        return result;
    }

    /// <summary>
    /// 预加载数据
    /// </summary>
    /// <remarks>
    /// 适合AssetBundleBrowser流程使用
    /// </remarks>
    public void PreLoad(string path, Type type, TextAsset asset)
    {
        object result = Deserialize(asset, type);
        if (dataDictionary.ContainsKey(path))
        {
            Debug.LogWarningFormat("Replace data {0}", path);
        }

        dataDictionary[path] = result;
    }

    private object Deserialize(TextAsset asset, Type type)
    {
        object result = null;
        if (fileFormat == FileFormat.Json)
        {
            var jsonStr = asset.text;
            result = JsonConvert.DeserializeObject(jsonStr, type, stringEnumConverter);
        }
        else if (fileFormat == FileFormat.Bson)
        {
            using (MemoryStream ms = new MemoryStream(asset.bytes))
            {
                using (BsonReader reader = new BsonReader(ms))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    result = serializer.Deserialize(reader, type);
                }
            }
        }
        else
        {
            // Binary falls through to this exception.
            throw new ApplicationException("Unsupported FileFormat");
        }

        return result;
    }
}
