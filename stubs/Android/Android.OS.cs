// Stand-in for Mono.Android's Android.OS: Bundle (a key/value map), Parcel (an in-memory queue of values),
// the Parcelable contracts, Build.VERSION and the window token.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.OS
{
	/// <summary>Key/value state handed between activities and kept across recreation.</summary>
	public class Bundle : Java.Lang.Object
	{
		internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

		public bool ContainsKey(string key) => Values.ContainsKey(key);
		public void PutAll(Bundle bundle) { foreach (var e in bundle.Values) Values[e.Key] = e.Value; }
		T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public void PutString(string key, string value) => Values[key] = value;
		public string GetString(string key) => Get<string>(key, null);
		public string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public void PutInt(string key, int value) => Values[key] = value;
		public int GetInt(string key) => Get(key, 0);
		public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public long GetLong(string key) => Get(key, 0L);
		public void PutBoolean(string key, bool value) => Values[key] = value;
		public bool GetBoolean(string key) => Get(key, false);
		public bool GetBoolean(string key, bool defaultValue) => Get(key, defaultValue);
		public void PutParcelable(string key, IParcelable value) => Values[key] = value;
		public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
	}

	public enum BuildVersionCodes { P = 28 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>The stand-in device reports Android 9 (API 28).</summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
		}
	}

	[Flags]
	public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

	public interface IParcelable
	{
		int DescribeContents();
		void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
	}

	public interface IParcelableCreator
	{
		Java.Lang.Object CreateFromParcel(Parcel source);
		Java.Lang.Object[] NewArray(int size);
	}

	/// <summary>Values written in order and read back in the same order.</summary>
	public sealed class Parcel : Java.Lang.Object
	{
		readonly List<object> _values = new List<object>();
		int _read;

		/// <summary>
		/// Reading past the last written value throws here, and the casts in ReadString, ReadInt
		/// and ReadLong throw when a value of another type was written at that place; Android's
		/// Parcel does not throw past the end and gives 0 or null instead.
		/// </summary>
		object Read() => _values[_read++];

		public void WriteString(string value) => _values.Add(value);
		public string ReadString() => (string)Read();
		public void WriteInt(int value) => _values.Add(value);
		public int ReadInt() => (int)Read();
		public void WriteLong(long value) => _values.Add(value);
		public long ReadLong() => (long)Read();

		public void WriteTypedList(IList list)
		{
			WriteInt(list?.Count ?? -1);
			if (list != null)
				foreach (IParcelable p in list) p.WriteToParcel(this, ParcelableWriteFlags.None);
		}

		public IList CreateTypedArrayList(IParcelableCreator creator)
		{
			var count = ReadInt();
			if (count < 0) return null;
			var list = new List<Java.Lang.Object>();
			for (int i = 0; i < count; i++) list.Add(creator.CreateFromParcel(this));
			return list;
		}
	}

	/// <summary>Identifies a window, e.g. to hide the keyboard shown for it.</summary>
	public interface IBinder { }
}
