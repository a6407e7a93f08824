/*
 * Shows the round result and moves on by itself. Enter reads the round winner from MatchManager
 * and shows the win, loss or draw panel. Update counts five seconds and then calls NextRound,
 * which moves the match on when this game is single player or the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultsDialog : DialogController
{
    public GameObject Win;
    public GameObject Lose;
    public GameObject Draw;

    public Text winText;
    public Text loseText;
    public Text drawText;

    float counter = 0;

    public override void Enter()
    {
        base.Enter();

        winText.text = Translator.Instance.Token("battle_you_won");
        loseText.text = Translator.Instance.Token("battle_you_lost");
        drawText.text = Translator.Instance.Token("battle_you_tied");

        counter = 0;

        // Winner 1 shows the win panel and 2 the loss panel; any other value shows the draw panel.
        if (MatchManager.Instance.GetRoundWinner() == 1)
        {
            Win.SetActive(true);
            Lose.SetActive(false);
            Draw.SetActive(false);
        }
        else if (MatchManager.Instance.GetRoundWinner() == 2)
        {
            Win.SetActive(false);
            Lose.SetActive(true);
            Draw.SetActive(false);
        }
        else
        {
            Win.SetActive(false);
            Lose.SetActive(false);
            Draw.SetActive(true);
        }

        Entered();
    }

    void Update()
    {
        // The guard means NextRound runs only once, on the frame the counter first reaches 5,
        // until Enter resets it.
        if (counter < 5)
        {
            counter += Time.deltaTime;

            if (counter >= 5)
            {
                NextRound();
            }
        }
    }

    public void NextRound()
    {
        // Only a single-player game or the server changes state here; otherwise this does nothing.
        // A finished match goes to GAMETYPE and an unfinished one to LAUNCH.
        if (!NetworkConnectionManager.Instance.IsMultiplayer() || NetworkConnectionManager.Instance.IsServer())
        {
            if (MatchManager.Instance.MatchIsOver())
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.GAMETYPE, 0);
            }
            else
            {
                GameStateManager.Instance.SwitchToState(BaseState.StateType.LAUNCH, 0);
            }
        }
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
}
