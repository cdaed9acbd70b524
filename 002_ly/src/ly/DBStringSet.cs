/*
 * Holds a text resource as an array of pieces split on a separator given to the constructor, and
 * resets to a single empty string on unload.
 */
using System;
using System.Runtime.CompilerServices;

namespace ly
{
	public class DBStringSet : DBTextResource	
	{
		private string[] mData;
		private string mSplitString;

        /// <summary>
        /// Returns the stored array itself, so changes made by callers show up in later reads.
        /// </summary>
        public string[] Data
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return mData;
            }
        }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public DBStringSet(string strName, string strPath, string split)
            : base(strName,strPath)
		{
		    // Before any parse, Data holds one empty string rather than no entries.
		    mData = new string[] {""};
            mSplitString = "\n";
            mSplitString = split;
		}

        [MethodImpl( MethodImplOptions.NoInlining )]
        public override void DoUnload()
        {
            mData = new string[] { "" };
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override void ParseData(string strData)
        {
            mData = strData.Split(new string[] { mSplitString }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
