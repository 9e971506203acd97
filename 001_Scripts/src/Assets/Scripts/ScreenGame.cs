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

	public virtual void Restart ()
	{
	}

	public virtual void OpenIngame ()
	{
	}

	public virtual void SetTiles ()
	{
	}

	public void Message (float _x, float _y, string _text, bool _icon, FlyingMessage.Size _size)
	{
	}

	public void SetUIColliders (bool _active)
	{
	}
}
