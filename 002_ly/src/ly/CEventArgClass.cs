/*
File Name: CEventArgClass.cs
Discription: This file is for defining the default arguments of the event.
*/


using ly;
using zenvodor.app.unit;

using System;

using static zenvodor.protocol.ss2c;

namespace ly
{
/// <summary>
/// Defines small argument objects that carry one payload each with the game's events.
/// CEventBaseArgs holds an untyped object in a public field. Most subclasses leave that field null
/// and keep their value in a private field behind a read-only property. CEventSkillActionArgs
/// instead stores its skill ID in the inherited field, and CEventBreakableparam and
/// CAccessPortalInfoArgs expose public fields. PortalArgs does not derive from CEventBaseArgs; it
/// is a plain holder of portal type, target ID and optional portal data.
/// </summary>
public class PortalArgs
{
    public PortalType Type;
    public uint TargetID;
    /// <summary>
    /// Starts as null, so readers must handle a portal described only by its type and target ID.
    /// </summary>
    public DBMap.PortalData PortalData = null;
}


/// <summary>
/// 自定义EventArgs参数类
/// </summary>
public class CEventBaseArgs
{
	/// <summary>
	/// Untyped payload that readers must cast back to what the sender stored, for example a boxed
	/// UInt32 skill ID from CEventSkillActionArgs.
	/// </summary>
	public object arg;
	public CEventBaseArgs(object obj)
	{
		arg = obj;
	}
	/// <summary>
	/// Every subclass constructor here that does not assign arg itself runs this one implicitly, so
	/// their arg stays null.
	/// </summary>
	public CEventBaseArgs()
	{
		arg = null;
	}
}

public class CAccessPortalInfoArgs : CEventBaseArgs
{
    /// <summary>
    /// Filled in after construction because there is no constructor taking it; the inherited arg
    /// stays null.
    /// </summary>
    public string Error;
}

//公共传送类
public class CEventObjectArgs : CEventBaseArgs
{
	private UnitID mID;
    public CEventObjectArgs(UnitID id) { mID = id; }
	public UnitID UID { get { return mID; } }
}
//自定义UIWindow类参数
public class CEventUintArgs : CEventBaseArgs
{
    private uint muiValue;
	public CEventUintArgs(uint uiValue){muiValue = uiValue;}
	public uint getValue {get{return muiValue;}}
}

//自定义聊天参数
public class CEventChatArgs : CEventBaseArgs
{
    private RepChat msgRep;
    public CEventChatArgs(RepChat arg){msgRep = arg;}
    public RepChat RepChat { get{ return msgRep; }}
}

//自定义字符串参数
public class CEventStrArgs : CEventBaseArgs
{
	private string mStr;
	public CEventStrArgs(string str) { mStr = str; }
	public string Str { get { return mStr;} }
}
//自定义byte参数
public class CEventByteArgs : CEventBaseArgs
{
	private byte mbtValue;
	public CEventByteArgs(byte btValue) { mbtValue = btValue;}
	public byte BTValue { get { return mbtValue;} }
}

public class CEventTransferArgs : CEventBaseArgs
{
    /// <summary>
    /// Set once by a constructor and only readable afterwards through TargetActor.
    /// </summary>
    private global::Actor mkActor;
    private PortalType type;
    private UInt32 targetID;
    private DBMap.PortalData portalData;
    public CEventTransferArgs(PortalType t, UInt32 id, DBMap.PortalData portal, global::Actor kActor)
    {
        type = t;
        targetID = id;
        portalData = portal;
        mkActor = kActor;
    }

    /// <summary>
    /// Overload for a transfer with no portal record; the Portal property then returns null.
    /// </summary>
    public CEventTransferArgs(PortalType t, UInt32 id, global::Actor kActor)
    {
        type = t;
        targetID = id;
        portalData = null;
        mkActor = kActor;
    }

    public PortalType Type { get { return type; } }
    public UInt32 TargetID { get { return targetID; } }
    public DBMap.PortalData Portal { get { return portalData; } }
    public global::Actor TargetActor { get { return mkActor; } }
}
// 自定义事件窗口参数
public class CEventWndArgs : CEventBaseArgs
{
	private ly.ui.UIBaseWindow mWnd;
	public CEventWndArgs(ly.ui.UIBaseWindow wnd) { mWnd = wnd;}
	public ly.ui.UIBaseWindow Wnd { get { return mWnd; } }
}
// 自定义事件窗口参数
public class CEventActorArgs : CEventBaseArgs
{
	private global::Actor mAct;
	public CEventActorArgs(global::Actor act) { mAct = act;}
	public global::Actor Act { get { return mAct; } }
}

// 自定义事件参数
public class CEventUShortArgs : CEventBaseArgs
{
    private ushort musValue;
    public CEventUShortArgs(ushort usValue) { musValue = usValue; }
    public ushort GetValue { get { return musValue; } }
}

// 自定义事件参数
public class CEventSkillActionArgs : CEventBaseArgs
{
	/// <summary>
	/// Public and writable, unlike the private backing fields of most sibling classes.
	/// </summary>
	public int miActionIdx;
	public CEventSkillActionArgs(UInt32 uiSkillID, int iActionIdx)
	{
		// The skill ID is boxed into the inherited arg instead of a dedicated field, so handlers
		// must unbox it as UInt32 to read it.
		arg = uiSkillID;
		miActionIdx = iActionIdx;
	}
}

public class CEventBreakableparam : CEventBaseArgs
{
    /// <summary>
    /// Both values are public fields with no getter wrapper, so handlers can also overwrite them.
    /// </summary>
    public UInt32 muiBreakableID;
    public global::Actor mkActor;
    public CEventBreakableparam(UInt32 uiBreakableID, global::Actor kActor)
    {
        muiBreakableID = uiBreakableID;
        mkActor = kActor;
    }
}

}
