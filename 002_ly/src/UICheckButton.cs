/*
 * Makes a button act as a check box: setting Checked swaps a sprite and a label color between
 * normal and checked values. Awake fills any unassigned reference from this object or its
 * children.
 */
using UnityEngine;

//勾选按钮控制开关类
public class UICheckButton : MonoBehaviour {
	
	//父按钮
	public UIButton ParentButton;
	
	//替代显示文理
	public UISprite Target;
	
	//替代显示文字
	public UILabel TargetLabel;
	
	//取消选中时的图标
	public string NormalSprite;
	
	//选中时的图标
	public string CheckedSprite;
	
	//取消选中时的文字颜色
	public Color NormalColor;
	
	//选中时的文字颜色
	public Color CheckedColor;
	
	//是否选中
	private bool mChecked = false;
	
	//选中
	public bool Checked {
		
		get {
			return mChecked;
		}
		
		set {
			
			// While the parent button is disabled, the assignment is dropped and Checked keeps its
			// old value. ParentButton is read here without a null check.
			if (ParentButton.isEnabled) {
				
				//是否选中
				mChecked = value;
				
				//是否切换替代图片
				if (CheckedSprite != "" && NormalSprite != "") {
					
					//改变图片
					Target.spriteName = mChecked ? CheckedSprite: NormalSprite;
				}
				
				if(TargetLabel != null)
				{
					//改变文字颜色
					TargetLabel.color = mChecked ? CheckedColor: NormalColor;
				}
			}
		}
	}
	
	#region (MonoBehavior)
	
	void Awake()
	{
		if(Target == null)
		{
			Target = this.GetComponentInChildren<UISprite>();
		}
		
		if(TargetLabel == null)
		{
			TargetLabel = this.GetComponentInChildren<UILabel>();
		}
		
		if (ParentButton == null) {
			
			ParentButton = this.GetComponent<UIButton>();

		}
	}
	
	#endregion
}
