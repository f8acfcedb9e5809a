/*
 * The start: what the Unity host does for the game. It registers the game's scenes with the
 * engine stand-in's player, each by its root object and the components on it, and runs the
 * player's console shell from the login scene (see README.md for the commands).
 */
using System;
using StandIn;

public static class Program
{
    /// <summary>The scenes of the build: LoginScene, LobbyScene and PlayScene have a "SceneController"
    /// root holding the scene's controller; the controller's fields bring in the rest.</summary>
    public static void RegisterScenes()
    {
        Player.RegisterScene("LoginScene", new SceneRoot("SceneController", typeof(LoginScene_Controller)));
        Player.RegisterScene("LobbyScene", new SceneRoot("SceneController", typeof(LobbyScene_Controller)));
        Player.RegisterScene("PlayScene", new SceneRoot("SceneController", typeof(PlayScene_Controller)));
        Player.RegisterScene("InvasionScene", new SceneRoot("SceneController", typeof(InvasionScene_Controller)));
        Player.RegisterScene("EndingScene");
    }

    public static void Main(string[] args)
    {
        RegisterScenes();
        Shell.Run(Console.In, Console.Out, "LoginScene");
    }
}
