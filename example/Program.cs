// The start: Unity's part (scenes, frames, the user's input) and the network's part for the other players' machines.
// Reads one typed command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 0.05f;

    public static void Main()
    {
        Start();
        string line;
        // Reads until ReadLine gives null at the end of input; each result carries its own line
        // end, so an empty result prints nothing.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Run(line));
        }
    }

    /// <summary>
    /// StandIn.Reset clears all objects and registered scenes, so it comes first; the closing frame
    /// lets the loaded scripts run Start before any command.
    /// </summary>
    public static void Start()
    {
        StandIn.Reset();
        NetworkServer.Reset();
        Scenes.Build();
        SceneManager.LoadScene("StartMenu");
        StandIn.RunFrame(FrameTime);
    }

    // Runs one typed command, then a frame; returns what it prints.
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string output = "";
        switch (words[0])
        {
            // A case whose when test fails, such as click with no name or wait with an unreadable
            // number, falls to default and is reported as unknown.
            case "click" when words.Length > 1:
                output = Click(string.Join(" ", words.Skip(1)));
                break;
            case "type" when words.Length > 1:
                output = Type(words[1], string.Join(" ", words.Skip(2)));
                break;
            case "wait" when words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // The small margin keeps a float sum landing just under seconds from adding a
                // frame: wait 1 runs t = 0, 0.05 … 0.95, which is 20 frames, and the frame after
                // the switch makes 21.
                for (float t = 0; t < seconds - 0.001f; t += FrameTime) StandIn.RunFrame(FrameTime);
                break;
            case "show":
                output = Show();
                break;
            case "serve":
                NetworkManager.singleton.StartServer();
                break;
            case "join" when words.Length > 1:
                output = Join(string.Join(" ", words.Skip(1)));
                break;
            case "leave" when words.Length > 1:
                PlayerManager leaving = Player(words[1]);
                // Destroying the object calls its OnStopServer, which tells the lobby that this
                // netId left.
                if (leaving) NetworkServer.Destroy(leaving.gameObject);
                else output = "no player " + words[1] + "\n";
                break;
            case "as" when words.Length > 2:
                output = As(words[1], words[2], words.Skip(3).ToArray());
                break;
            default:
                output = "unknown command: " + line + "\n";
                break;
        }
        // Every command, unknown ones too, is followed by one frame, so Update and due coroutines
        // run before the next line is read.
        StandIn.RunFrame(FrameTime);
        return output;
    }

    static string Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>()
            .LastOrDefault(b => b.name == name || b.transform.childCount > 0 && b.transform.GetChild(0).GetComponent<Text>()?.text == name);
        if (button)
        {
            if (!button.interactable) return name + " is not usable now\n";
            button.onClick.Invoke();
            return "";
        }
        // Without a button, a scene object is clicked: the mouse is put at its position for
        // handlers that read it, then OnMouseDown is sent.
        GameObject target = Shown(name);
        if (!target) return "nothing called " + name + " here\n";
        Input.mousePosition = target.transform.position;
        target.SendMessage("OnMouseDown");
        return "";
    }

    // The object of that name nearest to the enabled camera: each camera stands over its own area.
    static GameObject Shown(string name)
    {
        UnityEngine.Camera camera = UnityEngine.Camera.allCameras.FirstOrDefault();
        // With no camera the origin is used; the Vector2 casts drop z, so only x and y distance
        // decides.
        Vector3 eye = camera ? camera.transform.position : Vector3.zero;
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name)
            .Select(t => t.gameObject).OrderBy(g => Vector3.Distance((Vector2)eye, (Vector2)g.transform.position)).FirstOrDefault();
    }

    static string Type(string name, string text)
    {
        InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().LastOrDefault(f => f.name == name);
        if (!field) return "no input field " + name + "\n";
        field.text = text;
        // onEndEdit is fired by hand, as when the user leaves the field, so handlers see the new
        // text.
        field.onEndEdit.Invoke(text);
        return "";
    }

    static string Show()
    {
        // One line per enabled, non-empty Text; line breaks become slashes, so "A\nB" shows as "A
        // / B", then its tint.
        string texts = string.Concat(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != "")
            .Select(t => t.text.Replace("\r\n", " / ").Replace("\n", " / ") + Tint(t) + "\n"));
        return texts + InView();
    }

    // The top card of each place that the enabled camera shows, top row first.
    static string InView()
    {
        UnityEngine.Camera camera = UnityEngine.Camera.allCameras.FirstOrDefault();
        if (!camera) return "";
        Vector3 eye = camera.transform.position;
        // Cards within 12 units across and 8 up or down of the camera count; positions rounding to
        // the same tenth form one pile, so (1.02, 3) and (0.98, 3) both fall at (1.0, 3.0), and
        // the lowest z is taken as the top.
        IEnumerable<string> cards = UnityEngine.Object.FindObjectsOfType<Selectable>()
            .Where(c => Math.Abs(c.transform.position.x - eye.x) < 12 && Math.Abs(c.transform.position.y - eye.y) < 8)
            .GroupBy(c => (Math.Round(c.transform.position.x, 1), Math.Round(c.transform.position.y, 1)))
            .Select(g => g.OrderBy(c => c.transform.position.z).First())
            .OrderByDescending(c => c.transform.position.y).ThenBy(c => c.transform.position.x)
            .Select(c => c.name + (c.faceUp ? "" : " (face down)"));
        return cards.Any() ? "In view: " + string.Join(", ", cards) + "\n" : "";
    }

    // A coloured background, as the lobby cards have, is said beside the text.
    static string Tint(Text text)
    {
        Image back = text.transform.parent ? text.transform.parent.GetComponent<Image>() : null;
        // No parent Image, or a white one, adds nothing; exact green says green and every other
        // colour says gray.
        if (!back || back.color == Color.white) return "";
        return back.color == Color.green ? " (green)" : " (gray)";
    }

    // What a new player's machine does: its player object on a new connection, then its name sent to the lobby.
    static string Join(string name)
    {
        if (!NetworkServer.active) return "no game is served\n";
        // This connection is not NetworkClient.connection, so OnStartLocalPlayer does not run and
        // the name is sent here instead.
        NetworkConnection connection = new NetworkConnection();
        GameObject player = UnityEngine.Object.Instantiate(NetworkManager.singleton.playerPrefab);
        NetworkServer.AddPlayerForConnection(connection, player);
        player.GetComponent<PlayerManager>().CmdJoinLobby(name);
        return "";
    }

    static PlayerManager Player(string name)
    {
        UILobby lobby = UnityEngine.Object.FindObjectOfType<UILobby>();
        if (!lobby) return null;
        // PlayerData is a struct, so an unknown name gives a default entry with playerId 0, never
        // a spawned id since ids start at 1, and null returns; with duplicate names the first in
        // playerList wins.
        PlayerData data = lobby.playerList.FirstOrDefault(p => p.playerName == name);
        return NetworkServer.spawned.TryGetValue(data.playerId, out NetworkIdentity identity) ? identity.GetComponent<PlayerManager>() : null;
    }

    // That player's machine calls one of its PlayerManager's public methods, as its own screen would.
    static string As(string name, string methodName, string[] args)
    {
        PlayerManager player = Player(name);
        if (!player) return "no player " + name + "\n";
        // Only methods declared on PlayerManager itself count, not inherited ones; if several
        // share the name, the first GetMethods lists is used.
        MethodInfo method = typeof(PlayerManager).GetMethods().FirstOrDefault(m => m.Name == methodName && m.DeclaringType == typeof(PlayerManager));
        if (method == null) return "no method " + methodName + "\n";
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // The last parameter takes every remaining word and missing ones are empty: CmdSnitch
            // with Bob 2 3 4 gets "Bob", "2" and "3 4", and the last fails as an int.
            string arg = i == parameters.Length - 1 ? string.Join(" ", args.Skip(i)) : i < args.Length ? args[i] : "";
            values[i] = Argument(parameters[i].ParameterType, arg);
            if (values[i] == null) return "not a " + parameters[i].ParameterType.Name + ": " + arg + "\n";
        }
        ViewManager view = OwnWindowAnswers.Contains(methodName) ? UnityEngine.Object.FindObjectOfType<ViewManager>() : null;
        if (view) CloseOwnWindow(view);
        try
        {
            method.Invoke(player, values);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        if (view && (methodName == "CmdGiveDrinks" || methodName == "CmdChooseLady")) view.ResetTimer();
        return "";
    }

    // Answers to a window that only the player in turn has: one screen shows it here, whoever it is for.
    static readonly string[] OwnWindowAnswers = { "CmdGiveDrinks", "CmdChooseLady", "CmdChooseCategory", "CmdGiveAnswer", "CmdAddRule", "CmdMakePyramidChoice", "CmdStartCountdown" };

    // What the player's own screen does as it sends the answer: the window closes and its timer stops.
    static void CloseOwnWindow(ViewManager view)
    {
        view.HideWindow();
        view.ResetTimer();
        GameObject.Find("PyramidControls")?.SetActive(false);
        GameObject.Find("WaterfallStart")?.SetActive(false);
    }

    static object Argument(Type type, string arg)
    {
        if (type == typeof(string)) return arg;
        if (type == typeof(bool)) return bool.TryParse(arg, out bool flag) ? flag : null;
        if (type == typeof(int)) return int.TryParse(arg, out int number) ? number : null;
        // Any other parameter type is filled as a net id: a plain number, then a lobby player's
        // name, then the nearest object of that name if it has a NetworkIdentity; null means none
        // worked.
        if (uint.TryParse(arg, out uint id)) return id;
        PlayerManager player = Player(arg);
        if (player) return player.netId;
        GameObject shown = Shown(arg);
        return shown && shown.GetComponent<NetworkIdentity>() ? shown.GetComponent<NetworkIdentity>().netId : null;
    }
}
