/*
 * Bindable read-only proxy over an ItemEffectModel, so views can bind to an effect's timer,
 * countdown and icon state while the effect behind them changes. Change notifications from the
 * current model are forwarded under the same property names. A null source becomes an empty
 * placeholder model, and ValidSource then turns false.
 */
using Gravity.DataBinding;
using UnityEngine;
using Gravity.DravoRo;

public class ItemEffectModelWrapper : BindableObject
{
	ItemEffectModel sourceModel;
	
	bool isDummySource;
	
	public ItemEffectModelWrapper(ItemEffectModel source)
	{
		ReplaceSource(source);
	}
	
	public bool ValidSource
	{
		get
		{
			return !isDummySource;
		}
	}
	
	public ItemEffectModel SourceModel
	{
		get
		{
			return sourceModel;
		}
	}
        
    public  AnimatorTrigger HintAnimation 
    { 
        get { return sourceModel.HintAnimation; } 
    }

    public Color DownCountColor
    { 
        get { return sourceModel.DownCountColor;}
    }
        	
    public  RectTransform IconPosition
    { 
		get { return sourceModel.IconPosition; }
	}

    public bool DisableIconView 
    { 
		get { return sourceModel.DisableIconView; }
    }

    public string IconName
    {
        get { return sourceModel.IconName; }
    }

    public float EffectDuration
    {
        get { return sourceModel.EffectDuration; }
    }

    public bool IsTimeEnd
    {
        get { return sourceModel.IsTimeEnd; }
    }

    public float CurrentTimer
    {
        get { return sourceModel.CurrentTimer; }
    }

    /// <summary>
    /// Values derived by the model, exposed for countdown displays.
    /// </summary>
    public float DownCountRatio 
    { 
        get { return sourceModel.DownCountRatio; }
    }

    public int DownCount 
    {
        get { return sourceModel.DownCount; }
    }

    public bool DisplayCount
    {
        get { return sourceModel.DisplayCount; }
    }

	void NotifyPropertyChanged(object arg1, string arg2) {
		NotifyPropertyChanged(arg2);
	}
	
	/// <summary>
	/// Detaches from the previous model first so only the current one drives notifications, then
	/// refreshes every binding, since all getters now read another model.
	/// </summary>
	public void ReplaceSource(ItemEffectModel source)
	{
		if(sourceModel != null)
		{
			sourceModel.PropertyChanged -= NotifyPropertyChanged;
		}
		sourceModel = source;
		if(sourceModel == null)
		{
			isDummySource = true;
			sourceModel = new ItemEffectModel();
		}
		else
		{
			isDummySource = false;
		}
		if(sourceModel != null)
		{
			sourceModel.PropertyChanged += NotifyPropertyChanged;
		}
		NotifyAllPropertiesChanged();
	}
}
