/*
 * Shows a particle system only while the pointer hovers over the button. On release, it sets the
 * particles' vertical speed from the sibling SpriteButton's pack.
 */
using UnityEngine;

public class ButtonParticles : MonoBehaviour {
	[SerializeField]
	private ParticleSystem ps;

	public ButtonParticles () {
		
	}

	void Start () {
		ps.gameObject.SetActive(false);
	}

	public void OnMouseEnter () {
		ps.gameObject.SetActive(true);
	}

	public void OnMouseExit () {
		ps.gameObject.SetActive(false);
	}

	public void OnMouseUp () {
		// velocityOverLifetime is a module struct that writes through to the particle system, so
		// setting y on this copy takes effect.
		var ve = ps.velocityOverLifetime;
		ve.y = GetComponent<SpriteButton>().NumPack == 0 ? 0.3f : -0.3f;
	}
}
