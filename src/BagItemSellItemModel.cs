/*
 * Holds the display data for one item in a sell view as bindable properties. Each setter passes
 * its backing field and property name to SetProperty so bound views can track changes. Values
 * arrive either one property at a time or in bulk through SetGameBagItemInfo, which copies them
 * from an IBagItemCollect source.
 */
using Gravity.DataBinding;
using Gravity.DravoRo;

public class BagItemSellItemModel : BindableObject
{
	public BagItemSellItemModel()
	{
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			SetProperty(ref name, value, "Name");
		}
	}

	public string Desc
	{
		get
		{
			return desc;
		}
		set
		{
			SetProperty(ref desc, value, "Desc");
		}
	}

	public string BagDesc
	{
		get
		{
			return bagDesc;
		}
		set
		{
			SetProperty(ref bagDesc, value, "BagDesc");
		}
	}

	public int Count
	{
		get
		{
			return count;
		}

		set
		{
			SetProperty(ref count, value, "Count");
		}
	}

	public string GradeIconName
	{
		get
		{
			return gradeIconName;
		}
		set
		{
			SetProperty(ref gradeIconName, value, "GradeIconName");
		}
	}

	public bool IsUseGradeIcon
	{
		get
		{
			return isUseGradeIcon;
		}
		set
		{
			SetProperty(ref isUseGradeIcon, value, "IsUseGradeIcon");
		}
	}

	public string FrameBgName
	{
		get
		{
			return frameBgName;
		}
		set
		{
			SetProperty(ref frameBgName, value, "FrameBgName");
		}
	}

	public string IconBgName
	{
		get
		{
			return iconBgName;
		}
		set
		{
			SetProperty(ref iconBgName, value, "IconBgName");
		}
	}

	public string IconName
	{
		get
		{
			return iconName;
		}

		set
		{
			SetProperty(ref iconName, value, "IconName");
		}
	}

	public int SellPrices
	{
		get
		{
			return sellPrices;
		}
		set
		{
			SetProperty(ref sellPrices, value, "SellPrices");
		}
	}

    /// <summary>
    /// Copies eight values through the property setters, so each one goes through SetProperty just
    /// as a single assignment would. FrameBgName and SellPrices are not taken from the source and
    /// keep whatever they held before, so callers must set those separately.
    /// </summary>
    public void SetGameBagItemInfo( IBagItemCollect other )
    {
        Name = other.Name;
        Desc = other.Desc;
        Count = other.Count;
        GradeIconName = other.GradeIconName;
        IsUseGradeIcon = other.IsUseGradeIcon;
        IconBgName = other.IconBgName;
        IconName = other.IconName;
        BagDesc = other.BagDesc;
    }

	private string name;
	private string desc;
	private string bagDesc;
	private int count;
	private string gradeIconName;
	private bool isUseGradeIcon;
	private string frameBgName;
	private string iconBgName;
	private string iconName;
	private int sellPrices;
}
