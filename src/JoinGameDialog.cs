/*
 * Lobby screen for joining a game. Each frame it shows the local IP address and leaves for blade
 * choice once a connection exists. Otherwise it syncs one pooled button per discovered host, keeps
 * the join button visible only while a host is selected, and enables direct connect only for a
 * valid typed address. Buttons that go stale return to mUnusedGameDescs and are reused before any
 * new prefab is instantiated. Selection is kept by id through GameSelected, so at most one host is
 * selected at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class JoinGameDialog : DialogController
{
    /// <summary>
    /// Pairs a pooled host button with the host it shows, an id for click routing and its selection
    /// flag.
    /// </summary>
    public class GameDesc
    {
        public GameObject mGameObject;
        public NetworkConnectionManager.AvailableHost mHost;
        public int mId;
        public bool mSelected;

        public GameDesc(GameObject button)
        {
            mGameObject = button;
        }

        /// <summary>
        /// The click listener captures the id, so a press reports exactly this id to GameSelected.
        /// The button starts grey and unselected.
        /// </summary>
        public void SetGameDesc(int id, NetworkConnectionManager.AvailableHost host,ButtonDelegate buttonDelegate)
        {
            mId = id;
            mGameObject.GetComponentInChildren<Text>().text = host.mIpAddr + ":" + host.mPort.ToString();
            mHost = host;
            mGameObject.GetComponent<Image>().color = Color.gray;
            mGameObject.GetComponent<Button>().onClick.AddListener(() => buttonDelegate(id));
            mSelected = false;
        }

        /// <summary>
        /// Removes the click listener so that a reused button doesn't also fire its old id after
        /// SetGameDesc adds a new one.
        /// </summary>
        public void ClearDesc()
        {
            mGameObject.GetComponent<Button>().onClick.RemoveAllListeners();
        }
    }

    public Text IPAddress;
    public InputField HostIPField;

    public Button DirectConnectButton;

    public GameObject JoinGameButton;

    public GameObject GameList;

    GameObject mGameButtonPrefab;
    /// <summary>
    /// Buttons currently shown in GameList, at most one per host address and port pair.
    /// </summary>
    List<GameDesc> mGameDescs;
    /// <summary>
    /// Detached buttons kept for reuse.
    /// </summary>
    List<GameDesc> mUnusedGameDescs;
    /// <summary>
    /// Only ever increases, so a recycled button gets a fresh id and a late click for an old host
    /// matches nothing.
    /// </summary>
    int mNextId;


    public delegate void ButtonDelegate(int id);

    public JoinGameDialog()
    {
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mGameDescs = new List<GameDesc>();
        mUnusedGameDescs = new List<GameDesc>();

        mGameButtonPrefab = (GameObject)Resources.Load("UI/MultiplayerGameButton");

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Exited();
    }

    void Update()
    {
        Utility.s_StringBuilder.Length = 0;
        Utility.s_StringBuilder.Append("IP ADDRESS: ");
        Utility.s_StringBuilder.Append(NetworkConnectionManager.Instance.GetIPAddress());
        IPAddress.text = Utility.s_StringBuilder.ToString();
        if (NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0)
        {
            GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, 0);
            DialogManager.Instance.Hide("JoinGameDialog");
        }
        else
        {
            List<NetworkConnectionManager.AvailableHost> hosts = NetworkConnectionManager.Instance.GetAvailableHosts();
            if (hosts == null || hosts.Count == 0)
            {
                // Empties the shown list front to back, detaching each button and returning it to
                // the pool.
                while (mGameDescs.Count > 0)
                {
                    GameDesc desc = mGameDescs[0];
                    desc.mGameObject.transform.SetParent(null, false);
                    desc.ClearDesc();
                    mUnusedGameDescs.Add(desc);
                    mGameDescs.Remove(desc);
                }
            }
            else
            {               
                // Drops buttons whose host no longer appears. Each removal shifts later entries
                // down, so i is decremented to revisit the same index. For example, with shown
                // hosts A and B and found hosts B and C, A is pooled and B is then checked at
                // index 0.
                for (int i = 0; i < mGameDescs.Count; i++)
                {
                    bool found = false;
                    for (int j = 0; j < hosts.Count; j++)
                    {
                        if(hosts[j].mIpAddr == mGameDescs[i].mHost.mIpAddr && hosts[j].mPort == mGameDescs[i].mHost.mPort)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        GameDesc desc = mGameDescs[i];
                        desc.mGameObject.transform.parent = null;
                        desc.ClearDesc();
                        mUnusedGameDescs.Add(desc);
                        mGameDescs.Remove(desc);
                        --i;
                    }
                }

                // Adds a button for each found host that isn't shown yet. In the example above, C
                // takes the pooled button that A left.
                for (int i = 0; i < hosts.Count; i++)
                {
                    bool found = false;
                    for (int j = 0; j < mGameDescs.Count; j++)
                    {
                        if (hosts[i].mIpAddr == mGameDescs[j].mHost.mIpAddr && hosts[i].mPort == mGameDescs[j].mHost.mPort)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {                          
                        if(mUnusedGameDescs.Count == 0)
                        {                           
                            mUnusedGameDescs.Add(new GameDesc(GameObject.Instantiate(mGameButtonPrefab)));
                        }
                        GameDesc desc = mUnusedGameDescs[0];
                        mUnusedGameDescs.Remove(desc);
                        desc.SetGameDesc(mNextId++, hosts[i],new ButtonDelegate(GameSelected));
                        // The scale and rotation are reset and the button is parented without
                        // keeping its world position, so a fresh or reused button lays out in the
                        // list like the others.
                        desc.mGameObject.transform.localScale = Vector3.one;
                        desc.mGameObject.transform.localRotation = Quaternion.identity;
                        desc.mGameObject.transform.SetParent(GameList.transform, false);

                        mGameDescs.Add(desc);
                    }
                }
            }

            // Any selected button, of which GameSelected allows at most one, shows the join
            // button.
            bool anyGamesSelected = false;
            for(int i = 0; i < mGameDescs.Count; i++)
            {
                if(mGameDescs[i].mSelected)
                {
                    anyGamesSelected = true;
                }
            }

            if(anyGamesSelected)
            {
                JoinGameButton.SetActive(true);
            }
            else
            {
                JoinGameButton.SetActive(false);
            }

            if(NetworkConnectionManager.Instance.IsValidIPAddress(HostIPField.text))
            {
                DirectConnectButton.interactable = true;
            }
            else
            {
                DirectConnectButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// Connects to every selected host. Because GameSelected leaves at most one selected, this
    /// makes at most one connection.
    /// </summary>
    public void JoinGameButtonPressed()
    {
        for(int i = 0; i < mGameDescs.Count; i++)
        {
            if(mGameDescs[i].mSelected)
            {
                NetworkConnectionManager.Instance.ConnectToServer(mGameDescs[i].mHost);
            }
        }
    }

    public void BackButtonPressed()
    {
        NetworkConnectionManager.Instance.StopSearchingForServer();
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("JoinGameDialog");
        DialogManager.Instance.Show("GameTypeDialog");
    }

    public void DirectConnectPressed()
    {
        if (NetworkConnectionManager.Instance.IsValidIPAddress(HostIPField.text))
        {
            NetworkConnectionManager.Instance.ConnectToServer(HostIPField.text);
        }
    }

    /// <summary>
    /// Toggles the clicked id and clears all the others. Clicking a selected host therefore
    /// deselects it, leaving none selected. Selected buttons turn white and the rest turn grey.
    /// </summary>
    public void GameSelected(int id)
    {
        for (int i = 0; i < mGameDescs.Count; i++)
        {
            if (mGameDescs[i].mId == id)
            {
                mGameDescs[i].mSelected = !mGameDescs[i].mSelected;
            }
            else
            {
                mGameDescs[i].mSelected = false;
            }

            if(mGameDescs[i].mSelected)
            {
                mGameDescs[i].mGameObject.GetComponent<Image>().color = Color.white;
            }
            else
            {
                mGameDescs[i].mGameObject.GetComponent<Image>().color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Stops the server search and disconnects before swapping to the hosting dialog.
    /// </summary>
    public void CreateGame()
    {
        NetworkConnectionManager.Instance.StopSearchingForServer();
        NetworkConnectionManager.Instance.Disconnect();
        DialogManager.Instance.Hide("JoinGameDialog");
        DialogManager.Instance.Show("HostGameDialog");
    }
}
