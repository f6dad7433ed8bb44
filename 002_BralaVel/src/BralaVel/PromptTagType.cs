/*
 * Encodes an NFC tag with the GUID of a chosen employee, job card, activity code or hashtag. Each
 * button records in externalAction which picker it opens, hands that picker a list of candidates
 * through its static properties, and clears the stored selection before starting it. When the
 * screen comes back, OnResume reads the selection from ScannerHelpers, hides the buttons, prompts
 * the user and turns on foreground dispatch with _inWriteMode set. OnNewIntent then builds one
 * MIME record of type TagMimeType carrying the GUID as ASCII and writes it with TryAndWriteToTag,
 * falling back to TryAndFormatTagWithMessage. The employee write runs on the thread that delivers
 * the intent; the other three run on a new thread.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Nfc;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using System.Text;
using com.bralavel.mobile.shared.DataClasses;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.Nfc.Tech;
using System.Threading;
using Java.IO;

namespace BralaVel
{
    /// <summary>
    /// SingleTop, together with the SingleTop flag on the dispatch intent, sends a scanned tag to
    /// OnNewIntent on this instance rather than starting a new copy of the screen.
    /// </summary>
    [Activity(Label = "Prompt", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/icon")]
    public class PromptTagType : ActivityExtended
    {
        NfcAdapter _nfcAdapter;
        /// <summary>
        /// These bytes become the record's type, so anything reading the tags must match this exact
        /// string.
        /// </summary>
        public const string TagMimeType = "app/mtc";

        Employee selectedEmployee;
        HashTag selectedHashTag;
        JobContext selectedJobCard;
        ActivityCode selectedActivityCode;
        /// <summary>
        /// Records which picker this screen started last. OnResume and OnNewIntent act only on the
        /// branch that matches it, and OnNewIntent resets it to Nothing when a write begins, so a
        /// later tap or resume does nothing until a button is pressed again.
        /// </summary>
        public externalActivityStarted externalAction;

        public enum externalActivityStarted
        {
            Nothing,//default value
            SelectEmployee,
            SelectHashtag,
            SelectJobCard,
            SelectActivityCode

        }

        /// <summary>
        /// Wires the four selection buttons and Cancel. The NFC adapter is obtained only on devices
        /// that report the NFC feature, so _nfcAdapter stays null elsewhere. On such devices a
        /// selection still changes the prompt, but no tag is ever delivered.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.promptTagType);

            Button tagBadge = FindViewById<Button>(Resource.Id.tagBadge);
            Button tagProject = FindViewById<Button>(Resource.Id.tagProject);
            Button tagActivity = FindViewById<Button>(Resource.Id.tagActivity);
            Button tagHashtag = FindViewById<Button>(Resource.Id.tagHashtag);
            Button tagCancel = FindViewById<Button>(Resource.Id.tagCancel);

            TextView titleText = FindViewById<TextView>(Resource.Id.tagType_TitleText);

            var fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
            var fReg = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");
            tagBadge.SetTypeface(fReg, TypefaceStyle.Normal);
            tagProject.SetTypeface(fReg, TypefaceStyle.Normal);
            tagActivity.SetTypeface(fReg, TypefaceStyle.Normal);
            tagHashtag.SetTypeface(fReg, TypefaceStyle.Normal);
            tagCancel.SetTypeface(fLite, TypefaceStyle.Normal);
            titleText.SetTypeface(fLite, TypefaceStyle.Normal);


            tagBadge.Click += ButtonStaff_Click;
            tagProject.Click += ButtonProject_Click;
            tagActivity.Click += ButtonActivity_Click;
            tagHashtag.Click += ButtonHashtag_Click;
            tagCancel.Click += ButtonCancel_Click;


            if (PackageManager.HasSystemFeature(PackageManager.FeatureNfc))
            {
                _nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
            }
        }

        /// <summary>
        /// Unlike the other three buttons, this one does not clear a stored selection before
        /// opening the picker. OnResume clears the employee id after reading it.
        /// </summary>
        public void ButtonStaff_Click(object sender, System.EventArgs args)
        {
            externalAction = externalActivityStarted.SelectEmployee;
            SelectActiveEmployee.Employees = Employee.Find.AllAvailable();
            SelectActiveEmployee.showJobDetail = false;
            SelectActiveEmployee.showActivityDetail = false;
            SelectActiveEmployee.showTimeDetail = false;
            // The picker reads its candidates and display flags from static properties, so they
            // must be set before StartActivity.
            StartActivity(typeof(SelectActiveEmployee));
        }

        public void ButtonProject_Click(object sender, System.EventArgs args)
        {
            externalAction = externalActivityStarted.SelectJobCard;
            SelectJobCardFromList.JobCards = JobContext.Find.AllAvailable();
            // Clearing the id to Guid.Empty first means a non-empty id in OnResume shows that a
            // pick was made. If the picker is cancelled, the id stays empty and the screen keeps
            // its buttons.
            ScannerHelpers.Set.SelectedJobCardId(System.Guid.Empty);
            StartActivity(typeof(SelectJobCardFromList));
        }

        public void ButtonActivity_Click(object sender, System.EventArgs args)
        {
            externalAction = externalActivityStarted.SelectActivityCode;
            SelectActivityCodeFromList.ActivityCodes = ActivityCode.Find.AllAvailable();
            ScannerHelpers.Set.SelectedActivityCodeId(System.Guid.Empty);
            StartActivity(typeof(SelectActivityCodeFromList));
        }

        public void ButtonHashtag_Click(object sender, System.EventArgs args)
        {
            externalAction = externalActivityStarted.SelectHashtag;
            SelectHashTagFromList.HashTags = HashTag.Find.AllAvailable();
            ScannerHelpers.Set.SelectedHashTagId(System.Guid.Empty);
            StartActivity(typeof(SelectHashTagFromList));
        }

        public void ButtonCancel_Click(object sender, System.EventArgs args)
        {
            this.OnBackPressed();
        }

        /// <summary>
        /// Runs after each picker returns, and again after each tag intent, because the activity is
        /// paused while OnNewIntent is delivered. At most one branch acts, chosen by
        /// externalAction.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            var selectedEmployeeId = ScannerHelpers.Get.SelectedEmployeeId();
            // The employee branch also accepts a previously chosen employee when the stored id is
            // empty. This is what lets a later resume turn write mode back on.
            if (externalAction == externalActivityStarted.SelectEmployee
                && (selectedEmployeeId != System.Guid.Empty || selectedEmployee != null))
            {
                // If the lookup yields null, the employee chosen earlier is kept.
                selectedEmployee = Employee.Find
                                           .ByGUID(selectedEmployeeId.ToString()) ?? selectedEmployee;

                // The stored employee ID is cleared once it has been read; the employee is kept, so
                // a resume before the tag is held re-arms the write until the badge is written.
                ScannerHelpers.Set.SelectedEmployeeId(null);

                // An employee that is no longer found leaves the screen as a selector.
                if (selectedEmployee == null)
                {
                    return;
                }

                // OnResume already runs on the UI thread, where RunOnUiThread runs the action at
                // once. The buttons are therefore hidden before the title changes.
                RunOnUiThread(() =>
                {
                    FindViewById<Button>(Resource.Id.tagBadge).Visibility = ViewStates.Gone;
                    FindViewById<Button>(Resource.Id.tagProject).Visibility = ViewStates.Gone;
                    FindViewById<Button>(Resource.Id.tagActivity).Visibility = ViewStates.Gone;
                    FindViewById<Button>(Resource.Id.tagHashtag).Visibility = ViewStates.Gone;
                    FindViewById<Button>(Resource.Id.tagCancel).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button));
                });


                FindViewById<TextView>(Resource.Id.tagType_TitleText).Text = "Hold blank Nfc tag to the phone to permanently encode " + selectedEmployee._FirstName + "'s badge.";

                if (_nfcAdapter != null)
                {
                    // Set only when an adapter exists, so OnNewIntent ignores intents on devices
                    // without NFC.
                    _inWriteMode = true;

                    // The dispatch intent targets this activity class, which brings a discovered
                    // tag back here through OnNewIntent.
                    var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);

                    // Must be mutable because the system fills the tag into this intent's extras
                    // before delivering it.
                    var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);

                    var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);

                    // Only the TAG_DISCOVERED filter is registered, so any tag is delivered,
                    // including blank ones with no NDEF data.
                    IntentFilter[] filters = new[] { tagDetected };

                    _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, null);
                }
            }

            // Requires a non-empty stored id, with no fallback to an earlier selection. The id is
            // not cleared here, so a resume while externalAction still matches repeats this setup.
            if (externalAction == externalActivityStarted.SelectJobCard
               && ScannerHelpers.Get.SelectedJobCardId() != System.Guid.Empty)
            {
                selectedJobCard = JobContext.Find
                                        .ByGUID(ScannerHelpers.Get
                                                              .SelectedJobCardId()
                                                              .ToString());

                if (selectedJobCard != null)
                {
                    RunOnUiThread(() =>
                    {
                        FindViewById<Button>(Resource.Id.tagBadge).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagProject).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagActivity).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagHashtag).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagCancel).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button));
                    });

                    // Job cards, activity codes and hashtags all get a "#" before their name in
                    // the prompt.
                    FindViewById<TextView>(Resource.Id.tagType_TitleText).Text = "Hold blank Nfc tag to the phone to permanently encode #" + selectedJobCard._Name + ".";

                    if (_nfcAdapter != null)
                    {
                        _inWriteMode = true;

                        var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);

                        var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);

                        var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);

                        IntentFilter[] filters = new[] { tagDetected };

                        _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, null);
                    }
                }
            }

            // Same flow as the job card branch, keyed on the stored activity code id.
            if (externalAction == externalActivityStarted.SelectActivityCode
               && ScannerHelpers.Get.SelectedActivityCodeId() != System.Guid.Empty)
            {
                selectedActivityCode = ActivityCode.Find
                                                   .ByGUID(ScannerHelpers.Get
                                                                         .SelectedActivityCodeId()
                                                                         .ToString());

                if (selectedActivityCode != null)
                {
                    RunOnUiThread(() =>
                    {
                        FindViewById<Button>(Resource.Id.tagBadge).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagProject).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagActivity).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagHashtag).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagCancel).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button));
                    });

                    FindViewById<TextView>(Resource.Id.tagType_TitleText).Text = "Hold blank Nfc tag to the phone to permanently encode #" + selectedActivityCode._Name + ".";

                    if (_nfcAdapter != null)
                    {
                        _inWriteMode = true;

                        var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);

                        var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);

                        var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);

                        IntentFilter[] filters = new[] { tagDetected };

                        _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, null);
                    }
                }
            }

            // Same flow again, keyed on the stored hashtag id and showing the tag text.
            if (externalAction == externalActivityStarted.SelectHashtag
               && ScannerHelpers.Get.SelectedHashTagId() != System.Guid.Empty)
            {
                selectedHashTag = HashTag.Find
                                         .ByGUID(ScannerHelpers.Get
                                                                .SelectedHashTagId()
                                                                .ToString());

                if (selectedHashTag != null)
                {
                    RunOnUiThread(() =>
                    {
                        FindViewById<Button>(Resource.Id.tagBadge).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagProject).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagActivity).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagHashtag).Visibility = ViewStates.Gone;
                        FindViewById<Button>(Resource.Id.tagCancel).SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button));
                    });

                    FindViewById<TextView>(Resource.Id.tagType_TitleText).Text = "Hold blank Nfc tag to the phone to permanently encode #" + selectedHashTag._Tag + ".";

                    if (_nfcAdapter != null)
                    {
                        _inWriteMode = true;

                        var intent = new Intent(this, GetType()).AddFlags(
                            ActivityFlags.SingleTop);

                        var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);

                        var tagDetected = new IntentFilter(NfcAdapter.ActionTagDiscovered);

                        IntentFilter[] filters = new[] { tagDetected };

                        _nfcAdapter.EnableForegroundDispatch(this, pendingIntent, filters, null);
                    }
                }
            }
        }

        /// <summary>
        /// Foreground dispatch may only be active while the activity is in the foreground. It is
        /// turned back on in OnResume only while a selection branch matches.
        /// </summary>
        protected override void OnPause()
        {

            if (_nfcAdapter != null)
            {
                _nfcAdapter.DisableForegroundDispatch(this);
            }

            base.OnPause();
        }

        /// <summary>
        /// True between arming in OnResume and the start of a write. It guards OnNewIntent so that
        /// intents arriving at other times are ignored.
        /// </summary>
        bool _inWriteMode;


        /// <summary>
        /// The branches are checked in order, and each sets externalAction to Nothing before it
        /// writes, so one intent triggers at most one write.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {

            if (_inWriteMode)
            {
                #region Select employee
                if (externalAction == externalActivityStarted.SelectEmployee && selectedEmployee != null)
                {
                    // Both flags are cleared before the write, so a second tap delivered later
                    // matches no branch.
                    _inWriteMode = false;

                    externalAction = externalActivityStarted.Nothing;


                    var tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);

                    // The payload is the GUID's string form encoded as ASCII, with no prefix or
                    // length header.
                    byte[] payload = Encoding.ASCII.GetBytes(selectedEmployee._GUID.ToString());
                    byte[] mimeBytes = Encoding.ASCII.GetBytes(PromptTagType.TagMimeType);

                    // A MIME-media record whose type is the TagMimeType bytes, with an empty id
                    // and the GUID as its payload.
                    NdefRecord ndefRecord = new NdefRecord(NdefRecord.TnfMimeMedia, mimeBytes, new byte[0], payload);

                    NdefMessage ndefMessage = new NdefMessage(new NdefRecord[] { ndefRecord });



                    // Falls back to formatting only when the write returned false: no NDEF
                    // support, a read-only tag, or too little space. A failed write on a connected
                    // tag returns true and is not retried.
                    if (!TryAndWriteToTag(tag, ndefMessage))
                    {
                        TryAndFormatTagWithMessage(tag, ndefMessage);
                    }

                }
                #endregion

                // externalAction is reset on the calling thread before the worker starts, so
                // OnResume and later intents skip this branch. Tag I/O runs on the worker, and UI
                // updates are posted back through DisplayMessage and RunOnUiThread.
                if (externalAction == externalActivityStarted.SelectJobCard && selectedJobCard != null)
                {
                    externalAction = externalActivityStarted.Nothing;

                    new Thread(delegate ()
                    {
                        try
                        {
                            // Cleared on the worker thread. Because externalAction is already
                            // Nothing, an intent that arrives before this line still matches no
                            // branch.
                            _inWriteMode = false;

                            Tag tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);

                            byte[] payload = Encoding.ASCII.GetBytes(selectedJobCard._GUID.ToString());
                            byte[] mimeBytes = Encoding.ASCII.GetBytes(PromptTagType.TagMimeType);

                            NdefRecord ndefRecord = new NdefRecord(NdefRecord.TnfMimeMedia, mimeBytes, new byte[0], payload);

                            NdefMessage ndefMessage = new NdefMessage(new NdefRecord[] { ndefRecord });

                            // Dispatch is turned off on the UI thread, where the activity is resumed
                            // again, so further taps during the write are not redelivered to it.
                            if (_nfcAdapter != null)
                            {
                                RunOnUiThread(() => _nfcAdapter.DisableForegroundDispatch(this));
                            }

                            if (!TryAndWriteToTag(tag, ndefMessage))
                            {
                                TryAndFormatTagWithMessage(tag, ndefMessage);
                            }
                        }
                        catch
                        {
                            DisplayMessage("Failed. Please try again.");
                        }
                    }).Start();
                }

                // Same as the job card write, using the activity code's GUID.
                if (externalAction == externalActivityStarted.SelectActivityCode && selectedActivityCode != null)
                {
                    externalAction = externalActivityStarted.Nothing;

                    new Thread(delegate ()
                    {
                        try
                        {
                            _inWriteMode = false;

                            Tag tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);

                            byte[] payload = Encoding.ASCII.GetBytes(selectedActivityCode._GUID.ToString());
                            byte[] mimeBytes = Encoding.ASCII.GetBytes(PromptTagType.TagMimeType);

                            NdefRecord ndefRecord = new NdefRecord(NdefRecord.TnfMimeMedia, mimeBytes, new byte[0], payload);

                            NdefMessage ndefMessage = new NdefMessage(new NdefRecord[] { ndefRecord });

                            if (_nfcAdapter != null)
                            {
                                RunOnUiThread(() => _nfcAdapter.DisableForegroundDispatch(this));
                            }

                            if (!TryAndWriteToTag(tag, ndefMessage))
                            {
                                TryAndFormatTagWithMessage(tag, ndefMessage);
                            }
                        }
                        catch
                        {
                            DisplayMessage("Failed. Please try again.");
                        }
                    }).Start();
                }

                // Same as the job card write, using the hashtag's GUID.
                if (externalAction == externalActivityStarted.SelectHashtag && selectedHashTag != null)
                {
                    externalAction = externalActivityStarted.Nothing;

                    new Thread(delegate ()
                    {
                        try
                        {
                            _inWriteMode = false;

                            Tag tag = (Tag)intent.GetParcelableExtra(NfcAdapter.ExtraTag);

                            byte[] payload = Encoding.ASCII.GetBytes(selectedHashTag._GUID.ToString());
                            byte[] mimeBytes = Encoding.ASCII.GetBytes(PromptTagType.TagMimeType);

                            NdefRecord ndefRecord = new NdefRecord(NdefRecord.TnfMimeMedia, mimeBytes, new byte[0], payload);

                            NdefMessage ndefMessage = new NdefMessage(new NdefRecord[] { ndefRecord });

                            if (_nfcAdapter != null)
                            {
                                RunOnUiThread(() => _nfcAdapter.DisableForegroundDispatch(this));
                            }

                            if (!TryAndWriteToTag(tag, ndefMessage))
                            {
                                TryAndFormatTagWithMessage(tag, ndefMessage);
                            }
                        }
                        catch
                        {
                            DisplayMessage("Failed. Please try again.");
                        }
                    }).Start();
                }
            }
        }

        /// <summary>
        /// Safe to call from the worker threads, because the text change is posted to the UI
        /// thread.
        /// </summary>
        void DisplayMessage(string message)
        {

            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.tagType_TitleText).Text = message;
            });
        }


        /// <summary>
        /// Returns false when the tag has no Ndef support or rejects the write, before any write is
        /// attempted. It returns true once a write has been attempted on a connected tag, or when
        /// the tag was lost before it connected.
        /// </summary>
        bool TryAndWriteToTag(Tag tag, NdefMessage ndefMessage)
        {
            // Ndef.Get returns null for tags that do not expose NDEF, such as unformatted ones,
            // which sends the caller to the format path.
            Ndef ndef = Ndef.Get(tag);

            if (ndef != null)
            {
                try
                {
                    ndef.Connect();
                }
                catch (IOException)
                {
                    // The tag left the field before it could be written.
                    DisplayMessage("Failed. Please try again.");
                    return true;
                }

                if (!ndef.IsWritable)
                {
                    DisplayMessage("Tag is read-only.");
                    ndef.Close();
                    return false;
                }

                // Compares the serialized message size with the tag's capacity. For example, a
                // 60-byte message on a tag with MaxSize 48 returns false, and the caller then
                // tries formatting.
                int size = ndefMessage.ToByteArray().Length;

                if (ndef.MaxSize < size)
                {
                    DisplayMessage("Tag doesn't have enough space.");
                    ndef.Close();
                    return false;
                }

                // A failed write is reported but still returns true below, so the caller does not
                // attempt to format a tag that already supports NDEF.
                try
                {
                    ndef.WriteNdefMessage(ndefMessage);
                    DisplayMessage("Succesfully wrote tag.");
                }
                catch
                {
                    DisplayMessage("Failed. Please try again.");
                }
                ndef.Close();

                // The Cancel button reads "OK" after any write attempt on a connected tag, whether
                // it succeeded or failed.
                RunOnUiThread(() =>
                {
                    FindViewById<Button>(Resource.Id.tagCancel).Text = "OK";
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only after a successful format. FormatReadOnly writes the message and locks
        /// the tag, matching the prompt's "permanently encode". An IOException reports an error and
        /// returns false. Other exceptions pass to the caller after Close runs in finally. A null
        /// formatable only shows a message and returns false.
        /// </summary>
        bool TryAndFormatTagWithMessage(Tag tag, NdefMessage ndefMessage)
        {
            NdefFormatable ndefFormatable = NdefFormatable.Get(tag);

            if (ndefFormatable == null)
            {
                DisplayMessage("Tag does not appear to support NDEF format.");
            }
            else
            {
                try
                {
                    ndefFormatable.Connect();
                    ndefFormatable.FormatReadOnly(ndefMessage);

                    DisplayMessage("Tag successfully written.");

                    RunOnUiThread(() =>
                    {
                        FindViewById<Button>(Resource.Id.tagCancel).Text = "OK";
                    });

                    return true;
                }
                catch (IOException)
                {
                    DisplayMessage("There was an error trying to format the tag.");
                }
                finally
                {
                    ndefFormatable.Close();
                }
            }

            return false;
        }

    }

}
