/*
 * Flies a token sprite with a particle trail from a source point to a target GameObject along a
 * Bezier path, following the target if it moves. Go plays a sound, picks the sprite, builds the
 * path and subscribes Move to Upd, which LateUpdate invokes every frame. Move places the object at
 * the path point for the elapsed time fraction and pulls the first particle system's live
 * particles onto it. When time runs out, Move unsubscribes itself and Finish runs the callback,
 * shrinks the sprite and then returns the trail to a pool queue.
 */
using UnityEngine;
using Evberio.Painting;

public class FlyingTokenTrail : MonoBehaviour {
    [SerializeField]
    private Sprite[] icons;

    public SpriteRenderer sprite;

    private ParticleSystem[] ps;

    private ParticleSystem.Particle[] m_Particles;
    private int numParticlesAlive;
    private Vector3 target;
    private GameObject target_object;
    private System.Action OnFinish;

    private LTBezierPath ltPath;
    public float speed = 3f;
	/// <summary>
	/// Starts as an empty delegate so LateUpdate can invoke it with nothing subscribed.
	/// </summary>
	private System.Action Upd=()=>{};

    private float time_start = -1f;
    private float time_finish = -1f;

	void Start()
	{
        ps = GetComponentsInChildren<ParticleSystem>();
        sprite = GetComponentInChildren<SpriteRenderer>();
   		
	}

    public void Go(Vector3 _src, GameObject _dst, int _sprite_id, System.Action _on_finish) {
        Reg.PlaySound("snd_token");
        transform.position = _src;
        target_object = _dst;
        target= _dst.transform.position;

        // Callbacks are added, not replaced; Finish clears them after running them.
        OnFinish += _on_finish;
        
        if (sprite != null) {
            sprite.transform.localScale = Vector3.one;
            // An id of -1 or below keeps the sprite already shown.
            if (_sprite_id > -1) {
                sprite.sprite = icons[_sprite_id];
            }
        }

        this.gameObject.SetActive(true);

        Vector3[] ControlPointsP = new Vector3[] { transform.position, new Vector2((transform.position.x + target.x ) * 0.6f, (transform.position.y + target.y) * 0.6f), new Vector2((transform.position.x + target.x) * 0.3f, (transform.position.y + target.y) * 0.3f), target };
        ltPath = new LTBezierPath(ControlPointsP);

        time_start = Time.time;
        // Flight time grows with path length: a 10-unit path takes 0.3 + 0.3 = 0.6 s.
        time_finish = time_start + 0.3f + 0.03f * ltPath.length;
        Upd += Move;
    }

	void Move()
	{
        if (Time.time < time_finish)
        {
            // If the target moved, the path is rebuilt from the current position, while the time
            // fraction keeps counting from the original start.
            if (target_object.transform.position != target) {
                target = target_object.transform.position;
                Vector3[] ControlPointsP = new Vector3[] { transform.position, new Vector2((transform.position.x + target.x) * 0.6f, (transform.position.y + target.y) * 0.6f), new Vector2((transform.position.x + target.x) * 0.3f, (transform.position.y + target.y) * 0.3f), target };
                ltPath = new LTBezierPath(ControlPointsP);
            }
            float value = (Time.time - time_start) / (time_finish - time_start);
            this.gameObject.transform.position = ltPath.point(value);
            FlyP(value);
        }
        else
        {
            Upd -= Move;
            Finish();
        }
    }

    void FlyP(float _value) {
        if (ps == null) {
            return;
        }

        // Only the first particle system is handled; every live particle is moved to the token's
        // current position.
        m_Particles = new ParticleSystem.Particle[ps[0].main.maxParticles];
        numParticlesAlive = ps[0].GetParticles(m_Particles);

        for (int i = 0; i < numParticlesAlive; i++) {
            m_Particles[i].position = this.transform.position;
        }
        ps[0].SetParticles(m_Particles, numParticlesAlive);
    }

    void Finish() {
        // Invoked without a null check, so Go must have been given a non-null callback.
        OnFinish();
        OnFinish = null;
        // Once the sprite has shrunk, the trail is hidden and queued back into
        // PaintManager.Self.Tokens, or into ScreenMosaics.TokenTrails when PaintManager.Self is
        // null.
        Tween.scale(sprite.gameObject, Vector3.zero, 0.25f, 0f, LeanTweenType.linear, LeanTweenType.once, null, () => {
            gameObject.SetActive(false);
                (PaintManager.Self != null ? PaintManager.Self.Tokens : ScreenMosaics.TokenTrails).Enqueue(this);
        });
    }

    void LateUpdate()
    {
        Upd();
    }
}
