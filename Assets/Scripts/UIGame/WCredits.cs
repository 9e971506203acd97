/// <summary>
/// Sets localization keys in labels before base.Start, so WBase.Init fills child texts pairwise,
/// stopping at whichever array is shorter.
/// </summary>
public class WCredits : WBase 
{
    protected override void Start()
    {
        // "const"
        labels = new string [] 
        {
            "CREDITS",
            "DEVELOPER1",
            "PRODUCER",
            "PROGRAMMING", "NAME1",
            "GDESIGN",
            "SOUND", "NAME2",
            "ART", "NAME10", "NAME11",
            "MUSIC", "NAME20", "NAME21"
        };

        base.Start();
    }
}
