/*
 * Shows a pet's attribute values in a window. InitUI binds the public widget fields by reflection
 * to children under "Panel" that share each field's name. InitEvent hooks the close and help
 * buttons and subscribes to the pet manager's base-info-change event. ResetVar copies each stat
 * from the manager's current PetInfo into its label. The help button lazily creates a tips panel
 * under Root and toggles it. UnInitEvent removes the same handlers, and UnInitUI clears the static
 * instance.
 */
using UnityEngine;
using System;
using System.Reflection;
using ly;
using zenvodor.app.unit;

namespace ly.ui {
public class UIPetInfoWindow : UIBaseWindow
{
	public UILabel LabelVocation;
	public UILabel LabelStrength;
	public UILabel LabelIntellent;
	public UILabel LabelStunt;
	public UILabel LabelLife;
	public UILabel LabelStuntAtk;
	public UILabel LabelStuntDef;
	public UILabel LabelPhyAtk;
	public UILabel LabelPhyDef;
	public UILabel LabelManaAtk;
	public UILabel LabelManaDef;
	public UILabel LabelCritical;
	public UILabel LabelTenacity;
	public UILabel LabelDodge;
	public UILabel LabelHit;
	public UILabel LabelBlock;
	public UILabel LabelBrokArm;
	public UIImageButton ButtonClose;	
	public UIButton ButtonHelp;
	
	public Transform Root;
	
	GameObject help;
	        	
	public static UIPetInfoWindow SInstance;
	
	public	UIPetInfoWindow()
	{
		mPrefabName = "UIPetInfoWindow";
	}
	protected override void InitUI()
	{
		base.InitUI();
		
		SInstance = this;
		mFadeInFlag = EFade.F_Alpha;	
		if ( null == mUIObject)
		{
			Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]",mPrefabName));
			return;
		}
		Type t = GetType();
		
		// GetFields returns only public fields, so the private help field is never matched. Public
		// fields of other types, such as Root and SInstance, fall through every branch. A field
		// with no matching child is skipped and keeps its current value, possibly null.
		FieldInfo[] fs = t.GetFields();
		foreach (FieldInfo info in fs) 
		{
			Transform tReg = mUIObject.transform.Find("Panel/"+info.Name);
			if ( null == tReg)
			{
				continue;
			}
											
			if (info.FieldType == typeof(UILabel)) 
			{
				info.SetValue(this,tReg.GetComponent<UILabel>());
			}	
			else if (info.FieldType == typeof(UIButton)) 
			{
				info.SetValue(this,tReg.GetComponent<UIButton>());
			}	
			else if (info.FieldType == typeof(UISlider))
			{
				info.SetValue(this,tReg.GetComponent<UISlider>());
		
			}
			else if (info.FieldType == typeof(UITexture)) 
			{
				info.SetValue(this,tReg.GetComponent<UITexture>());
			}
			else if (info.FieldType == typeof(UIImageButton)) 
			{
				info.SetValue(this,tReg.GetComponent<UIImageButton>());
			}		
		}	
		
		UIAutoAlignWindow autoAlign = UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow();
		if ( autoAlign !=null )
			autoAlign.CreateSpringWindow(this);	
		
		// Assigned separately from the reflection loop and overwrites whatever that loop set.
		// InitEvent and UnInitEvent use ButtonHelp without a null check, so they rely on this line
		// having succeeded.
		ButtonHelp = FindChild("ButtonHelp").GetComponent<UIButton>();
		
		// OnClickHelpButton parents the tips panel under Root, so Root must be set before the help
		// button is first clicked.
		Root = mUIObject.transform.Find("Panel");
	}
	
	protected override void InitEvent()
	{
		if ( null!=ButtonClose )
		{ 
			// Removing a freshly created delegate in UnInitEvent works because C# delegate
			// equality compares the target and the method, not the instance.
			ButtonClose.mOnClickBtn+= new UIImageButton.OnClickBtn(OnClickCloseButton); 
		}	
		
		ButtonHelp.mOnClickBtn+= new UIButton.OnClickBtn(OnClickHelpButton);
		
		// Each base-info change reruns ResetVar, so the labels follow the manager's data while the
		// window is initialised.
		PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange,ProcessPetChange);		
	}
	
	protected override void UnInitUI()
	{
		base.UnInitUI();
		SInstance = null;
	}
	
	protected override void UnInitEvent()
	{
		if ( null!=ButtonClose )
		{ 
			ButtonClose.mOnClickBtn-= new UIImageButton.OnClickBtn(OnClickCloseButton); 
		}
		
		ButtonHelp.mOnClickBtn-= new UIButton.OnClickBtn(OnClickHelpButton);

		PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange,ProcessPetChange);
	}
	
	protected override void ResetUI()
	{
	}
	
	protected override void ResetVar()
	{
		PetInfoForClient p_info = PetManager.GetInstance().PetInfo;
		
		// With no pet info, the labels keep their previous text. LabelVocation is not written
		// anywhere in ResetVar.
		if ( null == p_info )
			return;
		
		if ( null!=LabelStrength)
			LabelStrength.text = p_info.strength.ToString();
		
		if ( null!=LabelIntellent)
			LabelIntellent.text = p_info.intelligence.ToString();
		
		if ( null!=LabelStunt)
			LabelStunt.text = p_info.stunt.ToString();
		
		if ( null!=LabelLife)
			LabelLife.text = p_info.hp_max.ToString();
		
		if ( null!=LabelStuntAtk )
			LabelStuntAtk.text = p_info.stunt_attack.ToString();
		
		if ( null!=LabelStuntDef )
			LabelStuntDef.text = p_info.stunt_defence.ToString();
		
		if ( null!=LabelPhyAtk )
			LabelPhyAtk.text = p_info.physics_attack.ToString();
		
		if ( null!=LabelPhyDef )
			LabelPhyDef.text = p_info.physics_defence.ToString();
		
		if ( null!=LabelManaAtk )
			LabelManaAtk.text = p_info.magic_attack.ToString();
		
		if ( null!=LabelManaDef )
			LabelManaDef.text = p_info.magic_defence.ToString();
		
		if ( null!=LabelCritical)
			LabelCritical.text = p_info.critical.ToString();
		
		if ( null!=LabelTenacity )
			LabelTenacity.text = p_info.tenacity.ToString();
		
		if ( null!=LabelDodge)
			LabelDodge.text = p_info.dodge.ToString();
		
		if ( null!=LabelHit)
			LabelHit.text = p_info.hit.ToString();		
		
		if ( null!=LabelBlock)
			LabelBlock.text = p_info.block.ToString();		
		
		if ( null!=LabelBrokArm)
			LabelBrokArm.text  = p_info.brokenarmour.ToString();		
		
	}
	
	protected void ProcessPetChange( CEventBaseArgs arg)
	{
		ResetVar();
	}
	
	protected void OnClickCloseButton()
	{
		// Hiding the tips panel first keeps it from staying visible once the window is switched
		// away.
		if ( null!=help)
		{
			help.gameObject.SetActive(false);
		}
		// Unlike InitUI, this does not check GetAutoAlignWindow for null.
		UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);			
	}
	
	protected void OnClickHelpButton()
	{
		if ( null==help)
		{
			// Runs only on the first click; later clicks reuse the same instance.
			UnityEngine.Object g = Resources.Load("UI/UIActorAttrTipsPanel");							
			help = UnityEngine.Object.Instantiate(g) as GameObject;
			help.transform.parent = Root;
			// Setting parent keeps the world transform, so the local scale is reset to one and the
			// position is set in Root's local space.
			help.transform.localScale = Vector3.one;
			help.transform.localPosition = new Vector3(248f,-359f,-1f);
			help.SetActive(true);
		}
		else
		{
			// Each later click flips visibility, so two clicks return the panel to its previous
			// state.
			help.SetActive(!help.activeSelf);
		}
	}
}
}
