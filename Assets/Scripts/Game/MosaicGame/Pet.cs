/*
 * Idle animation for a character. One routine starts looping tweens that sway the hands and arms,
 * bob the head, body and hip, and schedule a squint. The other turns the head according to the
 * mouse position.
 */
using UnityEngine;

public class Pet : MonoBehaviour
{
    [SerializeField]
    private GameObject head;
    [SerializeField]
    private GameObject body;
    [SerializeField]
    private GameObject hip;
    [SerializeField]
    private GameObject hand_left;
    [SerializeField]
    private GameObject hand_right;
    [SerializeField]
    private GameObject arm_left;
    [SerializeField]
    private GameObject arm_right;
    [SerializeField]
    private GameObject lid_top;
    [SerializeField]
    private GameObject lid_bottom;
    [SerializeField]
    private GameObject brow;

    private float dx;
    private float dy;

    void Start1()
    {
        Tween.rotate(hand_left, Vector3.forward, 10, 3, 0.75f, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);
        Tween.rotate(hand_right, Vector3.forward, -7, 3, 0.75f, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);
        Tween.rotate(arm_left, Vector3.forward, 20, 3, 0.75f, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);
        Tween.rotate(arm_right, Vector3.forward, -15, 3, 0.75f, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);

        Tween.moveLocal(head, new Vector3(0, -0.0125f), 3, 0, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);
        Tween.moveLocal(body, new Vector3(0, -0.025f), 3, 0, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);
        Tween.moveLocal(hip, new Vector3(0, -0.0125f), 3, 0, LeanTweenType.easeInOutSine, LeanTweenType.pingPong);

        // Squint first runs after 2 s and then repeats every 10.5 s.
        InvokeRepeating("Squint", 2, 10.5f);
    }

    private void Squint()
    {
        // The lid lowers 0.06 and starts back up after 2.2 s. Meanwhile the brow lifts at 0 and
        // 0.7 s and starts down again at 0.3 and 1.0 s.
        Tween.moveLocal(lid_top, new Vector3(0, -0.06f), 0.4f, 0, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
        Tween.moveLocal(lid_top, new Vector3(0, 0f), 0.4f, 2.2f, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
        Tween.moveLocal(brow, new Vector3(0, 0.05f), 0.3f, 0, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
        Tween.moveLocal(brow, new Vector3(0, 0f), 0.4f, 0.3f, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
        Tween.moveLocal(brow, new Vector3(0, 0.05f), 0.3f, 0.7f, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
        Tween.moveLocal(brow, new Vector3(0, 0f), 0.4f, 1f, LeanTweenType.notUsed, LeanTweenType.easeInOutSine);
    }

    void Update1()
    {
        dx = Reg.MousePos.x - 6.84f;
        dy = Reg.MousePos.y + 3.84f;

        // Absolute distances keep the angle in the first quadrant, and a zero dx is nudged so the
        // division can't divide by zero.
        if (dx < 0) dx = -dx;
        if (dy < 0) dy = -dy;
        if (dx == 0) dx = 0.001f;
        // Mathf.Atan returns radians in [0, π/2), so the tilt spans -7 to about 4. Equal dx and dy
        // give about -1.5.
        head.transform.eulerAngles = new Vector3(0, 0, -7f + 7f * Mathf.Atan(dy / dx));
    }
}
