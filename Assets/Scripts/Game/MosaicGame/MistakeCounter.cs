/*
 * Shows the allowed mistakes as bottles and sends one away per mistake with a squash-and-fly
 * animation. Once all are gone, the next mistake calls ScreenMosaics.TooManyMistakes, and only
 * once. Init builds the bottles from a template child and must run before AddMistake or Restart.
 */
using UnityEngine;

public class MistakeCounter : MonoBehaviour
{
    private SpriteRenderer MistakeBase;
    private SpriteRenderer[] Mistakes;

    private int MistakeMax; // Кол-во колб ошибок
    private int MistakeCount; // Кол-во ошибок
    public bool GameOver; // Игра окончена

    /// <summary>
    /// One layout per bottle count, indexed by MistakeMax - 4, so Init accepts 4, 5 or 6. Each
    /// inner array holds that many offsets from this object's position.
    /// </summary>
    private Vector2[][] Pos = new Vector2[][] {
        new Vector2[] { new Vector2(-0.3f, 0.28f), new Vector2(0.3f, 0.28f), new Vector2(-0.3f, -0.59f), new Vector2(0.3f, -0.59f)},
        new Vector2[] { new Vector2(-0.41f, 0.28f), new Vector2(0f, 0.28f), new Vector2(0.41f, 0.28f), new Vector2(-0.3f, -0.59f), new Vector2(0.3f, -0.59f)},
        new Vector2[] { new Vector2(-0.41f, 0.28f), new Vector2(0f, 0.28f), new Vector2(0.41f, 0.28f), new Vector2(-0.41f, -0.59f), new Vector2(0f, -0.59f), new Vector2(0.41f, -0.59f)},
    };
    /// <summary>
    /// Scale of the bottles for each layout, indexed the same way as Pos.
    /// </summary>
    private Vector3[] Scales = new Vector3[]
    {
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 1f, 1f),
    };

    void Start()
    {
    }

    public void Init(int _max)
    {
        MistakeMax = _max;
        MistakeCount = 0;
        Mistakes = new SpriteRenderer[MistakeMax];
        MistakeBase = GetComponentsInChildren<SpriteRenderer>()[1];
        GameOver = false;

        for (int i = 0; i < MistakeMax; i++)
        {
            // The template itself becomes bottle 0; the rest are clones parented to this object.
            Mistakes[i] = (i == 0) ? MistakeBase : Instantiate<SpriteRenderer>(MistakeBase, gameObject.transform);
            Mistakes[i].transform.position = new Vector2(gameObject.transform.position.x + Pos[MistakeMax - 4][i].x, gameObject.transform.position.y + Pos[MistakeMax - 4][i].y);

            Mistakes[i].transform.localScale = Scales[MistakeMax - 4];
        }
    }

    public void AddMistake()
    {
        // With a maximum of 4, mistakes 1 to 4 fly bottles and the 5th triggers game over; later
        // mistakes are ignored.
        if (MistakeCount >= MistakeMax)
        {
            if (!GameOver)
            {
                GameOver = true;
                SendGameOver();
            }
            return;
        }

        // FlyBottle picks the bottle by the current count, so it must run before the increment.
        FlyBottle();
        MistakeCount++;
    }

    public int GetMistakeCount()
    {
        return MistakeCount;
    }

    public void Restart()
    {
        MistakeCount = 0;
        GameOver = false;

        // Reuses the existing bottles, putting each back in place at full scale and opacity.
        for (int i = 0; i < Mistakes.Length; i++)
        {
            Mistakes[i].transform.position = new Vector2(gameObject.transform.position.x + Pos[MistakeMax - 4][i].x, gameObject.transform.position.y + Pos[MistakeMax - 4][i].y);

            Mistakes[i].transform.localScale = Scales[MistakeMax - 4];
            Tween.SetAlphaSprite(Mistakes[i], 1);
        }
    }

    private void FlyBottle()
    {
        GameObject go = Mistakes[MistakeCount].gameObject;
        // Squashes to half height and dips 0.2 over 0.15 s. After that delay it restores the
        // scale, rises 1 unit and fades out within 0.075 s, then parks at (10, 0).
        Vector3 scale = new Vector3(Scales[MistakeMax - 4].x, Scales[MistakeMax - 4].y * 0.5f, Scales[MistakeMax - 4].z);
        Vector3 pos = Mistakes[MistakeCount].transform.position;
        float step = 0.15f;

        Tween.scale(go, scale, step, 0, LeanTweenType.linear, LeanTweenType.once);
        Tween.move(go, pos - new Vector3(0, 0.2f), step, 0, LeanTweenType.linear, null);
        Tween.scale(go, Scales[MistakeMax - 4], step, 0, LeanTweenType.linear, LeanTweenType.once).setDelay(step);
        Tween.move(go, pos + new Vector3(0, 1), step, 0, LeanTweenType.linear, null).setDelay(step).setOnComplete(delegate() { go.transform.position = new Vector3(10, 0); });
        Tween.alphaBrute(go, 1, 0, step/2, 0, LeanTweenType.linear, LeanTweenType.once).setDelay(step);
    }

    private void SendGameOver()
    {
        ScreenMosaics.Self.TooManyMistakes();
    }
}
