// Stand-in for the HTML rendering engine that draws NGUIHTML labels: its global settings (logger, drawing device,
// link colours, and the message a tapped link sends to its object). Nothing is drawn.
namespace HTMLEngine
{
	public abstract class HtLogger
	{
	}

	public abstract class HtDevice
	{
	}

	public struct HtColor
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		/// <summary>"#RRGGBB" or "#RRGGBBAA".</summary>
		public static HtColor Parse(string text)
		{
			string hex = text.TrimStart('#');
			HtColor c = new HtColor { A = 255 };
			c.R = System.Convert.ToByte(hex.Substring(0, 2), 16);
			c.G = System.Convert.ToByte(hex.Substring(2, 2), 16);
			c.B = System.Convert.ToByte(hex.Substring(4, 2), 16);
			if (hex.Length >= 8) c.A = System.Convert.ToByte(hex.Substring(6, 2), 16);
			return c;
		}
	}

	public static class HtEngine
	{
		public static HtLogger Logger;
		public static HtDevice Device;
		public static HtColor LinkHoverColor;
		public static float LinkPressedFactor = 1f;
		/// <summary>The message a tapped link sends to the label's object, with the link's target.</summary>
		public static string LinkFunctionName = "";

		public static void RegisterLogger(HtLogger logger)
		{
			Logger = logger;
		}

		public static void RegisterDevice(HtDevice device)
		{
			Device = device;
		}
	}
}

namespace HTMLEngine.Unity3D
{
	/// <summary>Writes the engine's messages to the engine log.</summary>
	public class Unity3DLogger : HtLogger
	{
	}
}

namespace HTMLEngine.NGUI
{
	/// <summary>Draws through the widget library (nothing is drawn).</summary>
	public class NGUIDevice : HtDevice
	{
	}
}
