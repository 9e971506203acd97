/*
 * After the base press handling, a button named arrow_left or arrow_right asks InSceneFree to
 * preload the previous or next page.
 */
using Evberio.Painting;

public class PaintButtonExt : SpriteButton
{

    public void OnMouseDown()
    {
        base.OnMouseDown();
        if (name == "arrow_left")
        {
            InSceneFree.Self.PreloadPage(-1);
        }
        else if (name == "arrow_right")
        {
            InSceneFree.Self.PreloadPage(1);
        }
    }
}
