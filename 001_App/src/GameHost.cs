using App.Scenery;
using UnityEngine;

/// <summary>
/// The behaviour the first scene carries: it creates the Game with the application context, itself
/// as host behaviour and the bricks, and hands Unity's calls on to it.
/// </summary>
public sealed class GameHost : MonoBehaviour
{
    /// <summary>
    /// The frame rate the game runs at once it has loaded; while loading it runs unthrottled.
    /// </summary>
    private const int TargetFrameRate = 30;

    private Game game;

    private void Awake()
    {
        this.game = new Game(Hud.ContextFactory.CreateAndroidContext(), this, TargetFrameRate, new string[0],
            new GameBrick(), new LoadingScreenBrick(), new GameLoaderBrick(), new StartupBrick());
        this.game.Awake();
    }

    private void Start()
    {
        this.game.Start();
    }

    private void Update()
    {
        this.game.Update();
    }

    private void LateUpdate()
    {
        this.game.LateUpdate();
    }

    private void OnApplicationFocus(bool focus)
    {
        this.game.OnApplicationFocus(focus);
    }

    private void OnApplicationQuit()
    {
        this.game.OnApplicationQuit();
    }
}
