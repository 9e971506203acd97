// pause window with the settings (prefab "WindowPause")
public class WPause : WBase
{
}
