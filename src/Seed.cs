using UnityEngine;

public class Seed : MonoBehaviour
{
    // public gameObject for the game prefab
    public GameObject gamePrefab;

    // public GameMode object
    public GameMode mode;

    // local reference to the game
    private Game game;

    void Awake()
    {
        // An existing object named Game(Clone) is reused, and the prefab is instantiated only when
        // none is found. Initialize runs with this scene's mode either way.
        GameObject gameObj = GameObject.Find("Game(Clone)");
        if (gameObj == null)
        {
            this.game = GameObject.Instantiate(this.gamePrefab).GetComponent<Game>();
        } else
        {
            this.game = gameObj.GetComponent<Game>();
        }

        // initialize the game mode and the game for the scene
        game.Initialize(mode);
    }
}
