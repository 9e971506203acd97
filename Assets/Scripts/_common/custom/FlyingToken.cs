/*
 * Moves a token along a Bezier path to a target, then runs a callback and shrinks and hides
 * itself. Go activates the token, grows it to full scale and calls Fly. When the 0.6 s move ends,
 * Act invokes action and scales the token to zero. Del then cancels the token's tweens and
 * deactivates it.
 */
using UnityEngine;

public class FlyingToken : MonoBehaviour {
    private Vector2 target_position;
    public SpriteRenderer sprite;
    public System.Action action;

    private void Start() {
        gameObject.SetActive(false);
        sprite = GetComponent<SpriteRenderer>();
    }

    void Act() {
        if (action != null) {
            action();
        }
        LeanTween.scale(gameObject, new Vector3(0, 0), 0.2f).setEaseInOutSine().setOnComplete(Del);
    }

    public void Del()
    {
        LeanTween.cancel(gameObject);
        this.gameObject.SetActive(false);
    }

    public void Go(Vector2 _target) {
        this.gameObject.SetActive(true);

        target_position = _target;
        LeanTween.scale(gameObject, new Vector3(1, 1), 0.2f).setEaseInOutSine();
        Fly();
    }

    public void Fly() {
        Reg.PlaySound("snd_token");
        // The inner control points are 0.6 and 0.3 times the coordinate sums, not points between
        // start and target: from (0,0) to (10,0) they are (6,0) and (3,0).
        Vector3[] controlPointsD = new Vector3[] { transform.position, new Vector2((transform.position.x + target_position.x) * 0.6f, (transform.position.y + target_position.y) * 0.6f), new Vector2((transform.position.x + target_position.x) * 0.3f, (transform.position.y + target_position.y) * 0.3f), target_position };

        print("Move "+ name + " " + transform.position + " " + target_position);
        LTBezierPath path = new LTBezierPath(controlPointsD);
        LeanTween.move(gameObject, path, 0.6f).setOnComplete(Act);
    }
}
