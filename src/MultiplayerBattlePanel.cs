/*
 * One row in the host list. It shows the host's player name and blade details, connects to that
 * host when clicked, and reports the backing's height for stacking.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerBattlePanel : MonoBehaviour {

    [SerializeField]
    private Text playerNameText;

    [SerializeField]
    private Text playerDetailsText;

    [SerializeField]
    private RectTransform backingRect;

    NetworkConnectionManager.AvailableHost host;

    public NetworkConnectionManager.AvailableHost Host {
        get { return host; }
    }

    public void Init(string playerName, string playerBladeName, string playerLevel, NetworkConnectionManager.AvailableHost host, Transform container) {
        this.host = host;
        playerNameText.text = playerName.Replace("#", string.Empty);
        // Blade "storm" at level "5" reads "STORM • LEVEL 5"; '#' characters are stripped from the
        // player name only.
        playerDetailsText.text = (playerBladeName + " • LEVEL " + playerLevel).ToUpper();

        transform.localScale = Vector3.one;

        transform.localRotation = Quaternion.identity;

        // Passing false keeps the identity scale and rotation set just above as local values under
        // the container.
        transform.SetParent(container, false);
    }

    public void OnBattleClick() {
        NetworkConnectionManager.Instance.ConnectToServer(host);
    }

    public void Clear() {
        // Detaching first takes the row out of the container before the caller destroys it.
        transform.SetParent(null);
    }

    public float Height {
        get { return backingRect.sizeDelta.y; }
    }
}
