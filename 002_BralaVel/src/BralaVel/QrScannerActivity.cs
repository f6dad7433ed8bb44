using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Nfc;
using Android.OS;
using Android.Views;
using Android.Widget;
using BralaVel.Resources.Classes.AndroidActivity;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppAnalytics;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using com.bralavel.mobile.shared.UI_Helper;
using com.bralavel.mobile.shared.ui.navigation;
using InterceptCustomLocalized;

namespace BralaVel
{
	/// <summary>
	/// The scanner: badges seen by the camera or touched by NFC clock employees in or out, in the
	/// mode of the in/out toggle. Opened with the extra ReturnToJobInstance it closes after the
	/// first scan that clocks an employee.
	/// </summary>
	[Activity(Label = "Scanner", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
	public class QrScannerActivity : ActivityExtended
	{
		/// <summary>
		/// The reader decodes no frame within 250 ms of this.
		/// </summary>
		public DateTime lastSuccessfullScanUtc = DateTime.UtcNow.AddDays(-1);

		QrReaderLegacy reader;
		FrameLayout cameraPreview;
		NfcAdapter nfcAdapter;
		bool returnToJobInstance;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.QrScanner);

			returnToJobInstance = Intent.GetStringExtra("ReturnToJobInstance") == bool.TrueString;
			cameraPreview = FindViewById<FrameLayout>(Resource.Id.cameraPreview);

			FindViewById<Button>(Resource.Id.buttonMode).Click += ButtonMode_Click;
			FindViewById<Button>(Resource.Id.buttonSwitchCamera).Click += ButtonSwitchCamera_Click;
			FindViewById<Button>(Resource.Id.buttonTorch).Click += ButtonTorch_Click;
			FindViewById<Button>(Resource.Id.buttonEmployees).Click += (s, e) => StartActivity(typeof(DisplayEmployeesClockedInToThisDevice));
			FindViewById<Button>(Resource.Id.buttonJobs).Click += (s, e) => StartActivity(typeof(DisplayJobsActiveOnThisDevice));

			if (PackageManager.HasSystemFeature(PackageManager.FeatureNfc))
				nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
		}

		protected override void OnResume()
		{
			base.OnResume();

			ShowMode();
			StartReader();
			// Clock entries carry the last location when one is required.
			GlobalApplication.TryStartLocationService();

			if (nfcAdapter != null)
			{
				// Tags found while this screen is in front come to OnNewIntent.
				var tagDetected = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);
				var pendingIntent = PendingIntent.GetActivity(this, 0, tagDetected, PendingIntentFlags.Mutable);
				var filter = new IntentFilter(NfcAdapter.ActionTagDiscovered);
				var filter2 = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
				filter2.AddDataType("app/mtc");
				nfcAdapter.EnableForegroundDispatch(this, pendingIntent, new IntentFilter[] { filter, filter2 }, null);
			}
		}

		protected override void OnPause()
		{
			nfcAdapter?.DisableForegroundDispatch(this);
			StopReader();
			base.OnPause();
		}

		/// <summary>
		/// A fresh reader surface in the preview area; it opens the camera once its surface exists.
		/// </summary>
		void StartReader()
		{
			StopReader();
			reader = new QrReaderLegacy(this, OnCameraInitialised);
			cameraPreview.AddView(reader);
		}

		void StopReader()
		{
			if (reader == null)
				return;
			reader.Destroy();
			cameraPreview.RemoveView(reader);
			reader = null;
		}

		/// <summary>
		/// Called by the reader from SurfaceCreated (the UI thread) once the camera is open; the
		/// camera switch and torch buttons (hidden in the layout) show when the camera has them.
		/// </summary>
		void OnCameraInitialised()
		{
			FindViewById<Button>(Resource.Id.buttonSwitchCamera).Visibility = reader.SupportsMultipleCameras ? ViewStates.Visible : ViewStates.Gone;
			FindViewById<Button>(Resource.Id.buttonTorch).Visibility = reader.SupportsFlashlight ? ViewStates.Visible : ViewStates.Gone;
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			if (requestCode == (int)Permissions.RequestedPermissionFlags.REQUEST_CAMERA && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
				StartReader();
		}

		void ButtonMode_Click(object sender, EventArgs e)
		{
			ScannerHelpers.Set.ScannerIntent(IsModeIn() ? ClockEntry.ClockAction.Out : ClockEntry.ClockAction.In);
			ShowMode();
		}

		/// <summary>
		/// The mode is kept in ScannerHelpers, so it outlives the screen.
		/// </summary>
		static bool IsModeIn()
		{
			return ScannerHelpers.Get.ScannerIntent() == ClockEntry.ClockAction.In;
		}

		/// <summary>
		/// Green for clocking in, red for clocking out.
		/// </summary>
		void ShowMode()
		{
			var button = FindViewById<Button>(Resource.Id.buttonMode);
			button.Text = IsModeIn() ? "In" : "Out";
			button.SetTextColor(IsModeIn() ? new Color(35, 142, 71) : new Color(195, 70, 70));
		}

		void ButtonSwitchCamera_Click(object sender, EventArgs e)
		{
			TrackEvents.ToggleCamera();
			UserInterface.cameraId = UserInterface.cameraId == 0 ? 1 : 0;
			StartReader();
		}

		void ButtonTorch_Click(object sender, EventArgs e)
		{
			if (reader?.camera == null)
				return;

			TrackEvents.ToggleTorch();
			var parameters = reader.camera.GetParameters();
			reader.IsFlashlightOn = !reader.IsFlashlightOn;
			parameters.FlashMode = reader.IsFlashlightOn ? "torch" : "off";
			reader.camera.SetParameters(parameters);
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			if (intent.GetParcelableExtra(NfcAdapter.ExtraTag) == null)
				return;

			var messages = intent.GetParcelableArrayExtra(NfcAdapter.ExtraNdefMessages);
			if (messages == null || messages.Length == 0)
			{
				// A blank tag: offer to write one.
				StartActivity(typeof(PromptToWriteNfcTag));
				return;
			}

			if ("app/mtc".Equals(intent.Type))
			{
				var record = ((NdefMessage)messages[0]).GetRecords()[0];
				OnQrScan(Encoding.ASCII.GetString(record.GetPayload()), false);
			}
		}

		/// <summary>
		/// Called by the reader for each decoded code and by NFC. A badge seen again in the same
		/// mode changes nothing, so one held up for many frames clocks once.
		/// </summary>
		public void OnQrScan(string text, bool playSound)
		{
			lastSuccessfullScanUtc = DateTime.UtcNow;

			new DataTagScanner(
				RunOnUiThread,
				this,
				OnEmployeeScanSuccess,
				null,
				null,
				null,
				playSound,
				IsModeIn() ? DataTagScanner.ScanMode.In : DataTagScanner.ScanMode.Out)
				.scan(text);
		}

		void OnEmployeeScanSuccess(DataTag tag, Employee employee, bool didClockInOrOut, bool playSound)
		{
			if (!didClockInOrOut)
				return;

			if (playSound)
				Sounds.Beep();

			var accountDateTime = AccountSettings.AccountDateTime;
			var entry = employee.MostRecentClockEntryOnDevice(accountDateTime);
			var clockedOut = entry.action == ClockEntry.ClockAction.Out;

			if (clockedOut && employee.ShouldCollectUnit(accountDateTime))
			{
				UnitsFeedbackUIHelper.ShowPrompt(RunOnUiThread, this, entry.GUID, employee.FullName, true);
			}
			else
			{
				var intent = new Intent(this, typeof(EmployeeScanSuccessActivity));
				intent.PutExtra("Message", employee.FullName + (clockedOut ? " clocked out" : " clocked in"));
				RunOnUiThread(() => StartActivity(intent));
			}

			if (returnToJobInstance)
				RunOnUiThread(() => Finish());
		}
	}
}
