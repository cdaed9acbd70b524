// Stand-in for the DownJoy store's Unity plugin, as ly.SDKDownJoy calls it. Sign-in answers with
// VendorAccount.Name; the pay dialog never pays.
public class DownJoyPlugin
{
	public bool Inited;
	public bool LoginSuccess;
	public string MemberID;
	public string UserName;

	public static DownJoyPlugin CreateInstance() { return new DownJoyPlugin(); }

	public void InitSDK(string merchantId, string appId, string serverSeqNum, string appKey, bool showIcon, int location) { Inited = true; }
	public void DoLogin()
	{
		LoginSuccess = Inited && VendorAccount.CanSignIn;
		MemberID = LoginSuccess ? VendorAccount.Uid.ToString() : null;
		UserName = LoginSuccess ? VendorAccount.Name : null;
	}
	public void DoLogout() { LoginSuccess = false; MemberID = null; UserName = null; }
	public void OpenDownJoyPay(float money, string productInfo, string cpInfo) { }
}
