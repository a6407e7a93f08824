/*
 * Runs the pre-battle lounge for a two-player network match, on either the hosting side or the
 * joining side. Open fills the local panel from the current blade selection, shows the waiting
 * state and registers a handler for message 1300, which carries player info. Close undoes this and
 * raises "close", plus "cancel" when a client lost its host. SetIsHosting picks the role: the host
 * starts a server and broadcasts, while the client sends its player info at once. Update polls the
 * connection count each frame, and the create-blade message goes out once, from Battle on the host
 * or from Update on the client.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerLounge : MonoBehaviour
{
	/// <summary>
	/// Created lazily by the Dispatch property.
	/// </summary>
	private EventDispatcher _dispatch = null;
	[SerializeField]
	private HexGrid hexGrid;
	[SerializeField]
	private MultiplayerLoungePanel playerPanel;
	[SerializeField]
	private MultiplayerLoungePanel opponentPanel;
	[SerializeField]
	private ChooseBladeDialog chooseBladeDialog;

	[SerializeField]
	private GameObject awaitingOpponentPanel;
	[SerializeField]
	private GameObject awaitingHostPanel;

	[SerializeField]
	private MultiplayerLoungeArenaSelect arenaSelect;
	[SerializeField]
	private PageDotsController pageDots;

	[SerializeField]
	private GameObject wifiErrorPanel;

	[SerializeField]
	private GameObject vsPanel;

	[SerializeField]
	private GameObject battleButton;

	[SerializeField]
	private GameObject battleCodePanel;

	public Text IPAddress;

	[SerializeField]
	private Text battleCodeText;

	private bool _isOpen = false;

	/// <summary>
	/// mIsHosting picks the Update branch; mBladeSent and mPlayerInfoSent make the create-blade and
	/// player-info messages go out once each until they are reset.
	/// </summary>
	private bool mIsHosting = false;
	private bool mBladeSent = false;
	private bool mPlayerInfoSent = false;

	/// <summary>
	/// Set when a client loses its connection, so that Close raises "cancel" after "close".
	/// </summary>
	private bool hostCancelled = false;

	/// <summary>
	/// Holds only the unlocked arenas, rebuilt by SetupArenas on each Open.
	/// </summary>
	private ArenaDesc[] mArenaDescs;
	/// <summary>
	/// Holds the selected arena's Id, not an array position; ArenaIndex maps it back to a position.
	/// </summary>
	private int mCurrentArena;

	public void Open()
	{
		arenaSelect.gameObject.SetActive(false);

		mCurrentArena = PlayerSaveDataManager.Instance.CurrentArena;

		SetupArenas();

		// ArenaIndex reads mArenaDescs, so SetupArenas must run before this.
		pageDots.ActivateDot(ArenaIndex);

		pageDots.Dispatch.AddEventListener("next", NextArena);
		pageDots.Dispatch.AddEventListener("prev", PrevArena);

		// mIsHosting is true here only if SetIsHosting(true) ran before Open.
		if(mIsHosting)
		{
			arenaSelect.Init(mArenaDescs[ArenaIndex]);
		}

		hostCancelled = false;

		awaitingOpponentPanel.SetActive(true);
		awaitingHostPanel.SetActive(false);
		vsPanel.SetActive(false);
		battleButton.SetActive(false);
		wifiErrorPanel.SetActive(false);

		// Assumes the current game state is a ChooseBladesState; the cast throws otherwise.
		ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

		playerPanel.SetPlayerDetails(PlayerSaveDataManager.Instance.UserName, chooseBlade.GetCurrentTop().PartName, 
			chooseBlade.GetCurrentTop().SpiritThumb, PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(chooseBlade.GetCurrentSlot()));
		
		BladePartId playerTopPart = chooseBlade.GetCurrentTop().GetBladePartId();
		BladePartId playerMiddlePart = chooseBlade.GetCurrentMiddle().GetBladePartId();
		BladePartId playerBottomPart = chooseBlade.GetCurrentBottom().GetBladePartId();

		playerPanel.BuildBlade(playerTopPart, playerMiddlePart, playerBottomPart);
		playerPanel.Open();

		// The opponent panel starts dimmed and empty until message 1300 arrives.
		opponentPanel.Active = false;
		opponentPanel.Open();

		this.gameObject.SetActive(true);
		hexGrid.Reset();
		_isOpen = true;

		battleCodeText.text = NetworkConnectionManager.Instance.GetGameId().ToUpper();
		// Turning the panel off and then on makes Unity run its components' OnDisable and OnEnable
		// again.
		battleCodePanel.SetActive(false);
		battleCodePanel.SetActive(true);

		// Registered here and unregistered in Close, so opponent info is handled only while the
		// lounge is open.
		NetworkMessageManager.Instance.RegisterMessageHandler(1300, new PlayerInfoMessage(), OpponentJoinedNetwork, null);
	}

	public void Close()
    {
		NetworkMessageManager.Instance.UnregisterMessageHandler(1300);

		mPlayerInfoSent = false;

		mBladeSent = false;
		mIsHosting = false;
		playerPanel.Close();
		opponentPanel.Close();

		pageDots.Dispatch.RemoveEventListener("next", NextArena);
		pageDots.Dispatch.RemoveEventListener("prev", PrevArena);

		_isOpen = false;
		this.gameObject.SetActive(false);


		// Raised after the lounge is hidden and its state is reset, so listeners see a closed
		// lounge.
		Dispatch.DispatchEvent("close");
		if(hostCancelled)
		{
			Dispatch.DispatchEvent("cancel");
		}
	}

	public EventDispatcher Dispatch
	{
		get
		{
			if(_dispatch == null)
				_dispatch = new EventDispatcher();
			return _dispatch;
		}
	}

	public bool IsOpen
	{
		get
		{
			return _isOpen;
		}
	}

    /// <summary>
    /// Each side sends its own blade id, 0 from the server and 1 from the client (see
    /// SendPlayerInfo), so this check accepts only messages carrying the other side's id.
    /// </summary>
    public void OpponentJoinedNetwork(NetworkMessageBase message)
    {
        PlayerInfoMessage playerMessage = (PlayerInfoMessage)message;

        if((NetworkConnectionManager.Instance.IsClient() && playerMessage.mBladeId == 0) ||
            (NetworkConnectionManager.Instance.IsServer() && playerMessage.mBladeId == 1))
        {
            vsPanel.SetActive(true);

            awaitingOpponentPanel.SetActive(false);
            battleCodePanel.SetActive(false);

            opponentPanel.Close();
            opponentPanel.Active = true;

            BladeLayer topPart = BladeManager.Instance.GetBladeTop(playerMessage.mTopId);

            opponentPanel.SetPlayerDetails(playerMessage.mPlayerName, topPart.PartName, topPart.SpiritThumb, 
                                                    playerMessage.mTopLevel);
            opponentPanel.BuildBlade(playerMessage.mTopId, playerMessage.mMiddleId, playerMessage.mBottomId);
            opponentPanel.Open();

            // The server replies with its own info if it has not sent it yet, so the client can
            // fill its opponent panel; the server also gets the battle button, while the client
            // waits for the host.
            if (NetworkConnectionManager.Instance.IsServer())
            {
                if(!mPlayerInfoSent)
                    SendPlayerInfo();

                battleButton.SetActive(true);
            }

            else
            {
                awaitingHostPanel.SetActive(true);
            }
        }
    }

	void Update ()
	{
		if(mIsHosting)
		{
			// Host side: once info has been exchanged and the opponent drops, it clears the blades
			// and returns to waiting for a new opponent.
			if(NetworkConnectionManager.Instance.GetNumberActiveConnections() < 1 && mPlayerInfoSent)
			{
				mPlayerInfoSent = false;
                mBladeSent = false;
                BladeManager.Instance.ClearBlades();

                opponentPanel.Close();
                opponentPanel.Active = false;
                opponentPanel.Open();

                vsPanel.SetActive(false);

                awaitingOpponentPanel.SetActive(true);

                battleButton.SetActive(false);
			}
		}
		else
		{
			// Client side: having no connection means the host is gone, so it disconnects and
			// flags the cancel for Close.
			if(NetworkConnectionManager.Instance.GetNumberActiveConnections() < 1)
			{
				NetworkConnectionManager.Instance.Disconnect();
				hostCancelled = true;
				chooseBladeDialog.ShowHostMultiplayer(false, false);
			}

			// A remote blade appearing means the host has started the battle, and the client
			// answers with its own blade once.
			if(BladeManager.Instance.GetRemoteBlade() != null)
			{
				if(!mBladeSent)
				{
					mBladeSent = true;

					CreateBlade();
				}
			}
		}
	}

	/// <summary>
	/// Returns the position of mCurrentArena in mArenaDescs, taking the last match; if no Id
	/// matches, it falls back to 0.
	/// </summary>
	private int ArenaIndex
	{
		get
		{
			int index = 0;
			for(int i = 0; i < mArenaDescs.Length; i++)
			{
				if(mCurrentArena == mArenaDescs[i].Id)
				{
					index = i;
				}
			}

			return index;
		}
	}

	public void NextArena()
	{
		if(arenaSelect.Enabled)
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena", 0, true);
		else
			return;

		// Wraps around: with 3 arenas at index 2, 2 + 1 >= 3, so the first arena is chosen.
		if(ArenaIndex + 1 >= mArenaDescs.Length)
		{
			mCurrentArena = mArenaDescs[0].Id;
		}
		else
		{
			mCurrentArena = mArenaDescs[ArenaIndex + 1].Id;
		}

		arenaSelect.UpdateArena(mArenaDescs[ArenaIndex]);

		pageDots.ActivateDot(ArenaIndex);
	}

	public void PrevArena()
	{
		if(arenaSelect.Enabled)
			AudioManager.Instance.PlayCue("Audio/Cues/SinglePlayer_ChangeArena", 0, true);
		else
			return;

		// Wraps the other way: from index 0, the last arena is chosen.
		if(ArenaIndex - 1 < 0)
		{
			mCurrentArena = mArenaDescs[mArenaDescs.Length - 1].Id;
		}
		else
		{
			mCurrentArena = mArenaDescs[ArenaIndex - 1].Id;
		}

		arenaSelect.UpdateArena(mArenaDescs[ArenaIndex]);

		pageDots.ActivateDot(ArenaIndex);
	}

	/// <summary>
	/// Makes two passes over all arenas: the first counts the unlocked ones to size the array, and
	/// the second fills it in the same order.
	/// </summary>
	private void SetupArenas()
	{
		ArenaDesc[] allArenas = ArenaManager.Instance.GetArenaDescs();
		
		int numValidArenas = 0;
		for(int i = 0; i < allArenas.Length; i++)
		{
			if(PlayerSaveDataManager.Instance.IsArenaUnlocked(allArenas[i].Id))
			{
				numValidArenas++;
			}
		}
		
		mArenaDescs = new ArenaDesc[numValidArenas];
		
		numValidArenas = 0;
		for(int i = 0; i < allArenas.Length; i++)
		{
			if(PlayerSaveDataManager.Instance.IsArenaUnlocked(allArenas[i].Id))
			{
				mArenaDescs[numValidArenas] = allArenas[i];
				numValidArenas++;
			}
		}
		
		pageDots.Init(mArenaDescs);

		// The arrows and page dots show only when there is more than one arena to move between.
		if(numValidArenas > 1)
		{
			arenaSelect.Enabled = true;
			pageDots.gameObject.SetActive(true);
		}
		else
		{
			arenaSelect.Enabled = false;
			pageDots.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Stops broadcasting and drops the connection before closing the lounge.
	/// </summary>
	public void OnBackClick()
	{
		NetworkConnectionManager.Instance.StopServerBroadcast();
		NetworkConnectionManager.Instance.Disconnect();
		Close();
	}

	public void Battle()
	{
		// Guarded so that repeated presses sync and send the create-blade message only once.
		if(!mBladeSent)
		{
			NetworkConnectionManager.Instance.StopServerBroadcast();
			NetworkConnectionManager.Instance.SyncPlayers();

			// Fixes the arena to the host's current choice before the blade is created.
			ArenaManager.Instance.SetCurrentArena(mArenaDescs[ArenaIndex].Id);

			CreateBlade();

			mBladeSent = true;
		}
	}

	public void SetIsHosting(bool hosting)
	{
		if(hosting)
		{
			ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

			NetworkConnectionManager.Instance.StartServer();
			// Broadcast payload is name, top name, level and the game mode number, separated by
			// commas; the list reads the first three.
			Utility.s_StringBuilder.Length = 0;
			Utility.s_StringBuilder.Append(PlayerSaveDataManager.Instance.UserName);
			Utility.s_StringBuilder.Append(",");
			Utility.s_StringBuilder.Append(chooseBlade.GetCurrentTop().PartName);
			Utility.s_StringBuilder.Append(",");
			Utility.s_StringBuilder.Append(PlayerSaveDataManager.Instance.GetBladeSlotTopPartLevel(chooseBlade.GetCurrentSlot()));
			Utility.s_StringBuilder.Append(",");
			Utility.s_StringBuilder.Append((int)(NetworkConnectionManager.GameMode.Multiplayer));
			NetworkConnectionManager.Instance.StartServerBroadcast(Utility.s_StringBuilder.ToString());
			
			mIsHosting = true;
		}
		else
		{
			mIsHosting = false;

			if(!mPlayerInfoSent)
				SendPlayerInfo();
		}

		// Cleared for both roles so that the next Battle or remote blade triggers a fresh send.
		mBladeSent = false;
	}

	private void CreateBlade()
	{
		ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

		// Filled by GetNames through ref; the level lookups below need them to be set.
		BladePartId topId = null;
		BladePartId middleId = null;
		BladePartId bottomId = null;
        MatchManager.Instance.SetLocalPlayerBladeSlot(chooseBlade.GetCurrentSlot());
		chooseBlade.GetNames(ref topId, ref middleId, ref bottomId);

		int topLevel = PlayerSaveDataManager.Instance.GetBladeTopLevel(topId.ObjectName);
		int middleLevel = PlayerSaveDataManager.Instance.GetBladeMiddleLevel(middleId.ObjectName);
		int bottomLevel = PlayerSaveDataManager.Instance.GetBladeBottomLevel(bottomId.ObjectName);

        // Nothing is sent outside multiplayer; the message's first argument is 0 from the server
        // and 1 from the client.
        if (NetworkConnectionManager.Instance.IsMultiplayer())
        {
            if (NetworkConnectionManager.Instance.IsServer())
            {
                NetworkMessageManager.Instance.SendMessage(NetworkMessageBase.MessageTypes.CREATE_BLADE, new CreateBladeMessage(0, topId, middleId, bottomId, topLevel, middleLevel, bottomLevel), true, 0);
            }
            else
            {
                NetworkMessageManager.Instance.SendMessage(NetworkMessageBase.MessageTypes.CREATE_BLADE, new CreateBladeMessage(1, topId, middleId, bottomId, topLevel, middleLevel, bottomLevel), true, 0);
            }
        }
	}

    private void SendPlayerInfo()
    {
        // The flag is set first, so callers that check mPlayerInfoSent do not send twice.
        mPlayerInfoSent = true;

		ChooseBlade chooseBlade = ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();

		BladePartId partTop = chooseBlade.GetCurrentTop().GetBladePartId();
		BladePartId partMiddle = chooseBlade.GetCurrentMiddle().GetBladePartId();
		BladePartId partBottom = chooseBlade.GetCurrentBottom().GetBladePartId();

		// 0 for the host and 1 for the client; OpponentJoinedNetwork relies on this to tell the
		// two sides apart.
		int bladeId = 0;
		if(NetworkConnectionManager.Instance.IsClient())
			bladeId = 1;

        PlayerInfoMessage playerInfo = new PlayerInfoMessage(PlayerSaveDataManager.Instance.UserName, bladeId, partTop, partMiddle, partBottom,
                                                    PlayerSaveDataManager.Instance.GetBladeTopLevel(partTop.ObjectName), 
                                                    PlayerSaveDataManager.Instance.GetBladeMiddleLevel(partMiddle.ObjectName), 
                                                    PlayerSaveDataManager.Instance.GetBladeBottomLevel(partBottom.ObjectName));
        NetworkMessageManager.Instance.SendMessage(1300, playerInfo, true, 0);
	}
}
