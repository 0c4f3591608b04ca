/*
 * Adapts a Friend for a friend-list view. Most values are read straight from the wrapped object,
 * and its property-change callbacks are turned into notifications under this model's own property
 * names. Rank, EditorFriend and InviteCommand are stored on the model itself, and CompareTo orders
 * friends by ladder score, highest first.
 */
using Gravity.DravoRo;
using Gravity.DataBinding;
using System;
using UnityEngine;

public class FriendItemModel : BindableObject, IComparable
{
	public FriendItemModel(Friend friend)
	{
		this.nestFriend = friend;
		// This subscription keeps bound views current. NestFriend_PropertyChanged maps Icon to
		// PlayerIcon and LadderScore to Score, and forwards UserName, PlayerLevel and LadderGroup
		// under the same names.
		this.nestFriend.PropertyChanged += this.NestFriend_PropertyChanged;
		this.DeleteCommand = new RelayCommand(new Action(this.DeleteAction), null);
		this.PresentedHeartCommand = new RelayCommand(new Action(this.PresentedHeartAction), null);
	}

	public bool EditorFriend
	{
		get
		{
			return this.editorFriend;
		}
		set
		{
			base.SetProperty<bool>(ref this.editorFriend, value, "EditorFriend");
		}
	}

	public string UserID
	{
		get
		{
			return this.nestFriend.UserID;
		}
	}

	public string UserName
	{
		get
		{
			// When the ID and the name are equal, the name is shown with a fixed prefix in front
			// of it.
			if (this.nestFriend.UserID == this.nestFriend.UserName)
			{
				return "游客" + this.nestFriend.UserName;
			}
			return this.nestFriend.UserName;
		}
	}

    public int Rank
    {
        get
        {
            return this.rank;
        }
        set
        {
            base.SetProperty<int>(ref this.rank, value, "Rank");
        }
    }

	public string LadderGroup
	{
		get
		{
			// Looks up the ladder group's data on every read and returns its Name.
			return GameDataSet.Instance.GetLadderGroupData(this.nestFriend.LadderGroup).Name;
		}
	}

	public int PlayerLevel
	{
		get
		{
			return this.nestFriend.PlayerLevel;
		}
	}

	public long Score
	{
		get
		{
			return this.nestFriend.LadderScore;
		}
	}

	public string PlayerIcon
	{
		get
		{
			// A null or empty icon falls back to a fixed default icon name.
			if (string.IsNullOrEmpty(this.nestFriend.Icon))
			{
				return "Icon_juese_touxiang_1";
			}
			return this.nestFriend.Icon;
		}
	}

	public ICommand PresentedHeartCommand { get; private set; }

	public ICommand DeleteCommand { get; private set; }

	public ICommand InviteCommand
	{
		get
		{
			return this.inviteCommand;
		}
		set
		{
			base.SetProperty<ICommand>(ref this.inviteCommand, value, "InviteCommand");
		}
	}

    private void NestFriend_PropertyChanged(object obj, string propertyName)
    {
        if (propertyName == "UserName")
        {
            base.NotifyPropertyChanged("UserName");
        }
        else if (propertyName == "Icon")
        {
            base.NotifyPropertyChanged("PlayerIcon");
        }
        else if (propertyName == "LadderScore")
        {
            base.NotifyPropertyChanged("Score");
        }
        else if (propertyName == "PlayerLevel")
        {
            base.NotifyPropertyChanged("PlayerLevel");
        }
        else if (propertyName == "LadderGroup")
        {
            base.NotifyPropertyChanged("LadderGroup");
        }
        
    }

	private void DeleteAction()
	{
		if (ClientNetworkService.Instance != null)
		{
		}
	}

	private void PresentedHeartAction()
	{
		if (ClientNetworkService.Instance != null)
		{
		}
	}

	/// <summary>
	/// Sorts by Score in descending order: 300 against 200 gives -1, so the higher score sorts
	/// first. A null or non-FriendItemModel argument throws inside the try, and the catch rethrows
	/// it as a plain Exception that carries only the message.
	/// </summary>
	public int CompareTo(object obj)
	{
		int result;
		try
		{
			FriendItemModel friendItemModel = obj as FriendItemModel;
            if (this.Score > friendItemModel.Score)
            {
                result = -1;
            }
            else if (this.Score < friendItemModel.Score)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
		}
		catch (Exception ex)
		{
			throw new Exception(ex.Message);
		}
		return result;
	}

    private Friend nestFriend;

	private bool editorFriend;

	private ICommand inviteCommand;
    private int rank;
}
