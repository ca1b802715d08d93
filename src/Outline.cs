/*
 * Adds an outline to the sprites under this object through the OutlineManager on the main camera,
 * and adds that manager if the camera lacks one. Start finds the manager, then Initialise records
 * each child SpriteRenderer with its layer and shared material and applies the chosen mode. Always
 * and OFF register or unregister with the manager straight away. MouseOver and Click wait for
 * mouse callbacks. In multiplayer, an object owned by another player inside a blind room skips
 * setup.
 */
#pragma warning disable
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Solvenex{
public class Outline : MonoBehaviour
{

	public enum OutlineType
	{
		Always = 0,
		MouseOver = 1,
		Click = 2,
		OFF = 3
	}
	private OutlineManager vOutlineManager;
	public OutlineType vOutlineType = OutlineType.OFF;
	private bool CanShow;

	public enum OutlineColorType
	{
		Red = 0,
		Blue = 1,
		Yellow = 2,
		Green = 3
	}
	public OutlineColorType color;
    public bool eraseRenderer;
	public bool ShowOutline = true;
	public bool isCharacter = false;
	//The List of the SpiteData
	public List<OutLineSpriteData> outLineSpriteDataList;
	private bool isAddLater = false;
	public bool IsAddLater {
		get{return isAddLater;}
		set{isAddLater = value;}
	}
	[NonSerialized]public PhotonView owner_photonview;

	void Start()
	{
		if (vOutlineManager == null)
		{
			vOutlineManager = Camera.main.GetComponent<OutlineManager>();
			if (vOutlineManager == null)
			{
				vOutlineManager = Camera.main.gameObject.AddComponent<OutlineManager>();
			}
		}
		if (vOutlineManager == null)
		{
			Debug.LogError("Add a Camera to the game");
		}
		// The list must exist before Initialise, which clears and refills it.
		outLineSpriteDataList = new List<OutLineSpriteData> ();
		if (null != vOutlineManager) {
			Initialise ();
		}
		// If IsAddLater was set before Start, the flag is cleared and setup runs a second time,
		// which rebuilds the list from scratch.
		if (null != vOutlineManager && isAddLater) {
			isAddLater = false;
			Initialise ();
		}
	}

	/// <summary>
	/// Rebuilds the renderer data and reapplies the mode, for example after child sprites change at
	/// runtime.
	/// </summary>
	public void UpdateOutLineData() {
		Debug.LogWarning ("UpdateOutLineData");
		Initialise ();
	}

	void StartOutline()
	{
		switch (vOutlineType)
		{
		case OutlineType.Always:
			ShowHide_Outline(true);
			break;
		// Both mouse modes only prepare physics here: a kinematic body that physics does not move
		// and a trigger collider that does not push anything, so Unity can raise OnMouseOver and
		// OnMouseExit.
		case OutlineType.MouseOver:
		case OutlineType.Click:
			{
				Rigidbody2D vRigidbody = gameObject.GetComponent<Rigidbody2D>();
				if (vRigidbody == null)
				{
					vRigidbody = gameObject.AddComponent<Rigidbody2D>();
				}
				vRigidbody.isKinematic = true;
				BoxCollider2D vBoxCollider = gameObject.GetComponent<BoxCollider2D>();
				if (vBoxCollider == null)
				{
					vBoxCollider = gameObject.AddComponent<BoxCollider2D>();            
				}
				vBoxCollider.isTrigger = true;
				break;
			}
		case OutlineType.OFF:
                ShowHide_Outline(ShowOutline);
			break;
			
		}
	}

	void Initialise ()
	{
			// When the room is blind and the owner is another player, ShowOutline becomes false
			// and the method returns before the list is rebuilt and before any registration.
			if(GameSettingMgr.singleton.gameType == GameType.LanMutilPlayer || GameSettingMgr.singleton.gameType == GameType.OnlineMutilPlayer){

				GameObject pvp_blind_room_go = GameObject.Find("BlindRoom");
				if(pvp_blind_room_go != null){
					PVP_Blind_Room pvp_blind_room = pvp_blind_room_go.GetComponent<PVP_Blind_Room>();
					if(pvp_blind_room != null && this.owner_photonview != null && this.owner_photonview.isMine == false){
						ShowOutline = !pvp_blind_room.isBlind;
						if(ShowOutline == false)
							return;
					}
				}
			}

		// Clearing first keeps repeated calls from duplicating entries.
		outLineSpriteDataList.Clear ();
		SpriteRenderer[] spriteRenderer = transform.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < spriteRenderer.Length; ++i)
		{
			// Skips a renderer named dialogBox or whose direct parent has that name; deeper
			// descendants of a dialogBox are still included.
			if (spriteRenderer[i].transform.name.Equals("dialogBox")||(spriteRenderer[i].transform.parent != null && spriteRenderer[i].transform.parent.name.Equals("dialogBox"))) {
				continue;
			}
			OutLineSpriteData sData = new OutLineSpriteData();
			sData.renderer = spriteRenderer[i];
	        sData.originalLayer = spriteRenderer[i].gameObject.layer;
            sData.originalMaterial = spriteRenderer[i].sharedMaterial;
			sData.gameObject = spriteRenderer [i].gameObject;
			outLineSpriteDataList.Add (sData);
		}
		StartOutline ();
	}

	void ShowHide_Outline(bool vChoice)
	{
		if (vChoice)
		{
			vOutlineManager.AddOutline(this);
		}
		else
		{
			vOutlineManager.RemoveOutline(this);
		}
		// Click mode toggles from this value, so it has to follow every show and hide.
		CanShow = vChoice;
	}

	void OnDisable()
	{
		vOutlineManager.RemoveOutline(this);
	}

	void OnMouseOver()
	{
		if (vOutlineType == OutlineType.MouseOver) {
			ShowHide_Outline (true);
		} else if (vOutlineType == OutlineType.Click) {
			// Each left press while hovering flips the state: the first click shows the outline
			// and the second hides it.
			if (Input.GetMouseButtonDown (0)) {
				ShowHide_Outline (!CanShow);
			}
		}
	}

	void OnMouseExit()
	{
		// Only MouseOver hides on exit; in Click mode the outline stays until the next click.
		if (vOutlineType == OutlineType.MouseOver) {
			ShowHide_Outline (false);
		}
	}


	void OnDestroy()
	{
		ShowHide_Outline(false);
	}
}
}
