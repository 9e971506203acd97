// summary window at the end of a level (prefab "WindowSummary")
public class WSummary : WBase
{
    // painter: _scroll - the office scrolls to the next page after the level
    public void Init(bool _scroll)
    {
    }
}
