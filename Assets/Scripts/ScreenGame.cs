using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game screens (mosaics, painter).
/// </summary>
public class ScreenGame : ScreenBase
{
	public static ScreenGame Self;

	[SerializeField]
	protected FlyingMessage MessageFlying;								//	Template of the flying message
	protected Queue<FlyingMessage> FMessages = new Queue<FlyingMessage> ();	//	Flying messages ready to launch

	protected Camera CameraUI;											//	Camera of the interface

	protected override void Start ()
	{
		// Self is set before base.Start runs.
		Self = this;
		CameraUI = Reg.CameraUI;

		base.Start ();
	}

	public virtual void Restart ()
	{
	}

	public virtual void OpenIngame ()
	{
		Instantiate(Resources.Load<WIngame>("WindowIngame")).ParentScene = this;
	}

	//	button method (summary, in-game window): the level closes, the office that opened it comes back
	public void Close ()
	{
		// If an office screen exists, the level closes and the office resumes; otherwise the
		// office scene is loaded.
		if (ScreenOffice.Self != null) {
			CloseScene ();
			ScreenOffice.Self.AfterLevel ();
		} else {
			BackToScene ("ScreenOffice");
		}
	}

	public virtual void SetTiles ()
	{
	}

	public void Message (float _x, float _y, string _text, bool _icon, FlyingMessage.Size _size)
	{
		// Reuses a pooled message, or clones the template under the same parent. The launch
		// callback puts it back in the queue.
		FlyingMessage m = FMessages.Count > 0 ? FMessages.Dequeue () : Instantiate (MessageFlying, MessageFlying.transform.parent);
		m.gameObject.SetActive (true);		//	a message back in the queue is hidden: its parts are found when it's shown
		if (_size == FlyingMessage.Size.Big)
			m.LaunchBig (_x, _y, _text, _icon, () => FMessages.Enqueue (m));
		else
			m.Launch (_x, _y, _text, _icon, () => FMessages.Enqueue (m));
	}

	public void SetUIColliders (bool _active)
	{
		SetColliders (_active);
	}
}
