/*
 * Reads and writes named entries of an INI-style client configuration through the base class's
 * GetValue and SetValue. Each setter persists with Save on every assignment. ClientUrl picks its
 * key by the running platform, and BillboardCount parses its entry once and caches it.
 */
using System.Runtime.CompilerServices;


namespace ly
{
    public class ClientInfoCfg : IniCfgTextResource
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        public ClientInfoCfg(string strName, string strPath)
            : base(strName, strPath)
        {
            // -1 means the billboard count has not been read yet; the first BillboardCount access
            // replaces it.
            miBillBoardCount = -1;
        }

		private int miBillBoardCount;

        public string ClientVersion
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return GetValue("ClientVersion"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue("ClientVersion", value); Save(); }
        }

        public string BundleVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue("BundleVersion"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue("BundleVersion", value); Save(); }
        }

        public string ClientUrl
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get 
            { 
                // The platform enum is cast to its number, so a platform with value 2 reads the
                // key ClientUrl_2.
                string strPath = "ClientUrl_" + ( uint ) Game.GetInstance().Platform;
                return GetValue( strPath );

            }
        }

		public int BillboardCount
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get 
			{ 
				if( miBillBoardCount == -1 )
				{
					// A missing or non-numeric entry caches 0, so the parse is not retried on
					// later reads.
					if(int.TryParse(GetValue("BillboardCount"),out miBillBoardCount) == false)
						miBillBoardCount = 0;
				}
				return  miBillBoardCount;

			}
		}
    }
}
