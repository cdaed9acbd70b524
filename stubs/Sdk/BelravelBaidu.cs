// Stand-in for the Baidu channel SDK's Unity wrapper (Belravel.Baidu and its Android delegate),
// as ly.SDKBaidu calls it. Sign-in answers with VendorAccount.Name; a recharge never pays.
namespace Belravel
{
	public class Baidu4Android
	{
	}

	public class Baidu
	{
		public class RechargeInfo
		{
		}

		public Baidu4Android ImplDelegate;
		public string appId;
		public string appKey;
		public string user_id;
		public string user_name;
		public string user_sessionid;
		private bool mInit;

		public static Baidu CreateInstance() { return new Baidu(); }

		public void InitPlatform() { mInit = true; }
		public bool IsInitialized() { return mInit; }
		public void LoginPlatform()
		{
			if (!mInit || !VendorAccount.CanSignIn)
				return;
			user_id = VendorAccount.Uid.ToString();
			user_name = VendorAccount.Name;
			user_sessionid = System.Guid.NewGuid().ToString("N");
		}
		public bool IsLogined() { return user_sessionid != null; }
		public void LoginSucessced() { }
		public void LogoutPlatform() { user_id = null; user_name = null; user_sessionid = null; }
		public void DestoryPlatform() { LogoutPlatform(); mInit = false; }
		public void RechargeToThePlatform(RechargeInfo info) { }
	}
}
