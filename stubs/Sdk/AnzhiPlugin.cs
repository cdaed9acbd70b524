// Stand-in for the Anzhi store's Unity plugin (AnzhiPlugin and its Android delegate), as
// ly.SDKAnzhi calls it. Sign-in answers with VendorAccount.Name; the pay dialog never pays.
public class AnzhiPlugin4Android
{
}

public class AnzhiPlugin
{
	public AnzhiPlugin4Android ImplDelegate;
	public string Appkey;
	public string AppSecret;
	public string sid;
	private bool mInit;
	private bool mLogin;

	public static AnzhiPlugin CreateInstance() { return new AnzhiPlugin(); }

	public void Init_SDK(string appkey, string appSecret, string channel, string appName) { mInit = true; }
	public bool isInitSDK() { return mInit; }
	public bool isSDKInitializing() { return false; }
	public void doLogin_SDK()
	{
		mLogin = mInit && VendorAccount.CanSignIn;
		sid = mLogin ? System.Guid.NewGuid().ToString("N") : null;
	}
	public void doLogout_SDK() { mLogin = false; sid = null; }
	public void Exit_SDK() { doLogout_SDK(); mInit = false; }
	public bool isLogin() { return mLogin; }
	public string getUid() { return mLogin ? VendorAccount.Uid.ToString() : null; }
	public string getLoginName() { return mLogin ? VendorAccount.Name : null; }
	public void loginSetting(string appName, string gameArea, string gameLevel, string memo, string nickName, string uid, string userRole) { }
	public void doPaymentDialogMin_SDK(int number, float money, string extinfo, string info) { }
}
