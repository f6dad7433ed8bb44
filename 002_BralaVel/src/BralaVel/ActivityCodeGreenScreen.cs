/*
 * A screen that stores a fixed activity code, then waits for NFC tags and passes their text to the
 * shared tag scanner in clock-in mode. NFC foreground dispatch is turned on in OnResume and off in
 * OnPause when the device has an adapter, so tags come to this screen only while it is in front.
 * OnNewIntent reads the first record of the first NDEF message as ASCII and hands it to OnQrScan.
 * A successful employee scan beeps when asked to. The employee list given to the scanner is loaded
 * on first use and reloaded when the shared sync time is newer than the cache stamp.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using com.bralavel.mobile.shared;
using Android.Nfc;
using Android.Content.PM;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using static com.bralavel.mobile.shared.AppSharedProperties.Common.ScannerHelpers;
using com.bralavel.mobile.shared.DataClasses;
using Newtonsoft.Json;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    [Activity(Label = "ActivityCodeGreenScreen")]
    public class ActivityCodeGreenScreen : ActivityExtended
    {
        /// <summary>
        /// Stays null on devices without NFC, so OnPause and OnResume then skip all dispatch calls.
        /// </summary>
        NfcAdapter _nfcAdapter;


        /// <summary>
        /// Employee list handed to each scanner; filled on first read of EmployeeCache.
        /// </summary>
        private List<Employee> _EmployeeCache;

        /// <summary>
        /// Compared with Employee.GetLastSync(): a sync later than this stamp makes EmployeeCache
        /// reload the list.
        /// </summary>
        DateTime _EmployeeCacheLastUpdated = DateTime.UtcNow;

        protected override void OnCreate(Bundle bundle)
        {
            // Stored before base.OnCreate runs, so the selected activity code is already set when
            // the base activity does its own setup.
            Set.SelectedActivityCodeId(new Guid("6043fdf0-c615-453c-813d-58e6afe8c243"));
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ActivityCodeGreen);

            var openSans = Android.Graphics.Typeface.CreateFromAsset(this.Assets, "OpenSans-Regular.ttf");
            var actionTitle = FindViewById<TextView>(Resource.Id.lblActionTitle);
            actionTitle.SetTypeface(openSans, Android.Graphics.TypefaceStyle.Normal);

            // Without the NFC feature the adapter is left null.
            if (PackageManager.HasSystemFeature(PackageManager.FeatureNfc))
            {
                _nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
            }
        }

        protected override void OnPause()
        {
            if (_nfcAdapter != null)
            {
                _nfcAdapter.DisableForegroundDispatch(this);
            }
            base.OnPause();
        }
        protected override void OnResume()
        {
            base.OnResume();
            if (_nfcAdapter != null)
            {
                // SingleTop lets a tag intent come back to this running instance through
                // OnNewIntent instead of starting a new activity.
                var tagDetected = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);
                // Mutable so the system can add the tag extras to the intent when it fires.
                var pendingIntent = PendingIntent.GetActivity(this, 0, tagDetected, PendingIntentFlags.Mutable);
                IntentFilter tagFilter = new IntentFilter(NfcAdapter.ActionTagDiscovered);
                IntentFilter ndefFilter = new IntentFilter(NfcAdapter.ActionNdefDiscovered);
                // The NDEF filter matches only messages with MIME type "app/mtc", the same type
                // OnNewIntent checks before it reads anything.
                ndefFilter.AddDataType("app/mtc");
                IntentFilter[] filtersArray = new IntentFilter[] { tagFilter, ndefFilter };
                // A null tech list adds no technology-based matching; only the two filters above
                // apply.
                _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filtersArray, null);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            var tag = (Android.Nfc.Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);
            if (PackageManager.HasSystemFeature(PackageManager.FeatureNfc))
            {
                string type = intent.Type ?? string.Empty;
                // Intents of any other type, including plain tag discoveries with no MIME type,
                // are ignored.
                if ("app/mtc".Equals(type))
                {
                    try
                    {

                        // Only the first record of the first message is read; a missing message or
                        // record throws and ends up in the catch below.
                        NdefRecord ndefRecord = ((NdefMessage)intent.GetParcelableArrayExtra(NfcAdapter.ExtraNdefMessages)[0]).GetRecords()[0];
                        string nfcText = Encoding.ASCII.GetString(ndefRecord.GetPayload());

                        // NFC is this screen's only input, so an NFC read beeps.
                        OnQrScan(nfcText, true);
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new scanner for each scan, in In mode, with the success callback and the cached
        /// employees, and scans the text at once.
        /// </summary>
        public virtual void OnQrScan(string ScannedText, bool playSound)
        {
            new DataTagScanner(
                this.RunOnUiThread,
                this,
                OnEmployeeScanSuccess,
                null,
                null,
                null,
                playSound,
                DataTagScanner.ScanMode.In)
            { employeeCache = EmployeeCache }
            .scan(ScannedText);

        }

        private void OnEmployeeScanSuccess(DataTag tag, Employee employee, bool didClockInOrOut, bool playSound)
        {

            // Nothing happens when the scanner gives no employee, no tag or no raw tag data.
            if (employee == null || tag == null || tag.rawData == null)
                return;

            if (playSound) Sounds.Beep();
        }
        private List<Employee> EmployeeCache
        {
            get
            {
                // Reloads when nothing is cached yet or when a sync happened after the cache
                // stamp.
                if (_EmployeeCache == null || _EmployeeCacheLastUpdated < Employee.GetLastSync())
                {
                    _EmployeeCache = Employee.Find.AllAvailable();
                }
                return _EmployeeCache;
            }
        }
    }
}
