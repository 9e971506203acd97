/*
 * Keeps a static instance whose StartEx emits one particle from its main system. The trail list is
 * built on the first start only, from the first RocketTrail child, inactive ones included.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class BuffRocket : MonoBehaviour {
	private ParticleSystem ps;
	private ParticleSystem ps_burst;

	private ParticleSystem.Particle[] m_Particles;

	public Vector3 target;
	private int numParticlesAlive;
	public float speed = 1f;

	private List<RocketTrail> trails;

	public static BuffRocket Self;

	private void Awake() {
		Self = this;
		ps = GetComponent<ParticleSystem>();
		// The returned array includes this object's own system, so index 2 counts it as well as
		// the children.
		ps_burst = ps.GetComponentsInChildren<ParticleSystem>()[2];

		target = Vector3.zero;
	}
	public void StartEx() {
		ps.Emit(1);
		ps_burst.Emit(0);

		if (trails==null) {
			trails = new List<RocketTrail>();
			trails.Add(GetComponentInChildren<RocketTrail>(true));
		}
	}
}
