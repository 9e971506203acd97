// in-game window: go on, restart, leave the level (prefab "WindowIngame")
public class WIngame : WBase
{
}
