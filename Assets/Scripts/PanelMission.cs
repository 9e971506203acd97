/*
 * Sets up a mission panel on the map for one chapter: a localized title, a portrait icon taken
 * from the chapter's dialog lines, and an elastic scale response to the mouse. Releasing the mouse
 * opens that chapter's dialog through ScreenMapTiles. StartEx has to run before any mouse event,
 * because it fills Sprites and Label. The panel hides itself when the chapter id is not in
 * Reg.Missions.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class PanelMission : MonoBehaviour {
	[SerializeField]
	private Sprite[] Icons;

	private int LevelStart;
	private int LevelFinish;
	private int Icon;
	private bool IsComplete;
	private List<SpriteRenderer> Sprites;
	private TextMesh Label;

	private ImportedChapter chapter;
	/// <summary>
	/// Index into Sprites of the icon that gets the portrait and the hover scaling.
	/// </summary>
	private int IdIcon = 1;
	private float ScaleNorm = 1f;
	private float ScaleMin = 0.95f;
	private float ScaleMax = 1.05f;

	public void StartEx(ImportedChapter _chapter) {
		Sprites = new List<SpriteRenderer>();
		GetComponentsInChildren(Sprites);
		Label = GetComponentInChildren<TextMesh>();

		chapter = _chapter;

		SetText(Loc.GetString("DIALOG_"+chapter.id));
		if (Reg.Missions.IndexOf(chapter.id)== -1)
			gameObject.SetActive(false);

		// -1 means no portrait was found, so the icon keeps its current sprite.
		int num_char = GetDialogChar(chapter.dialog);
		if (num_char!=-1)
			Sprites[IdIcon].sprite = Icons[num_char];
	}

	public void SetText(string _string) {
		Label.text = (_string);
	}

	public void CheckComplete() {
	}


	public void OnMouseEnter() {
		// The running tween is cancelled first, so quick enter, exit and press events restart from
		// the current scale instead of stacking.
		Tween.cancel(Sprites[IdIcon].gameObject);
		Tween.scale(Sprites[IdIcon].gameObject, new Vector3(ScaleMax, ScaleMax, 1), 1, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
	}
	public void OnMouseExit() {
		Tween.cancel(Sprites[IdIcon].gameObject);
		Tween.scale(Sprites[IdIcon].gameObject, new Vector3(ScaleNorm, ScaleNorm, 1), 1, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
	}
	public void OnMouseDown() {
		Tween.cancel(Sprites[IdIcon].gameObject);
		Tween.scale(Sprites[IdIcon].gameObject, new Vector3(ScaleMin, ScaleMin, 1), 1, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
	}
	public void OnMouseUp() {
		Tween.cancel(Sprites[IdIcon].gameObject);
		Tween.scale(Sprites[IdIcon].gameObject, new Vector3(ScaleNorm, ScaleNorm, 1f), 1f, 0, LeanTweenType.easeOutElastic, LeanTweenType.once);
		ScreenMapTiles.Self.OpenDialog(chapter, true);
	}


				/// <summary>
				/// Reads the keys DIALOG_&lt;_num&gt;_1, DIALOG_&lt;_num&gt;_2 and so on until a
				/// lookup comes back empty, which returns -1. A line without parentheses returns 1.
				/// Otherwise the number before the first dot inside the parentheses is decremented.
				/// A result of 0, from an original value of 1, moves on to the next line. Any other
				/// result is returned minus one, so "(3.2)" gives 3, then 2, then returns 1.
				/// </summary>
				private int GetDialogChar(int _num) {
					int count = 1;
					bool FIN = false;
					string dialog;
					int portrait;
					while (FIN == false) {

						dialog = Loc.GetString("DIALOG_"+_num+"_"+(count++));


						if (dialog == string.Empty) {
							FIN = true;
						} 

						else {
							string[] pieces = dialog.Split(new char[] {'(', ')'});

							if (pieces.Length == 1) {
								return 1;
							}


							string[] ids = pieces[1].Split('.');
							int.TryParse (ids[0], out portrait);
							if (portrait-- < 0)
								portrait=0;

							if (portrait != 0) {
								return portrait-1;
							}
						}
					}
				return -1;
			}
}
