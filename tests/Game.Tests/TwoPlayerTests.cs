/*
 * Plays multiplayer with this process as one side. The first test starts a second process from
 * Host.dll with its own save folder and port, sends it commands line by line through standard
 * input and reads its look output from standard output. It then plays a whole match and checks the
 * headlines and each save's wins, losses and draws. The other tests use a bare TCP listener as a
 * host that never answers, reopen a host's lounge to check the arena selection, and answer
 * discovery probes from bare UDP sockets to check that a game whose host stops answering leaves
 * the list.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Two players on this machine (J8): the host plays here through the start's player loop, the
/// joiner is a second process of the start with its own save and port, given its commands as the
/// match goes. Both take real time for each frame, as two instances that play together do.
/// </summary>
public class TwoPlayerTests
{
    [Fact]
    public void AJoinerByTheBattleCodeAndTheHostPlayOneMatchAndEachSaveKeepsItsOwnSide()
    {
        // The joiner's save: a named player past the guided battle.
        GameStart joinerSave = new GameStart();
        // Both tutorial flags are set before the first tap, so the menus skip the guided battle.
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        joinerSave.Play("tap TapScreen", "wait 1", "tap FirstWord", "tap SaveButton", "wait 2");
        // Read from the save because the name is rolled; the host's lounge must show it.
        string joinerName = GameStart.Save.UserName;

        // GameStart.Save now refers to this game's save, while the joiner's folder stays on disk
        // for the child process.
        GameStart host = new GameStart();
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        // A host's top at level 5 against one at level 1 makes short rounds.
        PlayerSaveDataManager.BladeSlot mine = GameStart.Save.GetBladeSlot(0);
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(mine.mTop.ObjectName, BladeManager.BladePartType.TOP, 375000);
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(mine.mMiddle.ObjectName, BladeManager.BladePartType.MIDDLE, 375000);
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(mine.mBottom.ObjectName, BladeManager.BladePartType.BOTTOM, 375000);
        host.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2");
        string hostName = GameStart.Save.UserName;
        // The names must differ so that each lounge's OpponentName shows which side it is.
        Assert.NotEqual(joinerName, hostName);
        // Frames take real time from here on, so this side keeps pace with the child process.
        PlayerLoop.realTime = true;
        NetworkConnectionManager.s_Port = FreePort();
        // The battle code is the four capital letters in the lounge's Code field.
        string code = Regex.Match(host.Play("tap Play", "tap TwoPlayers", "tap CreateGame", "wait 1", "look"), "Code: \"([A-Z]{4})\"").Groups[1].Value;

        StringBuilder output = new StringBuilder();
        // The child runs Host.dll from the test output folder on the joiner's data folder and
        // another free port.
        Process joiner = Process.Start(new ProcessStartInfo("dotnet", "Host.dll --data " + joinerSave.Folder + " --port " + FreePort())
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        });
        // Output lines arrive on another thread, so every append and read of output takes the same
        // lock.
        joiner.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
        joiner.BeginOutputReadLine();
        try
        {
            // The commands are queued on the child's input, and the child runs them at its own
            // pace.
            Send(joiner, "wait 1", "tap TapScreen", "wait 1", "tap Play", "tap TwoPlayers", "tap EnterCode", "wait 0.5",
                "tap CodeField", "type CodeField " + code, "tap EnterCodeButton", "wait 1", "look");
            // Both lounges show both players before the host starts the battle.
            string lounge = "", joinerLounge = "";
            // Up to 30 one-second host steps, stopping once the joiner's output shows the host's
            // name.
            for (int second = 0; second < 30 && !joinerLounge.Contains("OpponentName: \"" + hostName + "\""); second++)
            {
                lounge = host.Play("wait 1", "look");
                lock (output) joinerLounge = output.ToString();
            }
            Assert.Contains("OpponentName: \"" + hostName + "\"", joinerLounge);
            Assert.Contains("OpponentName: \"" + joinerName + "\"", lounge);
            Assert.Contains("[Battle]", lounge);

            host.Play("tap Battle");
            // Both sides get the same BattleTests.Turn commands each turn, up to 60 turns or until
            // the match is over.
            for (int turn = 0; turn < 60 && !BattleTests.MatchOver; turn++)
            {
                Send(joiner, BattleTests.Turn);
                host.Play(BattleTests.Turn);
            }
            Assert.True(BattleTests.MatchOver);
            Send(joiner, "wait 6", "look", "tap Continue", "wait 2", "quit");
            // The headline arrays below read the winner as null for a draw, 1 for the host and 2
            // for the joiner; for example, 2 gives DEFEAT here and VICTORY for the joiner.
            int? winner = MatchManager.Instance.GetMatchWinner();
            string results = host.Play("wait 6", "look");
            Assert.Contains("Headline: \"" + new[] { "DRAW", "VICTORY", "DEFEAT" }[winner ?? 0] + "\"", results);
            Assert.DoesNotContain("[Rematch]", results);
            host.Play("tap Continue", "wait 2");
            // The child quits after its queued commands; WaitForExit with no timeout then also
            // waits until its redirected output has been fully read.
            Assert.True(joiner.WaitForExit(60000));
            joiner.WaitForExit();
            string joinerLook = output.ToString();
            // Output holds every look the child made, so only the text from its last headline
            // onward is checked.
            joinerLook = joinerLook.Substring(joinerLook.LastIndexOf("Headline: "));
            Assert.StartsWith("Headline: \"" + new[] { "DRAW", "DEFEAT", "VICTORY" }[winner ?? 0] + "\"", joinerLook);

            // Each save keeps its own side: one win and one loss, or a draw on both.
            host.Restart();
            PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(0);
            // Tuples are (wins, losses, draws): a winner of 1 gives the host (1,0,0) and the
            // joiner (0,1,0), and a draw gives (0,0,1) to both.
            Assert.Equal((winner == 1 ? 1 : 0, winner == 2 ? 1 : 0, winner == null ? 1 : 0), (slot.mWins, slot.mLosses, slot.mDraws));
            // Restarting the joiner's game makes GameStart.Save refer to the joiner's save again.
            joinerSave.Restart();
            slot = GameStart.Save.GetBladeSlot(0);
            Assert.Equal((winner == 2 ? 1 : 0, winner == 1 ? 1 : 0, winner == null ? 1 : 0), (slot.mWins, slot.mLosses, slot.mDraws));
        }
        finally
        {
            // Kills the child if an assert failed before it quit.
            if (!joiner.HasExited) joiner.Kill();
            NetworkConnectionManager.Instance.Disconnect();
        }
    }

    [Fact]
    public void AJoinerWhoLeavesTheLoungeOrWhoseHostHasGoneIsBackInTheBladeRoom()
    {
        GameStart game = new GameStart();
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2");
        // A bare listener stands for a host that never answers.
        TcpListener host = new TcpListener(IPAddress.Loopback, 0);
        host.Start();
        int savedPort = NetworkConnectionManager.s_Port;
        // Only the code points at the listener, because s_Port is restored right after it is made.
        NetworkConnectionManager.s_Port = ((IPEndPoint)host.LocalEndpoint).Port;
        string code = NetworkConnectionManager.Instance.GetGameId();
        NetworkConnectionManager.s_Port = savedPort;
        string[] join = { "tap Play", "tap TwoPlayers", "tap EnterCode", "tap CodeField", "type CodeField " + code, "tap EnterCodeButton", "wait 1", "look" };
        try
        {
            Assert.Contains("[LeaveLounge]", game.Play(join));
            // Accepting the link lets this side read what the joiner sends before it leaves.
            Socket link = host.AcceptSocket();
            string room = game.Play("tap LeaveLounge", "wait 1", "look");
            Assert.Contains("[Play]", room);
            Assert.DoesNotContain("[LeaveLounge]", room);
            // The joiner's details came first, then the end of the link.
            link.ReceiveTimeout = 5000;
            // Reads until Receive returns 0, which marks the joiner closing its side; the 5 s
            // timeout makes a link that never closes throw instead of hanging.
            while (link.Receive(new byte[1024]) > 0) { }
            Assert.False(NetworkConnectionManager.Instance.IsMultiplayer());

            Assert.Contains("[LeaveLounge]", game.Play(join));
            // The second join is closed right after accepting, as a host that has gone.
            host.AcceptSocket().Close();
            string prompt = game.Play("wait 1", "look");
            // The failure prompt replaces the lounge, and closing it leads back to the blade room.
            Assert.Contains("Headline: \"CONNECTION FAILED\"", prompt);
            Assert.DoesNotContain("[LeaveLounge]", prompt);
            Assert.Contains("[Play]", game.Play("tap CloseErrorPrompt", "look"));
            Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        }
        finally
        {
            NetworkConnectionManager.Instance.Disconnect();
            host.Stop();
        }
    }

    [Fact]
    public void TheHostsLoungeOpenedAgainShowsEachArenasNameAfterItsRevealAndItsDotsMoveOneArena()
    {
        GameStart game = new GameStart();
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        GameStart.Save.UnlockArena(2);
        GameStart.Save.UnlockArena(3);
        // Arenas 2 and 3 are unlocked and 3 is current, so the lounge opens on the third arena.
        GameStart.Save.CurrentArena = 3;
        int savedPort = NetworkConnectionManager.s_Port;
        NetworkConnectionManager.s_Port = FreePort();
        try
        {
            string[] host = { "tap Play", "tap TwoPlayers", "tap CreateGame", "wait 1" };
            game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2");
            game.Play(host);
            // Leaving and opening the lounge again sets up the reopened lounge that is under test.
            game.Play("tap LeaveLounge", "wait 1");
            game.Play(host);
            // The names are laid out alike, each as wide as the last.
            string second = Regex.Match(game.Play("tap PrevArena", "wait 1", "look"), "Arena: \".*\"").Value;
            // After the one-second wait the headline is fully shown, with alpha at 1.
            Assert.Equal(1f, GameObject.Find("MultiplayerLounge").transform.Find("ArenaSelect/Headline").GetComponent<CanvasGroup>().alpha);
            // From the third arena, a tap left of its dot goes back to the second.
            Assert.Contains(second, game.Play("tap NextArena", "tap PageDots", "look"));
        }
        finally
        {
            NetworkConnectionManager.Instance.Disconnect();
            NetworkConnectionManager.s_Port = savedPort;
        }
    }

    [Fact]
    public void AFoundGameWhoseHostHasGoneLeavesTheListWhileAnotherStays()
    {
        GameStart game = new GameStart();
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        // Two bare discovery sockets stand for two hosts that answer each probe with a port and
        // their player's name, top and level.
        System.Collections.Generic.List<Socket> hosts = new System.Collections.Generic.List<Socket>();
        // Binds the first two free ports from 47800 to 47807 on loopback, the range this test
        // expects the search to probe.
        for (int port = 47800; port < 47808 && hosts.Count < 2; port++)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try { socket.Bind(new IPEndPoint(IPAddress.Loopback, port)); hosts.Add(socket); }
            catch (SocketException) { socket.Close(); }
        }
        // Answers only the first count hosts, draining every probe they have waiting. Each reply
        // is the port as 4 bytes from BitConverter followed by the UTF-8 text; Host0 answers with
        // port 50001 and Host1 with 50002.
        Action<int> answer = count =>
        {
            for (int i = 0; i < count; i++)
                while (hosts[i].Available > 0)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Loopback, 0);
                    // The probe is read into 16 bytes only to take it off the socket, and its
                    // content is not used.
                    hosts[i].ReceiveFrom(new byte[16], ref from);
                    byte[] name = Encoding.UTF8.GetBytes("Host" + i + ",STORM,1");
                    byte[] reply = new byte[4 + name.Length];
                    BitConverter.GetBytes(50001 + i).CopyTo(reply, 0);
                    name.CopyTo(reply, 4);
                    hosts[i].SendTo(reply, from);
                }
        };
        try
        {
            game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2", "tap Play", "tap TwoPlayers");
            // Four half-second steps with both hosts answering give the list time to show both
            // games.
            for (int step = 0; step < 4; step++) { game.Play("wait 0.5"); answer(2); }
            MultiplayerBattlePanel[] panels = GameObject.Find("JoinMultiplayerGame").GetComponentsInChildren<MultiplayerBattlePanel>();
            Assert.Equal(2, panels.Length);

            // Host1's panel, found by port 50002; from here on only Host0 answers.
            MultiplayerBattlePanel gone = Array.Find(panels, p => p.Host.mPort == 50002);
            for (int step = 0; step < 10; step++) { game.Play("wait 0.5"); answer(1); }
            // Compared with == because Unity's Object equality reports a destroyed object as null.
            Assert.True(gone == null);
            Assert.Contains("Host0", game.Play("look"));
            Assert.Single(GameObject.Find("JoinMultiplayerGame").GetComponentsInChildren<MultiplayerBattlePanel>());
        }
        finally
        {
            // The search is stopped before the sockets it probes are closed.
            NetworkConnectionManager.Instance.StopSearchingForServer();
            foreach (Socket socket in hosts) socket.Close();
        }
    }

    /// <summary>
    /// Writes each command as one line on the child's standard input.
    /// </summary>
    static void Send(Process process, params string[] commands)
    {
        foreach (string line in commands) process.StandardInput.WriteLine(line);
    }

    /// <summary>
    /// Binds port 0 so the system picks a free loopback port, then releases it for the caller to
    /// use.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
