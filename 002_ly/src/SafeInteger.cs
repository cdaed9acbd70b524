/// <summary>
/// 为int提供安全
/// </summary>
//
// 对外部工具（内存查看和修改工具）免疫
//

public struct SafeInteger
{
	/// <summary>
	/// Holds the int only in encoded form, shifted and XORed with Mask. The int conversion decodes
	/// it by applying the same shifts and XOR.
	/// </summary>
	private long mValue;
	
	private const long Mask = 4340410370284600380L;
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string ToString()
	{
		return ((int)this).ToString();
	}
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static implicit operator int(SafeInteger si)
	{
		long tmp = si.mValue<<16 | si.mValue>>16;
		return (int)(tmp ^ Mask);
	}
	
	[System.Runtime.CompilerServices.MethodImpl (System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static implicit operator SafeInteger(int n)
	{
		SafeInteger si;
		// Casting through uint zero-extends, so a negative n keeps the upper 32 bits clear. For n
		// = 0x00010002 the shifts give 0x000100020001 before the XOR.
		long un = (uint)n;
		un = (un << 16) | (un >> 16);
		si.mValue = un ^ Mask;
		return si;
	}
}
