/*
 * Binds the player's heart-refill countdown and three shop shortcuts to the UI, under the source
 * name in bindName. Start creates the commands, registers the binding source, subscribes to the
 * service's countdown reply and asks for the countdown once. After that, Update asks again once
 * per timer period while the player is recovering stamina. Each reply sets IsCountDown and, on
 * success, the player's formatted recovery time. The three commands differ only in which shop page
 * they select before pushing the shop screen.
 */
using Gravity.DravoRo;
using System;
using UnityEngine;
using Gravity.DataBinding;

public class PlayerViewModel : BindableMonoBehaviour
{
    public const string bindName = "PlayerViewModel";
    #region Binding Properties

    private bool isCountDown = false;
    public bool IsCountDown
    {
        get { return isCountDown; }
        set { this.SetProperty( ref isCountDown, value ); }
    }

    #endregion Binding Properties

    #region Command

    public ICommand AddGoldCommand
    {
        get;
        private set;
    }

    public ICommand AddDiamondCommand
    {
        get;
        private set;
    }

    public ICommand AddHeartCommand
    {
        get;
        private set;
    }

    #endregion Command

    private PlayerCharacter player;
    private Timer timer;

    #region MonoBehaviour Function

    private void Start()
    {
        player = PlayerCharacter.Instance;
        // This timer paces the repeated countdown requests made in Update.
        timer = new Timer( 1.0f, false );
        RegisterCommand();
        BindUtility.AddSource( this, bindName );

        // The handler is subscribed before the first request below, so the reply to that request
        // reaches OnReplyHeartRefillCountdownEvent.
        if ( ClientService.Instance != null )
        {
            ClientService.Instance.ReplyHeartRefillCountdownEvent += OnReplyHeartRefillCountdownEvent;
        }
        GetHeartRefillCountdown();
    }

    #region Update

    private void Update()
    {
        // While the player is not recovering stamina, the timer is not advanced and no request is
        // sent.
        if ( !player.StartRecoverStamina )
            return;
        timer.Update();
        if ( timer.IsEnd )
        {
            GetHeartRefillCountdown();
            timer.Reset();
        }
    }

    #endregion Update

    private void OnDestroy()
    {
        if ( ClientService.Instance != null )
        {
            // Unsubscribing stops the service from calling into this destroyed component.
            ClientService.Instance.ReplyHeartRefillCountdownEvent -= OnReplyHeartRefillCountdownEvent;
        }
        BindUtility.RemoveSource( this );
    }
    #endregion MonoBehaviour Function
    #region Private Function

    private void RegisterCommand()
    {
        AddGoldCommand = new RelayCommand( AddGold );
        AddDiamondCommand = new RelayCommand( AddDiamond );
        AddHeartCommand = new RelayCommand( AddHeart );
    }

    private void AddGold()
    {
        PlayConfirmAudio();
        // The page is set before the shop screen is pushed, so the shop opens on it. AddDiamond
        // and AddHeart differ only in this value.
        InstanceManager.Instance.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopGold;
        ScreenManagerEx.Instance.PushState( "ShopPanel" );
    }

    private void AddDiamond()
    {
        PlayConfirmAudio();
        InstanceManager.Instance.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopDiamond;
        ScreenManagerEx.Instance.PushState( "ShopPanel" );
    }

    private void AddHeart()
    {
        PlayConfirmAudio();
        InstanceManager.Instance.shopViewModel.PageType = ShopViewModel.ShopPageType.ShopHeart;
        ScreenManagerEx.Instance.PushState( "ShopPanel" );
    }

    private void GetHeartRefillCountdown()
    {
        // No request is sent when either the client service or its server service is absent.
        if ( ClientService.Instance != null && ClientService.Instance.ServerService != null )
        {
            ClientService.Instance.ServerService.GetHeartRefillCountdown();
        }
    }

    private void OnReplyHeartRefillCountdownEvent( bool result, TimeSpan timeSpan )
    {
        // A failed reply clears IsCountDown and leaves the previous RecoveryTimeStr as it was.
        IsCountDown = result;
        if ( result )
        {
            // Hours come from TotalHours cast to int, so spans past a day keep counting up. For
            // example, 1 day 2 h 5 m 9 s gives "26:05:09".
            PlayerCharacter.Instance.RecoveryTimeStr = string.Format( "{0:D2}:{1:D2}:{2:D2}", ( int ) timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds );
        }
    }

    private void PlayConfirmAudio()
    {
        if ( GameAudioManager.GetInstance() )
        {
            GameAudioManager.GetInstance().PlaySingleAudio( AudioName.Confirm_Click );
        }
    }

    private void PlayExitAudio()
    {
        if ( GameAudioManager.GetInstance() )
        {
            GameAudioManager.GetInstance().PlaySingleAudio( AudioName.Exit_Click );
        }
    }

    #endregion Private Function
}
