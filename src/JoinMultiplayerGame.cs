/*
 * Lists discovered multiplayer hosts as panels and lets the player join one or switch to hosting.
 * Open resets the counters, starts the client search and creates the panel list that Update needs.
 * Each frame, Update stacks the panels and hands off to the host view of chooseBladeDialog as soon
 * as a connection exists. Otherwise it matches the panels to the host list by IP address and port,
 * removing stale panels and adding new ones. Close destroys every panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class JoinMultiplayerGame : MonoBehaviour {

    [SerializeField]
    private Text headline;

    [SerializeField]
    private GameObject battlePanelPrefab;

    [SerializeField]
    private GameObject battlePanelContainer;

    [SerializeField]
    private ChooseBladeDialog chooseBladeDialog;

    [SerializeField]
    private RectTransform contentRect;

    [SerializeField]
    private GameObject searchPanel;

    private int lastBattleCount;
    /// <summary>
    /// Used only to log when the number of hosts changes.
    /// </summary>
    private int lastHostCount;

    private List<MultiplayerBattlePanel> mBattles;

    public void Open() {
        lastBattleCount = 0;
        lastHostCount = 0;
        gameObject.SetActive(true);

        StartClient();

        mBattles = new List<MultiplayerBattlePanel>();
    }

    public void Close() {
        if(mBattles != null) {
            MultiplayerBattlePanel panel = null;
            while(mBattles.Count > 0) {
                panel = mBattles[0];
                // Each panel is detached with Clear before being destroyed; taking index 0 until
                // the list is empty avoids index shifts.
                panel.Clear();
                mBattles.Remove(panel);
                Destroy(panel.gameObject);
            }
        }

        

        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update() {

        ArrangeBattlePanels();

        MultiplayerBattlePanel panel = null;

        // Once any connection is active, the lobby closes itself and skips matching hosts for this
        // frame.
        if(NetworkConnectionManager.Instance.GetNumberActiveConnections() > 0) {
            chooseBladeDialog.CloseJoinMultiplayer();
            chooseBladeDialog.ShowHostMultiplayer(true, false);
            return;
        }

        List<NetworkConnectionManager.AvailableHost> hosts = NetworkConnectionManager.Instance.GetAvailableHosts();
        if(hosts != null && lastHostCount != hosts.Count) {
            Debug.Log("HOST COUNT CHANGED TO: " + hosts.Count);
            lastHostCount = hosts.Count;
        }

        if(hosts == null || hosts.Count == 0) {
            while(mBattles.Count > 0) {
                Debug.Log("REMOVING BATTLE FROM LIST");
                panel = mBattles[0];
                panel.Clear();
                mBattles.Remove(panel);
                Destroy(panel.gameObject);
            }
        } else {
            for(int i = 0; i < mBattles.Count; i++) {
                bool foundIt = false;
                for(int h = 0; h < hosts.Count; h++) {
                    // A host and a panel match only when both IP address and port agree.
                    if(hosts[h].mIpAddr == mBattles[i].Host.mIpAddr && hosts[h].mPort == mBattles[i].Host.mPort) {

                        foundIt = true;
                        break;
                    }
                }

                if(!foundIt) {
                    panel = mBattles[i];
                    panel.Clear();
                    mBattles.Remove(panel);
                    Destroy(panel.gameObject);
                    // Stepping back revisits the slot the next panel shifted into: with A, B, C
                    // and B gone, C moves to index 1 and is checked next.
                    i--;
                }
            }
            for(int h = 0; h < hosts.Count; h++) {
                bool foundIt = false;
                for(int i = 0; i < mBattles.Count; i++) {

                    if(hosts[h].mIpAddr == mBattles[i].Host.mIpAddr && hosts[h].mPort == mBattles[i].Host.mPort) {

                        foundIt = true;
                        break;
                    }
                }

                if(!foundIt) {
                    // Hosts with no data, or with fewer than three comma parts, get no panel and
                    // are tried again on later frames.
                    if(hosts[h].mData == null) {
                        continue;
                    }
                    string[] separators = { "," };
                    string[] dataParts = hosts[h].mData.Split(separators, System.StringSplitOptions.None);
                    if(dataParts.Length < 3) {
                        continue;
                    }
                    panel = Instantiate(battlePanelPrefab).GetComponent<MultiplayerBattlePanel>();
                    // The first three parts become name, blade and level, so data "name,blade,7"
                    // gives those values, and any further parts are ignored.
                    panel.Init(dataParts[0], dataParts[1], dataParts[2], hosts[h], battlePanelContainer.transform);
                    mBattles.Add(panel);
                }
            }

        }
    }

    private void ArrangeBattlePanels() {
        if(mBattles == null) {
            return;
        }
        float spacing = 0;
        float totalHeight = 0;
        for(int i = 0; i < mBattles.Count; i++) {
            // Panels stack downward from 0 with no gap: two panels 100 high sit at 0 and -100,
            // leaving totalHeight at -200.
            mBattles[i].transform.localPosition = new Vector3(0, totalHeight, 0);
            totalHeight -= spacing;
            totalHeight -= mBattles[i].Height;
        }
        float searchHeight = totalHeight;
        if(mBattles.Count > 0) {
            // The search panel sits one panel height above the running total, at -100 in that
            // example, and the content height becomes 760 - 200 = 560.
            searchHeight += mBattles[0].Height + spacing;
        }
        searchPanel.transform.localPosition = new Vector3(searchPanel.transform.localPosition.x, searchHeight, 0);
        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, 760 + totalHeight);
    }

    public void StartClient() {
        NetworkConnectionManager.Instance.StartClient();
        NetworkConnectionManager.Instance.StartSearchingForServer();
    }

    public void StopClient() {
        NetworkConnectionManager.Instance.StopSearchingForServer();
        NetworkConnectionManager.Instance.Disconnect();
    }

    public void EnterCode() {
        DialogManager.Instance.Show("MultiplayerCodeDialog", null);
    }

    public void CreateGame() {
        // Search stops and the client disconnects before switching. The hand-off in Update skips
        // this and passes false rather than true as the second argument.
        StopClient();
        chooseBladeDialog.CloseJoinMultiplayer();
        chooseBladeDialog.ShowHostMultiplayer(true, true);
    }
}
