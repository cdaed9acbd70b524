using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ProxyRuntime
{
	internal class DelegateProxyBinder
	{
		internal static Module manifestModule;

		internal delegate void ObjectAction(object o);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BindDelegates(int typeToken)
		{
			// 0x2000000 is the TypeDef metadata table prefix, so typeToken is a row index within
			// that table.
			Type type = manifestModule.ResolveType(0x2000000 + typeToken);
			FieldInfo[] fields = type.GetFields();
			foreach (FieldInfo fieldInfo in fields)
			{
				// 100663296 is 0x06000000, the MethodDef table prefix. Each field's token is
				// offset to find the method bound to it.
				MethodInfo methodInfo = (MethodInfo)manifestModule.ResolveMethod(fieldInfo.MetadataToken + 100663296);
				// Static fields are set with a null target, so only static delegate fields are
				// supported.
				fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DelegateProxyBinder()
		{
			RuntimeInit.RuntimeInitializer.Initialize();
			manifestModule = typeof(DelegateProxyBinder).Assembly.ManifestModule;
		}
	}
}
