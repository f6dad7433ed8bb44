// Stand-in for the phone's outside world (camera view, NFC field, location switch, Firebase, WorkManager's scheduler): the device's service commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Hardware;
using Android.Nfc;
using AndroidX.Work;
using ZXing;
using ZXing.QrCode;

namespace AndroidHost
{
	public static partial class Device
	{
#pragma warning disable CA2255
		[System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
		internal static void HookServices()
		{
			Resetting += ResetServices;
			Context.SystemServices[Context.LocationService] = c => Android.Locations.LocationManager.Instance;
			Context.SystemServices[Context.JobSchedulerService] = c => jobScheduler ?? (jobScheduler = new Android.App.Job.JobScheduler());
		}

		static void ResetServices()
		{
			lock (Camera.opened)
				Camera.opened.Clear();
			NfcAdapter.instance = null;
			NfcAdapter.dispatchActivity = null;
			NfcAdapter.dispatchIntent = null;
			NfcAdapter.dispatchFilters = null;
			lock (WorkManager.unique)
				WorkManager.unique.Clear();
			Firebase.Iid.FirebaseInstanceId.instance = null;
			Microsoft.AppCenter.AppCenter.Reset();
			Android.App.NotificationManager.instance = null;
			Android.Locations.LocationManager.instance = null;
			Android.Locations.LocationManager.enabled = true;
			jobScheduler = null;
			lock (services)
				services.Clear();
		}

		// The app's services, created once and kept while the app runs, as Android keeps a started service.
		static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		static Android.App.Job.JobScheduler jobScheduler;

		// The camera whose preview is running sees a QR code of the text: one NV21 frame at its preview size.
		public static void SeeQrCode(string text)
		{
			Camera camera;
			lock (Camera.opened)
				camera = Camera.opened.FirstOrDefault(c => c.previewing && c.display != null && c.previewCallback != null);
			if (camera == null)
			{
				Print("camera: no preview is running");
				return;
			}
			int w = camera.CurrentPreviewSize.Width, h = camera.CurrentPreviewSize.Height;
			int size = Math.Min(h, w) * 3 / 4;
			var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.CHARACTER_SET, "UTF-8" }, { EncodeHintType.MARGIN, 2 } };
			var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, size, size, hints);
			var frame = new byte[w * h * 3 / 2];
			for (int i = 0; i < w * h; i++)
				frame[i] = 235;
			for (int i = w * h; i < frame.Length; i++)
				frame[i] = 128;
			int left = (w - matrix.Width) / 2, top = (h - matrix.Height) / 2;
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					if (matrix[x, y])
						frame[(top + y) * w + left + x] = 16;
			var callback = camera.previewCallback;
			Post(() => callback.OnPreviewFrame(frame, camera));
		}

		// A tag touches the phone: with text an NDEF tag holding one app/mtc record of it, without a blank formatable tag.
		public static void TouchNfc(string textOrNull)
		{
			var tag = new Tag();
			if (textOrNull != null)
			{
				tag.isNdef = true;
				tag.message = new NdefMessage(new[] { NdefRecord.CreateMime("app/mtc", Encoding.UTF8.GetBytes(textOrNull)) });
			}
			var activity = NfcAdapter.dispatchActivity;
			var pending = NfcAdapter.dispatchIntent;
			var filters = NfcAdapter.dispatchFilters;
			if (activity == null || activity != TopActivity)
			{
				Print("nfc: no app takes the tag");
				return;
			}
			// As Android's dispatch: the NDEF intent with the record's type if a filter takes it, else the plain tag intent.
			var intent = new Intent { Component = pending.intent.Component, Flags = pending.intent.Flags };
			intent.PutExtras(pending.intent.Extras);
			intent.Action = NfcAdapter.ActionNdefDiscovered;
			intent.Type = tag.message?.GetRecords()[0].ToMimeType();
			if (intent.Type == null || !Matches(filters, intent))
			{
				intent.Action = NfcAdapter.ActionTagDiscovered;
				intent.Type = null;
				if (!Matches(filters, intent))
				{
					Print("nfc: no app takes the tag");
					return;
				}
			}
			intent.PutExtra(NfcAdapter.ExtraTag, tag);
			if (tag.message != null)
				intent.PutExtra(NfcAdapter.ExtraNdefMessages, new Android.OS.IParcelable[] { tag.message });
			Post(() => pending.context.StartActivity(intent));
		}

		static bool Matches(IntentFilter[] filters, Intent intent)
		{
			return filters == null || filters.Any(f => f.Matches(intent));
		}

		// The phone's location switch.
		public static void SetGps(bool on)
		{
			Android.Locations.LocationManager.Instance.Switch(on);
		}

		// A Firebase data message reaches the app's messaging service.
		public static void PushData(string key, string value)
		{
			var message = new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { { key, value } });
			RunService<Firebase.Messaging.FirebaseMessagingService>(s => s.OnMessageReceived(message));
		}

		// Firebase hands the app a new registration token.
		public static void NewToken(string token)
		{
			Firebase.Iid.FirebaseInstanceId.Instance.Token = token;
			RunService<Firebase.Messaging.FirebaseMessagingService>(s => s.OnNewToken(token));
			RunService<Firebase.Iid.FirebaseInstanceIdService>(s => s.OnTokenRefresh());
		}

		// Creates the app's subclass of T and runs the call on a worker thread, as Firebase does.
		static void RunService<T>(Action<T> call) where T : class
		{
			var type = AppTypes().FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t != typeof(T));
			if (type == null)
			{
				Print("firebase: the app has no " + typeof(T).Name);
				return;
			}
			T service;
			lock (services)
			{
				if (!services.TryGetValue(type, out var running))
					services[type] = running = Activator.CreateInstance(type);
				service = (T)running;
			}
			var error = RunOffUiThread(() => call(service));
			if (error != null)
				throw new TargetInvocationException(error);
		}

		// Runs work on its own thread and keeps the UI queue going until it ends.
		static Exception RunOffUiThread(Action work)
		{
			Exception error = null;
			var thread = new Thread(() =>
			{
				try
				{
					work();
				}
				catch (Exception ex)
				{
					error = ex;
				}
			});
			thread.IsBackground = true;
			thread.Start();
			while (!thread.Join(20))
				if (IsUiThread)
					RunUntilIdle();
			return error;
		}

		static IEnumerable<Type> AppTypes() => App.GetTypes().Where(t => !t.IsAbstract);

		// Prints the unique work WorkManager keeps.
		public static void ListWork()
		{
			List<KeyValuePair<string, PeriodicWorkRequest>> work;
			lock (WorkManager.unique)
				work = new List<KeyValuePair<string, PeriodicWorkRequest>>(WorkManager.unique);
			if (work.Count == 0)
				Print("work: none");
			foreach (var w in work)
				Print("work: " + w.Key + (w.Key == w.Value.workerType.Name ? "" : " (" + w.Value.workerType.Name + ")") + " every " + w.Value.interval.TotalMinutes + " min");
		}

		// Runs a worker now, by its class name or unique work name, and prints its result.
		public static void RunWork(string workerName)
		{
			Type type;
			lock (WorkManager.unique)
				type = WorkManager.unique.Where(p => p.Key == workerName).Select(p => p.Value.workerType).FirstOrDefault();
			type = type ?? AppTypes().FirstOrDefault(t => typeof(Worker).IsAssignableFrom(t) && (t.Name == workerName || t.FullName == workerName));
			if (type == null)
			{
				Print("work: no worker " + workerName);
				return;
			}
			var worker = (Worker)Activator.CreateInstance(type, Android.App.Application.Context, new WorkerParameters());
			ListenableWorker.Result result = null;
			var error = RunOffUiThread(() => result = worker.DoWork());
			Print("work: " + type.Name + " " + (error == null ? result.ToString() : "Failure (" + error.GetType().Name + ": " + error.Message + ")"));
		}
	}
}
