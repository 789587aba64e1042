// Stand-in for Mono.Android's Java.Lang, Java.IO and Java.Interop: the Java base object the app subclasses,
// char sequences, Java exceptions, java.io.File over the file system, BufferedInputStream over a stream.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Base of every Java-side object.</summary>
	public class Object : IDisposable
	{
		public Object() { }
		/// <summary>
		/// The handle and ownership are ignored in this stub, unlike Mono.Android, where this
		/// constructor wraps an existing JNI handle.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer) { }
		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
		protected virtual void Dispose(bool disposing) { }
	}

	public interface ICharSequence : IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		ICharSequence SubSequenceFormatted(int start, int end);
		string ToString();
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _value;
		public String(string value) { _value = value ?? ""; }
		public char CharAt(int index) => _value[index];
		public int Length() => _value.Length;
		public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
		public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => _value;
	}

	public class Exception : System.Exception
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public void PrintStackTrace() => Console.Error.WriteLine(this);
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	/// <summary>Marks an int parameter as carrying a generated enum.</summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
	public static class ICharSequenceExtensions
	{
		public static string SubSequence(this ICharSequence text, int start, int end) => text.ToString().Substring(start, end - start);
	}
}

namespace Java.Interop
{
	/// <summary>Exports a static method as the Java field of that name (e.g. a Parcelable's CREATOR).</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportFieldAttribute : Attribute
	{
		public ExportFieldAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}

namespace Java.IO
{
	/// <summary>java.io.File: a path on the file system.</summary>
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }
		public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }
		public string AbsolutePath { get; }
		/// <summary>
		/// Path gives the full path built in the constructor in this stub, unlike java.io.File,
		/// whose getPath keeps the path as it was given.
		/// </summary>
		public string Path => AbsolutePath;
		public string Name => System.IO.Path.GetFileName(AbsolutePath);
		public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
		/// <summary>
		/// Directory.CreateDirectory also makes any missing parent folders, so this stub succeeds
		/// where java.io.File.mkdir returns false because a parent is missing.
		/// </summary>
		public bool Mkdir()
		{
			if (Exists()) return false;
			Directory.CreateDirectory(AbsolutePath);
			return true;
		}
		public long Length() => System.IO.File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0;
		public bool Delete()
		{
			if (System.IO.File.Exists(AbsolutePath)) System.IO.File.Delete(AbsolutePath);
			else if (Directory.Exists(AbsolutePath) && !Directory.EnumerateFileSystemEntries(AbsolutePath).Any()) Directory.Delete(AbsolutePath);
			else return false;
			return true;
		}
		public File[] ListFiles() => Directory.Exists(AbsolutePath) ? Directory.GetFileSystemEntries(AbsolutePath).Select(p => new File(p)).ToArray() : null;
		public override string ToString() => AbsolutePath;
	}

	/// <summary>A buffered reader over the stream it wraps.</summary>
	public class BufferedInputStream : Java.Lang.Object
	{
		readonly Stream _in;
		public BufferedInputStream(Stream stream) { _in = new BufferedStream(stream); }
		public Task<int> ReadAsync(byte[] buffer, int offset, int length) => _in.ReadAsync(buffer, offset, length);
		protected override void Dispose(bool disposing) { if (disposing) _in.Dispose(); }
	}
}
