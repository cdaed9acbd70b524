// Stand-in for the UniShare social-share plugin (Sina Weibo, Tencent Weibo, WeChat), as
// UIShareWindow calls it. Authorisation answers granted; a share that the user sends answers shared.
using UnityEngine;

namespace UniShare
{
	public enum PlatformType
	{
		SinaWeibo,
		TencentWeibo,
		Weixin,
	}

	public enum ReturnType
	{
		Share,
		Failed,
	}

	public enum WXScene
	{
		Session,
		Timeline,
	}

	public class ResponseResult
	{
		public ReturnType returnType;
		public string description;
	}

	public delegate void OauthCallBack(PlatformType pType, bool success);
	public delegate void ResponseCallBack(ResponseResult res);

	public abstract class SharePlatform : MonoBehaviour
	{
		public string appKey;
		public string appSecret;
		public string callbackUrl;
		public event OauthCallBack OnOauthCallBack;
		public event ResponseCallBack OnCallBack;

		protected abstract PlatformType Type { get; }

		public void Authorize()
		{
			if (OnOauthCallBack != null)
				OnOauthCallBack(Type, true);
		}

		protected void Shared()
		{
			ResponseResult res = new ResponseResult();
			res.returnType = ReturnType.Share;
			if (OnCallBack != null)
				OnCallBack(res);
		}
	}

	public class SinaWeibo : SharePlatform
	{
		public static SinaWeibo instance;
		protected override PlatformType Type { get { return PlatformType.SinaWeibo; } }
		void Awake() { instance = this; }
		public void Share(string text) { Shared(); }
	}

	public class TencentWeibo : SharePlatform
	{
		public static TencentWeibo instance;
		protected override PlatformType Type { get { return PlatformType.TencentWeibo; } }
		void Awake() { instance = this; }
		public void Share(string text) { Shared(); }
	}

	public class Weixin : SharePlatform
	{
		public static Weixin instance;
		protected override PlatformType Type { get { return PlatformType.Weixin; } }
		void Awake() { instance = this; }
		public void Share(string title, string text, string imagePath, string url, WXScene scene) { Shared(); }
	}
}
