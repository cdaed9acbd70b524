/*
 * Maps UI window class names to the level at which each opens, built once from EUnitLimit values
 * when InitInstance runs. Lookups work in both directions: from a level to all its windows, and
 * from a window name to its level.
 */
namespace ly {
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using ly.ui;
	using zenvodor.app.unit;

	public class DBWindowActiveLevel {

		private static DBWindowActiveLevel SInstance;

		private Dictionary<string,uint> mkWindow2Level;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DBWindowActiveLevel(){
			mkWindow2Level = new Dictionary<string, uint> ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitInstance(){
			// Repeated calls keep the first table, and GetInstance returns null until this has run
			// once.
			if (null == SInstance) {
				SInstance = new DBWindowActiveLevel ();
				SInstance.Init ();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBWindowActiveLevel GetInstance(){
			return SInstance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Init(){
			AddPair<UIBuyPetWindow> (EUnitLimit.PET_OPEN_LEVEL);
			AddPair<UIPetMainWindow> (EUnitLimit.PET_OPEN_LEVEL);
			AddPair<UIPetSkillWindow> (EUnitLimit.PET_OPEN_LEVEL);
			AddPair<UIPolisWindow> (EUnitLimit.POLIS_OPEN_LEVEL);
			AddPair<UIGodhoodWindow> (EUnitLimit.GODHOOD_OPEN_LEVEL);
			AddPair<UIGodhoodBagWindow> (EUnitLimit.GODHOOD_OPEN_LEVEL);

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddPair<T>(EUnitLimit eLevel){
			// The key is the short class name from typeof(T).Name, and registering the same window
			// twice throws.
			mkWindow2Level.Add (typeof(T).Name, (uint)eLevel);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetWindowByLevel(uint uiLevel){
			List<string> names = new List<string> ();
			foreach (var pair in mkWindow2Level) {
				if (pair.Value == uiLevel) {
					names.Add (pair.Key);	
				}
			}
			return names.ToArray ();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public uint GetLevelByWindow(string strWindow){
			uint uiLevel = 0;
			if (mkWindow2Level.TryGetValue (strWindow, out uiLevel)) {
				return uiLevel;		
			}
			// Unknown names give 0, which cannot be told apart from a window registered at level
			// 0.
			return 0;
		}
	}


}
