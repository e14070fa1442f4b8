using UnityEngine;

/// <summary>
/// Loads the large games, each the "MiniGame" prefab of its package.
/// </summary>
public class GameLoader
{
    public static GameLoader Instance = new GameLoader();

    public AssetBundle GetAssetBundle(string path)
    {
        return AssetBundle.LoadFromFile(path);
    }

    public IBigGame LoadGame(AssetBundle bundle, eGamePlatform platform, Transform parent)
    {
        GameObject game = Object.Instantiate(bundle.LoadAsset<GameObject>("MiniGame"), parent);
        game.name = platform.ToString();
        return game.GetComponent<IBigGame>();
    }
}

/// <summary>
/// A large game, implemented inside its package.
/// </summary>
public interface IBigGame
{
    GameObject gameObject { get; }
    void SetGameID(int gameId);
    void SetAssetBundle(AssetBundle bundle);
    void RegisterEndgame(System.Action<int> callback);
    void RegisterUpPointHandler(System.Action<int, int, string, int, int, string, string> callback);
    void RegisterUpFinalPointHandler(System.Action<int, int, int, string, string> callback);
    void SetupGame();
}
