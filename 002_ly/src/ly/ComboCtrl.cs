/*
 * Turns the shared combo counter's count into combo aura tiers for the owning actor. On each count
 * change it looks up the tier for the actor's type and the count. Only when the tier changes does
 * it fire an event and then either report the new level to the server or apply the aura locally,
 * depending on mIsSendMsg. Clearing the count undoes this.
 */
using System;

namespace ly
{
	public class ComboCtrl : BaseCtrl
	{
		public enum ComboEvent
		{
			CE_AddCombo=0,
			CE_ClearCombo,
		}
		public EventCtrlForBindEx<ComboEvent> mkEventCtrl;
		private DBComboAuraTemplate.Data mkLastComboAuraData;
		private zenvodor.protocol.c2ss.ReqComboLevelChange mkComboLevelChange;
		public ComboCtrl(Actor owner)
			: base(owner)
		{
			mkEventCtrl = new EventCtrlForBindEx<ComboEvent>();
			// One request object is reused for every level report, and only combo_level changes
			// between sends.
			mkComboLevelChange = new zenvodor.protocol.c2ss.ReqComboLevelChange();
		}

		public override void Init()
		{
			base.Init();
			ComboCounter kCounter = ComboCounter.GetInstance();
			kCounter.RegisterEvent(Counter.CounterEvent.CE_AddEnd, OnCountAdded);
			kCounter.RegisterEvent(Counter.CounterEvent.CE_ClearEnd, OnCountClear);
		}

		public override void Destroy()
		{
			ComboCounter kCounter = ComboCounter.GetInstance();
			kCounter.UnRegisterEvent(Counter.CounterEvent.CE_AddEnd, OnCountAdded);
			kCounter.UnRegisterEvent(Counter.CounterEvent.CE_ClearEnd, OnCountClear);
			// Runs the clear path so an active tier is reported or removed before the controller
			// goes away.
			OnCountClear(null);
		}

		public void OnCountAdded(object kArgs)
		{
			DBComboAuraTemplate.Data kData = DBComboAuraTemplate.GetInstance().GetData(mOwner.TypeIdx, ComboCounter.GetInstance().Count);
			
			// The same tier object as before means no event and no message, so counts within one
			// tier do nothing.
			if (kData == mkLastComboAuraData)
			{
				return;
			}

			mkLastComboAuraData = kData;
			Aura.AuraInfo kInfo = DBAuraSev.GetInstance().GetAuraInfo(mkLastComboAuraData.aura_idx) as Aura.AuraInfo;
			if (kInfo != null)
			{
				mkEventCtrl.FireEvent((uint)ComboEvent.CE_AddCombo, kInfo);
			}

			if (mIsSendMsg == true)
			{
				mkComboLevelChange.combo_level = mkLastComboAuraData.type_idx;
				Net.NetClient.GetInstance().SendData(mkComboLevelChange.ToBin());
			}
			else
			{
				if (kInfo != null)
					mOwner.AuraCtrl.AddAura(mOwner.UID, kInfo);
			}
		}

		public void OnCountClear(object kArgs)
		{
			if (mkLastComboAuraData == null)
			{
				return;
			}

			mkLastComboAuraData = null;

			mkEventCtrl.FireEvent((uint)ComboEvent.CE_ClearCombo, null);
			if (mIsSendMsg == true)
			{
				mkComboLevelChange.combo_level = 0;
				Net.NetClient.GetInstance().SendData(mkComboLevelChange.ToBin());
			}
			else
			{
				mOwner.AuraCtrl.DelAura(101);
			}
		}
	}
}
