/*
 * Backs one pet gacha box in the UI, taking its prices and currency icons from the GachaboxConfig
 * of the box looked up by type. The two claim commands send open requests to the server service.
 * UpdateCountDown asks the server for the free-box countdown, and FormatCountDown turns a
 * countdown into IsFree and the CountDown text.
 */
using System;
using Gravity;
using Gravity.DataBinding;
using Gravity.DravoRo;

public class PetGachaboxModel : BindableObject
{
	public PetGachaboxModel( GachaboxType type )
	{
		var instance = GameDataSet.Instance;

		nestGachabox = instance.GetGachabox(type);
		nestConfig = nestGachabox.Config;

		ClaimCommnad = new RelayCommand( ClaimGachabox );
		ClaimMultipleCommand = new RelayCommand( ClaimMultipleGachabox );
	}

	#region Properties
	public int ClickGachaButton
	{
		get
		{
			return clickGachaButton;
		}
		set
		{
			SetProperty( ref clickGachaButton, value , "ClickGachaButton");
		}
	}

	public string CountDown
	{
		get
		{
			return countDown;
		}
		set
		{
			SetProperty( ref countDown, value, "CountDown" );
		}
	}

	public bool IsFree
	{
		get
		{
			return isFree;
		}
		set
		{
			if ( SetProperty( ref isFree, value, "IsFree" ) )
			{
			}
		}
	}

	public AnimatorTrigger OpenGachaboxEvent
	{
		get
		{
			return openGachaboxEvent;
		}
		set
		{
			SetProperty( ref openGachaboxEvent, value, "OpenGachaboxEvent" );
		}
	}

	public AnimatorTrigger IdleFxEvent
	{
		get
		{
			return idleFxEvent;
		}
		set
		{
			SetProperty( ref idleFxEvent, value, "IdleFxEvent" );
		}
	}

	public AnimatorTrigger OpenFxEvent
	{
		get
		{
			return openFxEvent;
		}
		set
		{
			SetProperty( ref openFxEvent, value, "OpenFxEvent" );
		}
	}

	public GachaboxType Type
	{
		get
		{
			return 	nestConfig.Type;
		}
	}

	public int OncePrice
	{
		get
		{
			return 	nestConfig.OncePrice.Price;
		}
	}

	public string OnceCurrencyIcon
	{
		get
		{
			return PlayerCharacter.ConvertMoneyTypeToIconName(nestConfig.OncePrice.Currency);
		}
	}

	public int MultiplePrice
	{
		get
		{
			return 	nestConfig.MultiplePrice.Price;
		}
	}

	public string MultipleCurrencyIcon
	{
		get
		{
			return PlayerCharacter.ConvertMoneyTypeToIconName(nestConfig.MultiplePrice.Currency);
		}
	}

	#endregion


	public ICommand ClaimCommnad { get; private set; }

	public ICommand ClaimMultipleCommand { get; private set; }

	public void UpdateCountDown()
	{
		// A box already marked free sends no countdown request.
		if ( isFree )
		{
			return;
		}
		ClientService.Instance.ServerService.GetFreeGachaboxCountdown( nestConfig.Type );
	}

	public void FormatCountDown( bool hasCountdown, TimeSpan remainTime )
	{
		// IsFree is set before the early return, so when the box becomes free the last CountDown
		// text is left as it was.
		IsFree = ! hasCountdown;
		if ( isFree )
				return;

		// Hours come from TotalHours, so they do not wrap at a day: 1 day 2 h 3 min 4 s gives
		// 26:03:04.
		CountDown = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)(remainTime).TotalHours, remainTime.Minutes, remainTime.Seconds);
	}

	private void ClaimGachabox()
	{
		PlayConfirmAudio ();
		// Bumping then resetting the counter leaves it at 0 while passing two changes through
		// SetProperty, giving bindings one pulse per tap. The multiple-open command below sends no
		// pulse.
		this.ClickGachaButton ++;
		this.ClickGachaButton = 0;
		ClientService.Instance.ServerService.OpenGachabox(nestConfig.Type);
	}

	private void ClaimMultipleGachabox()
	{
		PlayConfirmAudio ();
		ClientService.Instance.ServerService.OpenSequenceGachaBox(nestConfig.Type);
	}


	public void ResetState()
	{
	}

    private void PlayConfirmAudio()
    {
        if (GameAudioManager.GetInstance() != null)
        {
            GameAudioManager.GetInstance().PlaySingleAudio(AudioName.Confirm_Click);
        }
    }


	#region Private Field
	private Gachabox nestGachabox;
	private GachaboxConfig nestConfig;

	private int clickGachaButton;
	private string countDown;
	private bool isFree;

	/// <summary>
	/// The three triggers start as new instances rather than null.
	/// </summary>
	private AnimatorTrigger openGachaboxEvent = new AnimatorTrigger();
	private AnimatorTrigger idleFxEvent = new AnimatorTrigger();
	private AnimatorTrigger openFxEvent = new AnimatorTrigger();
	#endregion

}
