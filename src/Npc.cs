/*
 * Provides the base NPC: it steps through per-language default lines, creates and feeds a speech
 * bubble anchored at the NPC's tip point, and keeps a tip icon oriented when the NPC is mirrored.
 * Awake caches sibling components, including the NpcFunction whose EndTalking runs when the
 * default lines are used up. Start finds the tip transform and the system object, then starts a
 * delayed release of uncaged NPCs.
 */
namespace Solvenex{
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

public class Npc : Photon.MonoBehaviour {
	public string Name;

	protected NpcAnim npcAnim;
	protected HumanAppearance appearance;
	protected DDSystem ddSystem;

	       public List<DictionaryOfGameLanguageAndString> m_defaultDialog; //对话内容
	             private int m_currentDialogIndex;			 				//当前对话的序列对      

    [System.NonSerialized]
    public GameObject tipBox;					//dialogBox上的文字

    [HideInInspector]
    public DialogBox dialogBox;					 //DialogBox

    [HideInInspector]
    public Transform tip; //noumenon/dialogBox


    [System.NonSerialized]
    public bool m_isTalking = false;			 //是否在Npc对话
        
    ///NPC Functions
    private  NpcFunction npcFunction;			 //Other script using this script get by "GetComponent()".


    /// <summary>
    /// Returns an empty string when all lines were read or when the current entry lacks the current
    /// language; in the second case the index is not advanced.
    /// </summary>
    public string NextSentence()                        //读取当前序列对里的字符串
	{
		if(IsEndDialog())
		{
			return string.Empty ;
		}

		if(!m_defaultDialog[m_currentDialogIndex].ContainsKey(GameSettingMgr.singleton.language))
		{
			return string.Empty ;//string.Empty == ""
		}
		return m_defaultDialog[m_currentDialogIndex++][GameSettingMgr.singleton.language];			//完毕后 m_currentDialogIndex++ ，以备下次读取对话内容列表的下一个
    }




	public bool IsEndDialog()           //对话内容列表，是否都读取过
    {
		if(m_currentDialogIndex >= m_defaultDialog.Count) //  List<T>.Count	当前Count list列表的元素数.
			return true;

		return false;
	}

	public bool IsHasDialog()     //在Inspector有否输入过内容
    {
		return m_defaultDialog.Count > 0;
	}




	//MonoBehaviour
	public Entity entity{get;protected set;}//这一类型的属性都是只读，而不是可写，区别于直接使用field的public hasHero{get ;set ;}

	public float MoveSpeed{get ; protected set ;}

	public virtual void Awake()
    {

        entity = GetComponent<Entity>();

        //set NPC functions
        npcFunction = GetComponent<NpcFunction>();

		npcAnim = GetComponent<NpcAnim>();    //Npc setting动画
		appearance = GetComponent<HumanAppearance>();
    }

	protected virtual void Start()
    {
		tip = transform.Find("noumenon/dialogBox"); //从 noumenon/dialogBox 获得组件 Transform

        GameObject systemGameObj = GameObject.Find("system");

        if(systemGameObj!=null)
            ddSystem = systemGameObj.GetComponent<DDSystem>();
		
		MoveSpeed = 1.0f;

		StartCoroutine(ReleaseNpcCageEmpty());
	}

	/// <summary>
	/// After 4 seconds, an NPC whose name lacks "npc_ceil_" and that has no cage gets its detection
	/// child and movement scripts enabled and any FightingKnightAI stopped.
	/// </summary>
	private IEnumerator ReleaseNpcCageEmpty()
	{
		yield return new WaitForSeconds(4.0f);

		if(!name.Contains("npc_ceil_") && cage_obj== null){
			Transform detectionTf = transform.Find("detection");
			if( detectionTf != null)
				detectionTf.gameObject.SetActive(true);
			NpcMoveAI npcMoveAI= GetComponent<NpcMoveAI>();
			if(npcMoveAI!=  null)
				npcMoveAI.enabled = true;
			NpcFrightenedMove npcFrightenedMove = GetComponent<NpcFrightenedMove>();
			if(npcFrightenedMove != null)
				npcFrightenedMove.enabled = true;
			FightingKnightAI fightingKnight = GetComponent <FightingKnightAI>();
			if(fightingKnight != null)
				fightingKnight.StopAI();
		}
	}

	void LateUpdate()
	{
		if(null != tipBox)
		{
			// A negative x scale mirrors the NPC, so the icon gets z scale -1 and a 180° turn
			// about Y; otherwise both are restored.
			if(transform.localScale.x < 0)
			{
				Vector3 tempVec = tipBox.transform.localScale;
				tempVec.z = -1;
				tipBox.transform.localScale  = tempVec;
				tipBox.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0 ));
			}
			else
			{
				Vector3 tempVec = tipBox.transform.localScale;
				tempVec.z = 1;
				tipBox.transform.localScale  = tempVec;
				tipBox.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0 ));
				
			} 
		}
	}
	
	/// <summary>
	/// Advances one default line per call; once all lines are read and the bubble finished, the
	/// index resets and the NpcFunction's EndTalking runs.
	/// </summary>
	public void Talking(bool isNeedTurn = false)
	{
		if(IsHasDialog())
		{
			if(IsEndDialog() && dialogBox.isTalkingEnd)
			{
				m_currentDialogIndex = 0;
                m_isTalking = false;
                npcFunction.EndTalking();
			}
			else
			{
                m_isTalking = true;
                if(null == dialogBox)
				{
					Talking(NextSentence(),false,npcFunction.focus_hero.isUseJoystick,isNeedTurn);
				}
				else if(dialogBox.isTalkingEnd)
				{
					Talking(NextSentence(),false,npcFunction.focus_hero.isUseJoystick,isNeedTurn);
				}
				else
				{
					dialogBox.EndTaking();
				}
			}
		}
	}

	/// <summary>
	/// Creates the icon once under the tip point at local z -1; its sprites on the Entity layer
	/// take the tip's sortingOrder.
	/// </summary>
	public void AddTipObj(GameObject obj)
	{
        if(null == tipBox)
        {
			tipBox = ((GameObject)Object.Instantiate(obj));
			tipBox.transform.parent = tip.transform;
			Vector3 tempVec = new Vector3(0,0,-1);
			tipBox.transform.localPosition = tempVec;
			
			var ss1 = tipBox.GetComponentsInChildren<SpriteRenderer>();
			int entitySortingLayerId = SortingLayer.NameToID( "Entity" );
			int order = tip.GetComponent<SpriteRenderer>().sortingOrder;
			foreach(var sr in ss1)
			{
				if (sr.sortingLayerID == entitySortingLayerId)
				{
					sr.sortingOrder = order;
				}
			}
		}
	}

	public void EmptyHand()
	{
		appearance.changeWeapon (null, null);

		Transform template_Tr = ddSystem.actionMgr.transform.Find ("EMPTY_HAND");
		
		
		// Instantiating gives this NPC its own copy, so the shared template controller on
		// EMPTY_HAND is left unchanged.
		AnimatorOverrideController emptyhand_ctrl = ((AnimatorOverrideController)Object.Instantiate(template_Tr.GetComponent<CategoryInfo>().ovrdCtrl));
		
		GetComponent<Animator> ().runtimeAnimatorController = emptyhand_ctrl;
	}
	
	[DoNotRenameAttribute]
	public void DestorySelf()
	{
		entity.DestorySelf();
	}


	/// <summary>
	/// Null or empty text is ignored. The bubble is created once from the language-specific prefab
	/// under the UI dialog layer, and each call gives it the first child SpriteRenderer's sorting
	/// order.
	/// </summary>
	public void Talking(string content,bool isNeedHide = true,bool isUseJoystick = false,bool isNeedTurn = false)
	{
		if(content == null || content.Equals(string.Empty))
		{
			return ;
		}
		
		if(npcAnim != null)
		{
			npcAnim.talking();
		}
		
		if(null == dialogBox)
		{
			//加入跟随npc产生的dialogbox
			string strLan= GameSettingMgr.singleton.language.ToString();
			GameObject template = (GameObject)Resources.Load("UI/DialogBox_" + strLan);

			GameObject dialog = (GameObject)GameObject.Instantiate(template);
			dialog.transform.SetParent(UIMgr.Instance.dialog_layer);
			dialog.transform.name = dialog.transform.name.Replace("(Clone)",string.Empty);
			dialog.transform.localScale  = Vector3.one;
			dialogBox = dialog.GetComponent<DialogBox>();
		}
		dialogBox.index = transform.GetComponentInChildren<SpriteRenderer>().sortingOrder;
		dialogBox.ShowContent(tip, content, isNeedHide, isUseJoystick, isNeedTurn);
	}
	
	/// <summary>
	/// Hides the bubble, returns the animation to idle and rewinds the default lines.
	/// </summary>
	public void EndTalking()
	{
        if (null != dialogBox)
        {
            dialogBox.HideDialog();
        }

		if(npcAnim!=null)
			npcAnim.EndTalking();

		m_currentDialogIndex = 0;
	}
	
	public CageCanBeAtk cage_obj=null;
	/// <summary>
	/// Network call that breaks the assigned cage, or logs an error when none is set.
	/// </summary>
	[PunRPC]
	void RpcReleaseNpc()
	{
		if(cage_obj!=null)
			cage_obj.Break();
		else
			Debug.LogError(name + " cage is null");
	}
}
}
