/*
 * Decodes a team sequence update by reading the base packet fields, then filling the
 * TeamInstanceProcess that the constructor allocates.
 */
using UnityEngine;
using Net;
using zenvodor.app;
using zenvodor.app.unit;
using zenvodor.app.team;

namespace zenvodor.protocol
{
	public partial class ss2c
	{
		public partial class NotifyTeamUpdateSequenceInfo : PackBaseSTC
		{
			public NotifyTeamUpdateSequenceInfo()
			{
				process_info = new TeamInstanceProcess();
				header = (ushort)E_PROTOCOL_BASE.NotifyTeamUpdateSequenceInfo;
			}
			
			public void FromBin(ByteArray bin)
			{
				base.FromBin(bin);
				process_info.FromBin(bin);
			}
		}
		
	}

}
