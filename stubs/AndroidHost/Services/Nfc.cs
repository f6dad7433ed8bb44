// Stand-in for Android.Nfc and Android.Nfc.Tech: NFC tags the device touches to the phone, NDEF messages and writing them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Nfc
{
	public partial class NfcAdapter
	{
		public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
		public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
		public const string ExtraTag = "android.nfc.extra.TAG";
		public const string ExtraNdefMessages = "android.nfc.extra.NDEF_MESSAGES";

		internal static NfcAdapter instance;
		// The activity that holds foreground dispatch, with what it asked for.
		internal static Activity dispatchActivity;
		internal static PendingIntent dispatchIntent;
		internal static IntentFilter[] dispatchFilters;

		public static NfcAdapter GetDefaultAdapter(Context context)
		{
			// Always returns the one shared adapter and ignores the context; Android returns null
			// on a device without NFC.
			return instance ?? (instance = new NfcAdapter());
		}

		public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
		{
			if (activity == null || intent == null)
				throw new Java.Lang.NullPointerException();
			dispatchActivity = activity;
			dispatchIntent = intent;
			// techLists is not kept, so no tech-list filtering applies here.
			dispatchFilters = filters;
		}

		public void DisableForegroundDispatch(Activity activity)
		{
			if (dispatchActivity == activity)
			{
				dispatchActivity = null;
				dispatchIntent = null;
				dispatchFilters = null;
			}
		}
	}

	// A tag in the phone's field: blank (formatable) or holding an NDEF message.
	public partial class Tag : Java.Lang.Object, IParcelable
	{
		internal bool isNdef;
		internal bool writable = true;
		internal NdefMessage message;
		/// <summary>
		/// Every tag here reports this same capacity, whereas Android reports each tag's own.
		/// </summary>
		internal int maxSize = 137;
		// Prints what the tag holds after a write.
		internal void Written()
		{
			AndroidHost.Device.Print("nfc: tag holds " + string.Join(", ", message.GetRecords().Select(r => r.Describe())) + (writable ? "" : " (read-only)"));
		}
	}

	public partial class NdefRecord : Java.Lang.Object
	{
		public const short TnfMimeMedia = 2;

		readonly short tnf;
		readonly byte[] type, id, payload;

		public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
		{
			// No check of tnf against type, id and payload is made here; Android's constructor
			// throws IllegalArgumentException for an invalid combination.
			this.tnf = tnf;
			this.type = type ?? new byte[0];
			this.id = id ?? new byte[0];
			this.payload = payload ?? new byte[0];
		}

		public static NdefRecord CreateMime(string mimeType, byte[] mimeData)
		{
			// Only lower-cases the type; Android also strips parameters after ';' and throws
			// IllegalArgumentException for an empty type or one without a major type.
			return new NdefRecord(TnfMimeMedia, Encoding.ASCII.GetBytes(mimeType.ToLowerInvariant()), null, mimeData);
		}

		public byte[] GetPayload() => (byte[])payload.Clone();

		internal string ToMimeType() => tnf == TnfMimeMedia ? Encoding.ASCII.GetString(type).ToLowerInvariant() : null;

		internal string Describe() => Encoding.ASCII.GetString(type) + " \"" + Encoding.UTF8.GetString(payload) + "\"";

		// One record in the NDEF wire format: header, lengths, type, id, payload.
		internal void Write(Stream s, bool first, bool last)
		{
			bool shortRecord = payload.Length < 256;
			s.WriteByte((byte)((first ? 0x80 : 0) | (last ? 0x40 : 0) | (shortRecord ? 0x10 : 0) | (id.Length > 0 ? 0x08 : 0) | (tnf & 7)));
			s.WriteByte((byte)type.Length);
			if (shortRecord)
				s.WriteByte((byte)payload.Length);
			else
				s.Write(new[] { (byte)(payload.Length >> 24), (byte)(payload.Length >> 16), (byte)(payload.Length >> 8), (byte)payload.Length }, 0, 4);
			if (id.Length > 0)
				s.WriteByte((byte)id.Length);
			s.Write(type, 0, type.Length);
			s.Write(id, 0, id.Length);
			s.Write(payload, 0, payload.Length);
		}
	}

	public partial class NdefMessage : Java.Lang.Object, IParcelable
	{
		readonly NdefRecord[] records;

		public NdefMessage(NdefRecord[] records)
		{
			if (records == null || records.Length == 0)
				throw new ArgumentException("must have at least one record");
			this.records = (NdefRecord[])records.Clone();
		}

		public NdefRecord[] GetRecords() => (NdefRecord[])records.Clone();

		public byte[] ToByteArray()
		{
			var s = new MemoryStream();
			for (int i = 0; i < records.Length; i++)
				records[i].Write(s, i == 0, i == records.Length - 1);
			return s.ToArray();
		}
	}
}

namespace Android.Nfc.Tech
{
	public partial class Ndef : Java.Lang.Object
	{
		readonly Tag tag;
		bool connected;

		Ndef(Tag tag)
		{
			this.tag = tag;
		}

		public static Ndef Get(Tag tag) => tag != null && tag.isNdef ? new Ndef(tag) : null;

		public bool IsWritable => tag.writable;
		public int MaxSize => tag.maxSize;

		public void Connect()
		{
			connected = true;
		}

		public void Close()
		{
			connected = false;
		}

		public void WriteNdefMessage(NdefMessage msg)
		{
			if (!connected)
				throw new Java.Lang.IllegalStateException("Call connect() first!");
			if (!tag.writable)
				throw new Java.IO.IOException("Tag is read-only");
			if (msg.ToByteArray().Length > tag.maxSize)
				throw new Java.IO.IOException("Tag has too little space");
			tag.message = msg;
			tag.Written();
		}
	}

	public partial class NdefFormatable : Java.Lang.Object
	{
		readonly Tag tag;
		bool connected;

		NdefFormatable(Tag tag)
		{
			this.tag = tag;
		}

		public static NdefFormatable Get(Tag tag) => tag != null && !tag.isNdef ? new NdefFormatable(tag) : null;

		public void Connect()
		{
			connected = true;
		}

		public void Close()
		{
			connected = false;
		}

		// Formats the blank tag with the message and locks it.
		public void FormatReadOnly(NdefMessage msg)
		{
			if (!connected)
				throw new Java.Lang.IllegalStateException("Call connect() first!");
			if (msg.ToByteArray().Length > tag.maxSize)
				throw new Java.IO.IOException("Tag has too little space");
			tag.isNdef = true;
			tag.message = msg;
			tag.writable = false;
			tag.Written();
		}
	}
}
