/*
 * Serializable notice record holding a 64-bit index, a name and a description.
 */
using System;
using UnityEngine;

namespace ly
{
	[Serializable()]
	public class NoticeSystemInfo
	{
		public UInt64 notice_idx;
		public string name;
		public string description;
	};
}
