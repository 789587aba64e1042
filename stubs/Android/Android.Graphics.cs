// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables: Color, Bitmap / BitmapFactory
// (decoded and encoded by the StbImageSharp / StbImageWriteSharp packages), Paint, Canvas, Rect, ColorDrawable.
using System;
using System.Globalization;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
	/// <summary>An ARGB colour.</summary>
	public struct Color
	{
		readonly int _argb;
		public Color(int argb) { _argb = argb; }

		public static Color White => new Color(unchecked((int)0xFFFFFFFF));

		/// <summary>#RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string colorString)
		{
			var v = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
			return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
		}

		public static implicit operator int(Color c) => c._argb;
		public override string ToString() => "#" + _argb.ToString("X8");
	}

	/// <summary>An image in memory as RGBA bytes.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		readonly byte[] _rgba;

		internal Bitmap(byte[] rgba, int width, int height) { _rgba = rgba; Width = width; Height = height; }

		public int Width { get; }
		public int Height { get; }

		internal static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight)
		{
			var data = new byte[dstWidth * dstHeight * 4];
			for (int y = 0; y < dstHeight; y++)
				for (int x = 0; x < dstWidth; x++)
					Buffer.BlockCopy(src._rgba, ((y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth) * 4, data, (y * dstWidth + x) * 4, 4);
			return new Bitmap(data, dstWidth, dstHeight);
		}

		/// <summary>Writes the image in the format (JPEG, the one the app uses) with the quality to the stream.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			new ImageWriter().WriteJpg(_rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
			return true;
		}

		public sealed class CompressFormat
		{
			CompressFormat() { }
			public static CompressFormat Jpeg { get; } = new CompressFormat();
		}
	}

	/// <summary>Decodes JPEG/PNG/BMP/GIF images, optionally sampled down.</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public int InSampleSize { get; set; }
		}

		/// <summary>Null when the stream holds no image it can decode; InSampleSize (rounded down to a power of 2) divides the size.</summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			try
			{
				var image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				var bitmap = new Bitmap(image.Data, image.Width, image.Height);
				var sample = 1;
				while (sample * 2 <= (opts?.InSampleSize ?? 1)) sample *= 2;
				return sample > 1 ? Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, image.Width / sample), Math.Max(1, image.Height / sample)) : bitmap;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

	public sealed class Rect : Java.Lang.Object { }

	[Flags]
	public enum PaintFlags { AntiAlias = 1 }

	/// <summary>Text size and colour for drawing; text width is estimated from the size.</summary>
	public class Paint : Java.Lang.Object
	{
		public Paint(PaintFlags flags) { Flags = flags; }
		public PaintFlags Flags { get; set; }
		public float TextSize { get; set; } = 12;
		public Color Color { get; set; } = new Color(unchecked((int)0xFF000000));
		public float MeasureText(string text) => text.Length * TextSize * 0.55f;

		public class FontMetricsInt : Java.Lang.Object { }
	}

	/// <summary>Drawing target; the stand-in keeps the texts drawn on it.</summary>
	public class Canvas : Java.Lang.Object
	{
		internal readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();
		public void DrawText(string text, float x, float y, Paint paint) => Texts.Add(text);
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object { }

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; }
		public override string ToString() => "color " + Color;
	}
}
