/*
 * Converts integer grid positions and float directions to and from the binary packet format of
 * ByteArray. Each type's FromBin reads x then y, the same order ToBin writes them in.
 */
using UnityEngine;
using Net;


//位置信息
namespace zenvodor.app
{
	public class Position
	{
		public int x;	//X坐标的偏移值
		public int y;
		
		public void FromBin(ByteArray bin)
		{
			bin.Get_(out x);
			bin.Get_(out y);
		}
		
		public byte[] ToBin()
		{
			ByteArray bin = new ByteArray();
			bin.Put(x);
			bin.Put(y);
			return bin.GetData();
		}

        public Position(int _x, int _y)
        {
            x = _x;
            y = _y;
        }

        public Position()
        {
            x = 0;
            y = 0;
        }
	}
	
	//方向信息
	public class Direction
	{
		public float x;	//X坐标的偏移值
		public float y;
		
		public void FromBin(ByteArray bin)
		{
			bin.Get_(out x);
			bin.Get_(out y);
		}
		
		/// <summary>
		/// The float pair is written in the same x-then-y order that FromBin reads.
		/// </summary>
		public byte[] ToBin()
		{
			ByteArray bin = new ByteArray();
			bin.Put(x);
			bin.Put(y);
			return bin.GetData();
		}
	}
}
