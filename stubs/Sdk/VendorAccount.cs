// Stand-in for the account that a vendor's sign-in service would sign in: the start sets Name to
// the account it was given. The vendor sign-in stand-ins answer with it; with no name given, no
// sign-in completes. Payments through any vendor stand-in stay unpaid.
public static class VendorAccount
{
	public static string Name = "";

	public static bool CanSignIn { get { return !string.IsNullOrEmpty(Name); } }

	/// <summary>A stable numeric user id for the signed-in name, as a vendor's account id.</summary>
	public static long Uid
	{
		get
		{
			long uid = 17;
			foreach (char c in Name)
				uid = (uid * 31 + c) % 1000000007L;
			return uid;
		}
	}
}
