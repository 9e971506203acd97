/*
 * Character holding a balance. Each AddCoin drops a coin into one bowl, briefly shows an animation
 * and tilts the hands and bowls toward the heavier side. The eyes follow the mouse every frame.
 * The per-bowl counts and the spawned coins are kept so that ClearCoins can destroy them and level
 * the balance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mate : MonoBehaviour
{
    [SerializeField]
    private GameObject head;
    [SerializeField]
    private GameObject eyes;
    [SerializeField]
    private GameObject hand_left;
    [SerializeField]
    private GameObject hand_right;
    [SerializeField]
    private GameObject bowl_l;
    [SerializeField]
    private GameObject bowl_r;
    [SerializeField]
    private GameObject coin;
    [SerializeField]
    private Animator anim;

    private List<GameObject> coins;
    private bool coinsToLeft;

    private float dx;
    private float dy;

    private int coins_l = 0;
    private int coins_r = 0;

    private Vector3 eyes_pos;
    private Vector3 bowl_left_pos;
    private Vector3 bowl_right_pos;

    public static Mate Self;

    void Start()
    {
        Self = this;
        coinsToLeft = true;
        coins = new List<GameObject>();
        eyes_pos = eyes.transform.localPosition;
        bowl_left_pos = bowl_l.transform.localPosition;
        bowl_right_pos = bowl_r.transform.localPosition;
    }

    void AnimClose()
    {
        anim.gameObject.SetActive(false);
    }

    public void ClearCoins()
    {
        while (coins.Count > 0)
        {
            Destroy(coins[0]);
            coins.RemoveAt(0);
        }
        
        coins_r = coins_l = 0;
        Balance(0);
    }

    public void AddCoin()
    {
        anim.gameObject.SetActive(true);
        // Invoke finds the method by its name string, so renaming AnimClose would stop the
        // animation from hiding.
        Invoke("AnimClose", 0.6f);

        // Coins go to the lighter bowl and ties alternate, so from a level start the difference
        // stays within one coin. With coinsToLeft true the tilt runs +1, 0, -1, 0, +1.
        if (coins_l > coins_r)
        {
            coins_r++;
            coinsToLeft = false;
            CreateCoinObject(bowl_r.transform, coins_r);
        }
        else if (coins_l < coins_r)
        {
            coins_l++;
            coinsToLeft = true;
            CreateCoinObject(bowl_l.transform, coins_l);
        }
        else
        {
            if (coinsToLeft)
            {
                coins_l++;
                CreateCoinObject(bowl_l.transform, coins_l);
            }
            else
            {
                coins_r++;
                CreateCoinObject(bowl_r.transform, coins_r);
            }

            coinsToLeft = !coinsToLeft;
        }

        Balance(coins_l - coins_r);
    }

    private void CreateCoinObject(Transform _trans, int _amount)
    {
        // _amount arrives as the 1-based count in that bowl, and coins sit three per row. The 5th
        // coin gets index 4, column 1 (x 0) and row 1 (y 0.19).
        _amount--;
        GameObject newcoin = Instantiate<GameObject>(coin, _trans);
        newcoin.transform.localPosition = new Vector3(-0.17f + 0.17f * (_amount % 3), 0.14f + 0.05f * (_amount / 3));
        coins.Add(newcoin);
    }

    public void Balance(int _weight)
    {
        float z = 0;
        float y = 0;
        float time = 0.5f;
        // Only the sign of _weight matters. A heavier left turns the hands to z 15 and lowers the
        // left bowl by 0.07; zero returns both to rest.
        if (_weight > 0)
        {
            z = 15;
            y = 0.07f;
        }
        else if (_weight < 0)
        {
            z = -15;
            y = -0.07f;
        }

        Tween.cancel(hand_left);
        Tween.cancel(hand_right);
        Tween.cancel(bowl_l);
        Tween.cancel(bowl_r);

        Tween.rotateTo(hand_left, new Vector3(0, 0, z), time, 0, LeanTweenType.easeOutBack, LeanTweenType.once);
        Tween.rotateTo(hand_right, new Vector3(0, 0, z), time, 0, LeanTweenType.easeOutBack, LeanTweenType.once);
        Tween.moveLocal(bowl_l, bowl_left_pos + new Vector3(0, -y), time, 0, LeanTweenType.easeOutBack, LeanTweenType.once);
        Tween.moveLocal(bowl_r, bowl_right_pos + new Vector3(0, y), time, 0, LeanTweenType.easeOutBack, LeanTweenType.once);
    }

    void Update()
    {
        // The eye offset grows with the mouse's distance from a fixed point, five times more
        // strongly vertically than horizontally.
        dx = 0.001f * (Reg.MousePos.x - 6.84f);
        dy = 0.005f * (Reg.MousePos.y + 3.84f);

        eyes.transform.localPosition = eyes_pos + new Vector3(dx, dy);
    }
}
