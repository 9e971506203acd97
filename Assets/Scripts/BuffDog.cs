/*
 * Runs the dog across to _dest at a constant speed, fires the caller's callback on arrival, then
 * plays a jump while fading out, and finally parks the object hidden at (-8,0). The position field
 * keeps where the run started.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
 
public class BuffDog : MonoBehaviour {
	private Animator Anim;
	public Vector3 position;

	public void StartEx(Vector3 _dest, Action _onComplete) {
		position = transform.position;
		gameObject.SetActive(true);

		Anim = GetComponent<Animator>();
		Anim.enabled = true;
		Anim.Play("dog_run");


		Tween.cancel(gameObject);
		Tween.SetAlphaGroup(GetComponentsInChildren<SpriteRenderer>(), 1);

		// The duration scales with distance at 0.12 per unit, so a 10-unit run takes 1.2 seconds.
		Tween.move(gameObject, _dest, Vector3.Distance(transform.position, _dest) * 0.12f, 0f, LeanTweenType.linear, null, ()=>{
			_onComplete();
			Anim.Play("dog_jump");
			Anim.Update(0); // the jump is the current state now, for its length below

			// The fade is delayed by the jump clip's length, so the dog fades over 0.5 seconds
			// only after the jump has played.
			Tween.alphaBrute(gameObject, 1,0, 0.5f, Anim.GetCurrentAnimatorStateInfo(0).length, LeanTweenType.linear,LeanTweenType.once,()=> {
				transform.position = new Vector3(-8,0);
				Anim.enabled = false;

				gameObject.SetActive(false);
			});
		});
	}
}
