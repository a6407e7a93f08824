/*
 * Plays the title screen, the name dialog and the settings through GameStart.Play, using tap, wait
 * and look commands. The text from look lists the tappable objects in brackets and the fields as
 * Name: "value". Restart checks what was kept in the save. The last test points DataManager at a
 * port where nothing listens and drives the configuration call by hand, expecting the failure
 * value from its callback.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The title screen (J1), the player's name (J2), the settings (J15) and clearing the data (J18),
/// played from the start.
/// </summary>
public class TitleTests
{
    /// <summary>
    /// A game whose player has saved a name, back on the title screen after a restart.
    /// </summary>
    static GameStart Named()
    {
        GameStart game = new GameStart();
        // Saves whatever name was rolled, so after the restart the player counts as named and the
        // title shows settings.
        game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2");
        game.Restart();
        return game;
    }

    [Fact]
    public void FirstStartTapRollAndSaveKeepsTheNameShownAndEntersTheBladeRoom()
    {
        GameStart game = new GameStart();
        // A first run shows only the tap prompt, without a settings button.
        string title = game.Play("look");
        Assert.Contains("[TapScreen]", title);
        Assert.DoesNotContain("[SettingsButton]", title);

        // Each word is tapped twice to roll new words; with no back button, a first run leaves the
        // dialog only through saving.
        string dialog = game.Play("tap TapScreen", "wait 1", "tap FirstWord", "tap FirstWord", "tap SecondWord", "tap SecondWord", "wait 0.5", "look");
        Assert.DoesNotContain("[BackButton]", dialog);
        game.Play("tap SaveButton", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        // The name is read from the save and looked for in the dialog text taken before saving, so
        // the name shown is the name stored.
        string name = GameStart.Save.UserName;
        Assert.Contains("Text: \"" + name + "\"", dialog);
        game.Restart();
        Assert.Equal(name, GameStart.Save.UserName);
        Assert.Contains("[SettingsButton]", game.Play("look"));
    }

    [Fact]
    public void MusicTurnedOffInTheSettingsIsSavedAndStaysOffAfterARestart()
    {
        GameStart game = Named();
        game.Play("tap SettingsButton", "wait 1", "tap MusicButton", "tap CloseButton", "wait 1");
        Assert.False(GameStart.Save.MusicEnabled);
        // Turning music off must mute the music manager at once as well as change the saved
        // setting.
        Assert.True(MusicManager.Instance.Mute);

        game.Restart();
        Assert.True(MusicManager.Instance.Mute);
        Assert.Contains("MUSIC OFF", game.Play("tap SettingsButton", "wait 1", "look"));
    }

    [Fact]
    public void ClearedDataMakesTheNextStartAFirstRunAndCancelKeepsIt()
    {
        GameStart game = Named();
        // Cancel must leave the data untouched, as the restart checks.
        game.Play("tap SettingsButton", "wait 1", "tap ClearDataButton", "tap CancelButton", "tap CloseButton");
        game.Restart();
        Assert.True(GameStart.Save.HasUserName());

        game.Play("tap SettingsButton", "wait 1", "tap ClearDataButton", "tap ConfirmButton", "tap CloseButton", "wait 1");
        game.Restart();
        Assert.False(GameStart.Save.HasUserName());
        // After a confirmed clear the next start is a first run again: no settings button, and the
        // name words are offered.
        Assert.DoesNotContain("[SettingsButton]", game.Play("look"));
        Assert.Contains("[FirstWord]", game.Play("tap TapScreen", "wait 1", "look"));
    }

    [Fact]
    public void AConfigurationTheApiNeverGetsIsReportedAsFailed()
    {
        new GameStart();
        // The port is picked by the system and freed again, so the URL points at a loopback port
        // where nothing listens.
        TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        string savedURL = DataManager.BaseURL;
        DataManager.BaseURL = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
        closed.Stop();
        // Starts at 0, so -1 can only have come from the callback.
        int id = 0;
        try
        {
            // The coroutine is driven by hand: at each yielded WWW it sleeps in 10 ms steps until
            // keepWaiting turns false.
            IEnumerator call = DataManager.CreateConfiguration(GameStart.Save.GetBladeDescription(0), created => id = created);
            while (call.MoveNext())
                while (call.Current is WWW && ((WWW)call.Current).keepWaiting) Thread.Sleep(10);
        }
        finally
        {
            // Restored in finally so a failure leaves later tests on the usual URL.
            DataManager.BaseURL = savedURL;
        }
        Assert.Equal(-1, id);
    }
}
