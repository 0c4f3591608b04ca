/*
 * Defines TaskModel, a bindable description of the task shown for one KPI type, and TaskData,
 * which maps each KPI type to its TaskModel.
 */
using Gravity.DataBinding;
using System.Collections.Generic;
using UnityEngine;
using Gravity.DravoRo;
public class TaskModel
    : BindableObject
{
    private string taskName;
    [Bindable]
    public string TaskName
    {
        get { return taskName; }
        set { SetProperty(ref taskName, value); }
    }

    private string iconName;
    [Bindable]
    public string IconName
    {
        get { return iconName; }
        set { SetProperty(ref iconName, value); }
    }

    private KPIType dataType;
    [Bindable]
    internal KPIType DataType
    {
        get { return dataType; }
        set { SetProperty(ref dataType, value); }
    }
    private bool progressAccumulable;
    [Bindable]
    public bool ProgressAccumulable
    {
        get { return progressAccumulable; }
        set { SetProperty(ref progressAccumulable, value); }
    }
    private string taskDescription;
    [Bindable]
    public string TaskDescription
    {
        get { return taskDescription; }
        set { SetProperty(ref taskDescription, value); }
    }
    
    /// <summary>
    /// This field and the two below are plain fields, so unlike the properties above, changing them
    /// raises no binding notification.
    /// </summary>
    public string conditionFormater;

    public string extraCondtionFormater;
    public float extraConditionValue;
}
public class TaskData
{
    /// <summary>
    /// Holds at most one TaskModel per KPIType, since the type is the dictionary key.
    /// </summary>
    public Dictionary<KPIType, TaskModel> taskDictionary;
}
