/*
 * Gives typed access to an INI-style text resource holding a version string and numbered photo
 * paths. Setting Version saves the resource immediately. BillboardCount is parsed once and cached,
 * with -1 meaning not yet read; an unparsable value becomes 0.
 */
using UnityEngine;

namespace ly
{
	public class PhotoInfoCfgs : IniCfgTextResource
	{
		public string Version
		{
			get { return GetValue("Version"); }
			set { SetValue("Version", value); Save(); }
		}

		int miBillBoardCount;
		public int BillboardCount
		{
			get 
            { 
                if (miBillBoardCount == -1)
                {
                    if (!int.TryParse(GetValue("BillboardCount"), out miBillBoardCount))
                    {
                        miBillBoardCount = 0;
                    }
                }
                return miBillBoardCount; 
            }        
		}

		public string GetPhotoPath(int i)
		{
            // This compares against the cached field rather than the property, so the result
            // depends on whether BillboardCount has been read. An index equal to the count is
            // accepted.
            if (i <= miBillBoardCount)
            {
                return GetValue("photo_" + i);
            }
            else
            {
                return string.Empty;
            }
		}

		public PhotoInfoCfgs (string strName, string strPath):base(strName, strPath)
		{
            miBillBoardCount = -1;
		}
	}
}
