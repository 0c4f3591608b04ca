/*
 * Keeps one persistent game-data model and rebuilds it from a saved baseline whenever the set of
 * registered modifiers changes. GetInstance finds or creates the manager and runs Init, which
 * applies default scales, snapshots the result as the baseline and starts the player and
 * game-state singletons. Refresh copies the baseline back into dataSource and then lets each
 * modifier change it in registration order, so modifier effects never pile up across refreshes.
 * The manual-refresh variants only edit the list and leave the data unchanged until Refresh runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDataManager : MonoBehaviour
{
    public GameDataType.StatisticData statisticData;
    public GameDataSourceModel dataSource;
    public GameTaskModel ladderGroupTaskModel;
    public Dictionary<Gravity.DravoRo.KPIType, GameTaskModel> taskModelDataDic;

    private List<IDataModifier> modifierList;

    private GameDataSourceModel clonedDataSource;

    internal string nextSceneName = string.Empty;

    /// <summary>
    /// Created together with the manager and exposed read-only through the property below.
    /// </summary>
    private ScreenManagerEx.StateMemento stateMementoSave = new ScreenManagerEx.StateMemento();
    public ScreenManagerEx.StateMemento StateMementtoSave
    {
        get
        {
            return this.stateMementoSave;
        }
    }

    #region Singleton

    private static GameDataManager instance;
    /// <summary>
    /// Creates a new object only when none is found; the manager found or created is initialised
    /// once, when it first becomes the instance.
    /// </summary>
    public static GameDataManager GetInstance()
    {
        if (instance == null)
        {
            instance = GameObject.FindObjectOfType<GameDataManager>();
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(GameDataManager).Name);
                instance = go.AddComponent<GameDataManager>();
            }
            instance.Init();
        }

        return instance;
    }

    #endregion Singleton

    #region MonoBehaviour

    void Awake()
    {
        // Keeps the manager, with its baseline and modifiers, alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    #endregion MonoBehaviour

    #region default modifier to do concret operation

    void Init()
    {
        // modifierList exists only after Init, so GetInstance must run before any modifier is
        // added or Refresh is called.
        modifierList = new List<IDataModifier>();
        if (this.dataSource == null)
        {
            this.dataSource = new GameDataSourceModel();
        }

        dataSource.SetDefaultScale();
        // The baseline is taken after default scaling, so every Refresh starts from scaled
        // defaults.
        SaveData();

        PlayerCharacter.Instance.InitInstance();

        GameStateManager.Instance.CreateInstance();

        statisticData = new GameDataType.StatisticData();
    }

    void Cleaner()
    {
        PlayerCharacter.Instance.ClearInstance();
        GameStateManager.Instance.CleanInstance();
    }

    #endregion default modifier to do concret operation

    public void AddModifier(IDataModifier modifier)
    {
        // A modifier already in the list is not added twice, but Refresh runs either way. Example:
        // with A then B registered, removing A and refreshing gives the baseline changed by B
        // alone.
        if (!modifierList.Contains(modifier))
        {
            modifierList.Add(modifier);
        }

        Refresh();
    }

    public void RemoveModifier(IDataModifier modifier)
    {
        if (modifierList.Contains(modifier))
        {
            modifierList.Remove(modifier);
        }

        Refresh();
    }

    public void AddModifierManualRefresh(IDataModifier modifier)
    {
        if (!modifierList.Contains(modifier))
        {
            modifierList.Add(modifier);
        }
    }

    public void RemoveModifierManualRefresh(IDataModifier modifier)
    {
        if (modifierList.Contains(modifier))
        {
            modifierList.Remove(modifier);
        }
    }

    public void Refresh()
    {
        LoadData();

        foreach (IDataModifier dm in modifierList)
        {
            dm.Modify(dataSource);
        }
    }

    void LoadData()
    {
        dataSource.CopyClone(clonedDataSource);
    }

    void SaveData()
    {
        clonedDataSource = this.dataSource.Clone();
    }
}
