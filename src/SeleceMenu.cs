/*
 * Adds the kishin button under this object when the scene starts and labels it with the current
 * god-point count, dimming the button when there are none. On destruction it removes the button
 * and unloads resources through Utility.
 */
using UnityEngine;
using System;

public class SeleceMenu : MonoBehaviour
{
	public GameObject	KishinButton;
	public GameObject	NumberPrefab;
	GameObject	kishinButton;

	// Use this for initialization
	void Start () {
		kishinButton = Instantiate(KishinButton) as GameObject;
		kishinButton.transform.parent = transform;

		// Negative counts are shown as 0.
		int	count = Math.Max(0, Kishin.GodPoint());
		if(count <= 0)
		{
			// Reading mr.material gives this renderer its own material copy, so the grey tint
			// affects only this button.
			MeshRenderer mr = kishinButton.GetComponent<MeshRenderer>();
			mr.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.4f));
		}

		GameObject	kishinCount = Instantiate(NumberPrefab) as GameObject;
		kishinCount.name = "kishin_count_" + count.ToString();
		// The label is a child of the button, so destroying the button in OnDestroy removes it
		// too. For a count of 3 the label reads ×3 and the object is named kishin_count_3.
		kishinCount.transform.parent	= kishinButton.transform;
		kishinCount.transform.localPosition = new Vector3(-1.5f, 0.1f, 1.5f);
		SpriteText	spriteText = kishinCount.GetComponent<SpriteText>();
		spriteText.Text	= "×" + count;
		spriteText.SetCharacterSize(0.5f);
		spriteText.SetAnchor(SpriteText.Anchor_Pos.Upper_Left);
		spriteText.CharacterSpacing = 1.25f;
	}

	void OnDestroy()
	{
		Destroy(kishinButton);
		Utility.ResourcesUnload();
	}
}
