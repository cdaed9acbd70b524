using System;
using Net;
using Xunit;

namespace Game.Tests.Protocol
{
	public class ByteArrayTests
	{
		[Fact]
		public void APeekLeavesTheReadPositionAndAShortBufferRefusesToRead()
		{
			ByteArray put = new ByteArray();
			put.Put((ushort)19021);
			put.Put(-5);
			put.Put("ab", 4);
			ByteArray bin = new ByteArray(put.GetData());

			ushort peek;
			bin.Get(out peek, 0);
			ushort header;
			bin.Get_(out header);
			int value;
			bin.Get_(out value);
			Assert.Equal(19021, peek);
			Assert.Equal(peek, header);
			Assert.Equal(-5, value);
			Assert.Equal("ab", bin.GetStringData(4));
			Assert.Throws<IndexOutOfRangeException>(() => bin.GetByteArray_(1));
		}
	}
}
