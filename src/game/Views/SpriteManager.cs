public class SpriteManager
{
    private Game game;

    public SpriteManager(Game g)
    {
        game = g;
    }
}
