using System;
using System.Reflection;
using ly;
using UnityEngine;
using Xunit;

namespace Game.Tests.Platform
{
	/// <summary>
	/// The publisher SDKs as PlatformSDKManager.Init picks them, reached through the wrappers and
	/// the vendor stand-ins (stubs/Sdk), on an Android device.
	/// </summary>
	[Collection("Engine")]
	public class PlatformSdkTests : IDisposable
	{
		private readonly PlatformSDKManager mManager;

		public PlatformSdkTests()
		{
			StandIn.Reset();
			Application.platform = RuntimePlatform.Android;
			VendorAccount.Name = "tester";
			// The vendor's SDK outlives a game: an earlier test may have left it signed in.
			com.belravel.ent.hdzr.GameSDKBelravel.getInstance().doLogout(true);
			// Each test starts from a manager that has picked no SDK yet.
			typeof(PlatformSDKManager).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			mManager = PlatformSDKManager.GetInstance();
		}

		public void Dispose()
		{
			VendorAccount.Name = "";
			ly.Game.GetInstance().Platform = ly.Game.EPlatform.EP_None;
			StandIn.Reset();
		}

		[Theory]
		[InlineData(ly.Game.EPlatform.EP_BELRAVEL_ANDROID, typeof(SDKBelravel))]
		[InlineData(ly.Game.EPlatform.EP_BELRAVEL_Android_9, typeof(SDKBelravel))]
		[InlineData(ly.Game.EPlatform.EP_360, typeof(SDK360))]
		[InlineData(ly.Game.EPlatform.EP_91_ANDROID, typeof(SDKBaidu))]
		[InlineData(ly.Game.EPlatform.EP_UC, typeof(SDKUC))]
		public void InitPicksTheWrapperOfThePlatformAndInitialisesIt(ly.Game.EPlatform platform, Type wrapper)
		{
			ly.Game.GetInstance().Platform = platform;

			Assert.True(mManager.Init(platform));
			Assert.IsType(wrapper, mManager.GetPlatformSDK());
			Assert.True(mManager.IsSDKInitialized());
		}

		[Theory]
		[InlineData(ly.Game.EPlatform.EP_PC)]
		[InlineData(ly.Game.EPlatform.EP_IOS)]
		[InlineData(ly.Game.EPlatform.EP_MI)]
		public void InitPicksNoneWhenThePlatformHasNoSdk(ly.Game.EPlatform platform)
		{
			ly.Game.GetInstance().Platform = platform;

			Assert.False(mManager.Init(platform));
			Assert.Null(mManager.GetPlatformSDK());
			Assert.False(mManager.IsLogined());
		}

		[Fact]
		public void BelravelInitFailsOffTheYwPlatformsAndTheManagerForwardsNothingOffAndroid()
		{
			ly.Game.GetInstance().Platform = ly.Game.EPlatform.EP_PC;
			Assert.False(mManager.Init(ly.Game.EPlatform.EP_BELRAVEL_ANDROID));

			ly.Game.GetInstance().Platform = ly.Game.EPlatform.EP_BELRAVEL_ANDROID;
			Assert.True(mManager.Init(ly.Game.EPlatform.EP_BELRAVEL_ANDROID));
			Application.platform = RuntimePlatform.LinuxPlayer;
			Assert.False(mManager.IsSDKInitialized());
			Assert.Null(mManager.GetUserName());
		}

		[Fact]
		public void SignInAnswersWithTheStartsAccountThroughTheWrapper()
		{
			ly.Game game = ly.Game.GetInstance();
			game.Platform = ly.Game.EPlatform.EP_BELRAVEL_ANDROID;
			mManager.Init(game.Platform);
			SDKBelravel sdk = mManager.GetPlatformSDK<SDKBelravel>();

			Assert.False(mManager.IsLogined());
			sdk.Login(new SDKUCLoginParams());
			Assert.True(mManager.IsLogined());
			Assert.Equal("tester", mManager.GetUserName());
			Assert.NotNull(mManager.GetUserID());

			// The pay window's bill reply hands the bill to the SDK, which takes it without paying.
			SDKBelravelPayInfo pay = new SDKBelravelPayInfo();
			pay.orderID = "bill-1";
			Assert.True(mManager.DoPay(pay));

			mManager.DoLogout(true);
			Assert.False(mManager.IsLogined());
		}

		[Fact]
		public void AnAppStorePurchaseEndsUnpaidAndThePayWindowsCallbackSeesIt()
		{
			Application.platform = RuntimePlatform.IPhonePlayer;
			ly.Game.GetInstance().Platform = ly.Game.EPlatform.EP_IOS;
			// The game's Core object with its store component, and the UI root with UIMain.
			GameObject core = new GameObject("Core");
			IOSMain store = core.AddComponent<IOSMain>();
			GameObject inactive = new GameObject("Main");
			inactive.SetActive(false);
			Main main = inactive.AddComponent<Main>();
			typeof(Main).GetField("mCoreObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, core);
			ly.Game.GetInstance().MainInterface = main;
			new GameObject("Camera").AddComponent<Camera>();
			ly.ui.UIManager.InitInstance();
			DBManager.InitInstance();
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UIRoot"))).AddComponent<UIMain>();
			ly.ui.UIManager.GetInstance().CreateWindow("UIPayWindow");

			store.Buy("gold_60");

			Assert.False(store.mBuySuccess);
			ly.ui.UIBaseWindow notice = ly.ui.UIManager.GetInstance().GetWindow("UINoticeDialog");
			Assert.True(notice.IsShow);
			Assert.Equal("购买失败，请检查网络", notice.FindChild("NoticeLabel").GetComponentInChildren<UILabel>().text);

			// The failed purchase is over, so the next one reaches the store again.
			notice.Hide();
			store.Buy("gold_60");
			Assert.True(notice.IsShow);
			ly.Game.GetInstance().MainInterface = null;
		}

		[Fact]
		public void ThePPStorePassesTheVersionCheckSignsInTheStartsAccountAndSignsOut()
		{
			Application.platform = RuntimePlatform.IPhonePlayer;
			PPMain pp = new GameObject("Core").AddComponent<PPMain>();
			StandIn.Step();
			// Starting the store checks the client's version, which lets the loading go on.
			Assert.True(pp.IsUpdated);

			PPPlatform.showLoginView();
			Assert.True(pp.IsLogin);
			Assert.Equal(48, pp.Token.Length);
			Assert.NotEqual(0, PPPlatform.currentUserId());

			PPPlatform.PPlogout();
			Assert.False(pp.IsLogin);
		}
	}
}
