/*
 * Button that sets its base, light and dark sprite indices to 1, 2 and 3 before AwakeEx, and can
 * swap a child ExtraIcon's sprite.
 */
using UnityEngine;

public class SpriteButtonUpgrade : SpriteButtonNew {

    protected void Awake() {
        indexBase = 1;
        indexLight = 2;
        indexDark = 3;

        AwakeEx();
    }

    public void SetIcon(ExtraIcon.Type _type) {
        GetComponentInChildren<ExtraIcon>(true).SetSprite(_type);
    }
}
