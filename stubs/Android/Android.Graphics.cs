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
		public Color(int argb) { ToArgb = argb; }
		public int ToArgb { get; }
		public byte A => (byte)(ToArgb >> 24);
		public byte R => (byte)(ToArgb >> 16);
		public byte G => (byte)(ToArgb >> 8);
		public byte B => (byte)ToArgb;

		public static Color White => new Color(unchecked((int)0xFFFFFFFF));

		/// <summary>#RRGGBB or #AARRGGBB.</summary>
		public static Color ParseColor(string colorString)
		{
			var v = uint.Parse(colorString.TrimStart('#'), NumberStyles.HexNumber);
			return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
		}

		public static implicit operator int(Color c) => c.ToArgb;
		public override string ToString() => "#" + ToArgb.ToString("X8");
	}

	/// <summary>An image in memory as RGBA bytes.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		byte[] _rgba;

		internal Bitmap(byte[] rgba, int width, int height) { _rgba = rgba; Width = width; Height = height; }

		public int Width { get; }
		public int Height { get; }

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var data = new byte[dstWidth * dstHeight * 4];
			for (int y = 0; y < dstHeight; y++)
				for (int x = 0; x < dstWidth; x++)
					Buffer.BlockCopy(src._rgba, ((y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth) * 4, data, (y * dstWidth + x) * 4, 4);
			return new Bitmap(data, dstWidth, dstHeight);
		}

		/// <summary>Writes the image as JPEG (with the quality) or PNG to the stream.</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var writer = new ImageWriter();
			if (format == CompressFormat.Png) writer.WritePng(_rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			else writer.WriteJpg(_rgba, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
			return true;
		}

		public void Recycle() => _rgba = null;

		public sealed class CompressFormat
		{
			readonly string _name;
			CompressFormat(string name) { _name = name; }
			public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
			public static CompressFormat Png { get; } = new CompressFormat("PNG");
			public override string ToString() => _name;
		}
	}

	/// <summary>Decodes JPEG/PNG/BMP/GIF images, optionally only their size or sampled down.</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName)) return null;
			using (var s = File.OpenRead(pathName)) return DecodeStream(s, null, opts);
		}

		public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);

		/// <summary>Null when the stream holds no image it can decode, or when only the bounds were asked for.</summary>
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			try
			{
				if (opts?.InJustDecodeBounds == true)
				{
					var info = ImageInfo.FromStream(stream);
					opts.OutWidth = info?.Width ?? -1;
					opts.OutHeight = info?.Height ?? -1;
					return null;
				}
				var image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				var bitmap = new Bitmap(image.Data, image.Width, image.Height);
				var sample = 1;
				while (sample * 2 <= (opts?.InSampleSize ?? 1)) sample *= 2;
				if (sample > 1) bitmap = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, image.Width / sample), Math.Max(1, image.Height / sample), false);
				if (opts != null) { opts.OutWidth = bitmap.Width; opts.OutHeight = bitmap.Height; }
				return bitmap;
			}
			catch (Exception)
			{
				if (opts != null) opts.OutWidth = opts.OutHeight = -1;
				return null;
			}
		}
	}

	public sealed class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 1, FakeBoldText = 32 }

	/// <summary>Text size and colour for drawing; text width is estimated from the size.</summary>
	public class Paint : Java.Lang.Object
	{
		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }
		public PaintFlags Flags { get; set; }
		public float TextSize { get; set; } = 12;
		public Color Color { get; set; } = new Color(unchecked((int)0xFF000000));
		public float MeasureText(string text) => text.Length * TextSize * 0.55f;

		public class FontMetricsInt : Java.Lang.Object
		{
			public int Ascent, Descent, Top, Bottom, Leading;
		}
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
