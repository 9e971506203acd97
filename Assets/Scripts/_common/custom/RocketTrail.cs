/*
 * Flies an object with a particle trail to a fixed destination along a Bezier path, then runs a
 * callback and shrinks and hides itself. Go plays a sound and sets a duration that depends on path
 * length. GoParticle plays no sound and uses a high arching path with a fixed 1.4 s duration. Both
 * subscribe Move to the Upd delegate, which LateUpdate invokes each frame. Move sets the position
 * from the elapsed fraction and drags the first particle system's particles along, then
 * unsubscribes itself and calls Finish once time is up.
 */
using UnityEngine;

public class RocketTrail : MonoBehaviour {
    public SpriteRenderer sprite;

    private ParticleSystem[] ps;

    private ParticleSystem.Particle[] m_Particles;
    private int numParticlesAlive;
    private Vector3 target;
    private System.Action OnFinish;

    private LTBezierPath ltPath;
    public float speed = 3;
    /// <summary>
    /// Starts as an empty delegate so LateUpdate can invoke it before any flight.
    /// </summary>
    private System.Action Upd = () => { };

    private float time_start = -1f;
    private float time_finish = -1f;


    void Start()
    {
        ps = GetComponentsInChildren<ParticleSystem>();
        sprite = GetComponentInChildren<SpriteRenderer>();
    }

    public void Go(Vector3 _src, Vector3 _dst, Sprite _sprite, System.Action _on_finish) {
        Reg.PlaySound("snd_token");
        transform.position = _src;
        target = _dst;

        // Added to any callbacks already held; Finish clears the list after running it.
        OnFinish += _on_finish;
        if (sprite != null) {
            sprite.transform.localScale = Vector3.one;
        }

        gameObject.SetActive(true);

        // Inner control points are 0.6 and 0.3 times the coordinate sums of start and target.
        Vector3[] controlPointsD = new Vector3[] { transform.position, new Vector2((transform.position.x + target.x) * 0.6f, (transform.position.y + target.y) * 0.6f), new Vector2((transform.position.x + target.x) * 0.3f, (transform.position.y + target.y) * 0.3f), target };
        ltPath = new LTBezierPath(controlPointsD);

        time_start = Time.time;
        // Duration is 0.3 s plus 0.03 s per unit of path length; a 20-unit path takes 0.9 s.
        time_finish = time_start + 0.3f + 0.03f * ltPath.length;
        Upd += Move;
    }

    public void GoParticle(Vector3 _src, Vector3 _dst, Sprite _sprite, System.Action _on_finish)
    {
        transform.position = _src;
        target = _dst;

        OnFinish += _on_finish;
        if (sprite != null)
        {
            sprite.transform.localScale = Vector3.one;
        }

        gameObject.SetActive(true);

        // Both inner control points sit at the horizontal midpoint, one unit above the start and
        // seven units above the target, so the flight arches upward.
        Vector3[] controlPointsD = new Vector3[] { transform.position, new Vector2((transform.position.x + target.x) * 0.5f, transform.position.y+1), new Vector2((transform.position.x + target.x) * 0.5f, target.y + 7), target };
        ltPath = new LTBezierPath(controlPointsD);

        time_start = Time.time;
        time_finish = time_start + 1.4f;
        Upd += Move;
    }

    void Move()
    {
        if (Time.time < time_finish)
        {
            // value runs from 0 up to just under 1; Finish takes over once time_finish passes,
            // without setting the final point.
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

    void FlyP(float _value)
    {
        if (ps == null)
        {
            return;
        }

        // Only the first particle system is used; each live particle is snapped to the object's
        // position.
        m_Particles = new ParticleSystem.Particle[ps[0].main.maxParticles];
        numParticlesAlive = ps[0].GetParticles(m_Particles);

        for (int i = 0; i < numParticlesAlive; i++)
        {
            m_Particles[i].position = this.transform.position;
        }
        ps[0].SetParticles(m_Particles, numParticlesAlive);
    }

    void Finish()
    {
        // OnFinish is null when Go or GoParticle received a null callback.
        if (OnFinish != null)
        {
            OnFinish();
        }
        // Cleared because Go adds to OnFinish, so a later flight would otherwise rerun this one's
        // callback.
        OnFinish = null;
        // Without a sprite there is nothing to shrink, so the object hides at once.
        if (sprite == null)
        {
            gameObject.SetActive(false);
            return;
        }
        Tween.scale(sprite.gameObject, Vector3.zero, 0.25f, 0f, LeanTweenType.linear, LeanTweenType.once, null, () => {
            gameObject.SetActive(false);
        });
    }

    void LateUpdate()
    {
        Upd();
    }
}
