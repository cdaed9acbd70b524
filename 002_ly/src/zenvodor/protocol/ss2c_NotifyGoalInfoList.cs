/*
 * Decodes server notifications about goals, either as a counted list or as one update. After the
 * base header, both call GoalObjectInfo.FromBin for each entry.
 */
using UnityEngine;
using Net;
using zenvodor.app;
using zenvodor.app.unit;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		public class NotifyGoalInfoList : PackBaseSTC
		{
			public ushort goal_count;
			public GoalObjectInfo[] goal_infos;
			
			public NotifyGoalInfoList()
			{
				header = (ushort)E_PROTOCOL_BASE.NotifyGoalInfoList;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				
				bin.Get_(out goal_count);

				// The array is reallocated on every decode, and a count of zero leaves it empty.
				goal_infos = new GoalObjectInfo[goal_count];
				for( int i = 0 ; i < goal_count ; ++i )
				{
					goal_infos[i] = new GoalObjectInfo();
					goal_infos[i].FromBin( bin);
				}
			}
		}


		public class NotifyGoalInfoUpdate : PackBaseSTC
		{
			public GoalObjectInfo goal_info;

			public NotifyGoalInfoUpdate()
			{
				// The object is created here so that FromBin can fill it in place.
				goal_info = new GoalObjectInfo();
				header = (ushort)E_PROTOCOL_BASE.NotifyGoalInfoUpdate;
			}

			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				goal_info.FromBin( bin);
			}
		}

	}
}
