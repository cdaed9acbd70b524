// Stand-in for the account that a vendor's sign-in service would sign in: the account given to
// the start (its --account option). The vendor sign-in stand-ins answer with it; with no account
// given, no sign-in completes. Payments through any vendor stand-in stay unpaid.
public static class VendorAccount
{
	public static string Name = StartOption("--account");

	private static string StartOption(string option)
	{
		string[] args = System.Environment.GetCommandLineArgs();
		int i = System.Array.IndexOf(args, option);
		return (i >= 0 && i + 1 < args.Length) ? args[i + 1] : "";
	}

	public static bool CanSignIn { get { return !string.IsNullOrEmpty(Name); } }

	/// <summary>A new sign-in ticket (360's authorization code, UC's sid), which the vendor's service would check for the
	/// game's portal: the signed-in name in hex, '-', a part of its own. The portal stand-in reads the name back.</summary>
	public static string Ticket()
	{
		return System.Convert.ToHexString(System.Text.Encoding.UTF8.GetBytes(Name)) + "-" + System.Guid.NewGuid().ToString("N");
	}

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
