// main screen: the player's profile, the way to the office and to the map
public class ScreenMain : ScreenBase
{
    static public ScreenMain Self;

    // show the current player
    public void UpdatePlayer()
    {
    }
}
