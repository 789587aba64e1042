// Stand-in for Mono.Android's Android.Text (Html.FromHtml to plain text, SpannableString, the text change
// event), Android.Text.Style (the span bases the app subclasses) and the Android.Text.Method / Android.Text.Util
// namespaces the app's using directives name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
	public enum SpanTypes { ExclusiveExclusive = 33 }

	public interface ISpanned : ICharSequence { }
	public interface ISpannable : ISpanned
	{
		void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
	}

	/// <summary>Text with style spans over ranges of it.</summary>
	public class SpannableString : Java.Lang.Object, ISpannable
	{
		readonly string _text;
		internal readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();

		public SpannableString(string source) { _text = source ?? ""; }
		public SpannableString(ICharSequence source) : this(source?.ToString()) { }

		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > _text.Length || start > end) throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
			Spans.Add((what, start, end));
		}

		public char CharAt(int index) => _text[index];
		public int Length() => _text.Length;
		public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(_text.Substring(start, end - start));
		public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => _text;
	}

	public static class Html
	{
		/// <summary>The text of the HTML: tags dropped, entities decoded, line breaks for br and block ends.</summary>
		public static ISpanned FromHtml(string source)
		{
			var s = Regex.Replace(source ?? "", @"\s+", " ");
			s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"</(p|div|h\d|ul|ol)>\s*", "\n\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<li[^>]*>", "\n• ", RegexOptions.IgnoreCase);
			s = WebUtility.HtmlDecode(Regex.Replace(s, @"<[^>]*>", ""));
			return new SpannableString(Regex.Replace(s, @" *\n *", "\n").Trim());
		}
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object { }

	public abstract class MetricAffectingSpan : CharacterStyle { }

	/// <summary>A span that runs OnClick when its text is tapped.</summary>
	public abstract class ClickableSpan : CharacterStyle
	{
		public abstract void OnClick(View widget);
	}

	/// <summary>A span drawn in place of its text, GetSize wide.</summary>
	public abstract class ReplacementSpan : MetricAffectingSpan
	{
		public abstract void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint);
		public abstract int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm);
	}
}

namespace Android.Text.Method
{
	/// <summary>Named by the app's using directives only.</summary>
	public interface IMovementMethod { }
}

namespace Android.Text.Util
{
	/// <summary>Named by the app's using directives only.</summary>
	public static class Linkify { }
}
