/*
 * Shows one job instance, held in the static jobInstance, as a list of the employees working on
 * it. A header above the list has buttons to scan a worker in, adopt an already clocked-in worker
 * and finish the job, and a panel is toggled by the options widget or the menu key. Button
 * handlers start background threads that run permission and hashtag checks, then open another
 * activity. On return, OnResume reads which activity came before, assigns the selected employee or
 * activity code, and Refresh rebuilds the list. Every touch feeds a gesture detector: a left swipe
 * on a row prompts for that employee's activity code, and a right swipe slides the row away and
 * then unassigns that employee from the job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using BralaVel.Resources.Classes.AndroidActivity;
using static Android.Views.View;
using Android.Runtime;
using com.bralavel.mobile.shared.ui.navigation;
using DataClasses = com.bralavel.mobile.shared.DataClasses;
using Timer = System.Threading.Timer;
using com.bralavel.mobile.shared.DataClasses;
using BralaVel.secure.bralavel.com.v2;

namespace BralaVel
{
    /// <summary>
    /// SingleTop reuses this activity when it is started again while already on top, and portrait
    /// is fixed, so the gesture coordinates below stay in one orientation.
    /// </summary>
    [Activity(Label = "Job Instance", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SelectedJobInstanceActivity : ActivityExtended, IOnTouchListener, Animation.IAnimationListener
    {
        
        /// <summary>
        /// The employee at list position p is at index p - 1 here, because the header view added in
        /// OnCreate takes position 0.
        /// </summary>
        List<Employee> employeesWorkingOnThisJobInstance;
        public ListView employeesListView;
        /// <summary>
        /// Static, so its value outlives a single instance; Finish and OnBackPressed set it back to
        /// null.
        /// </summary>
        public static JobInstance jobInstance;
        private GestureDetector _gestureDetector;
        private GestureListener _gestureListener;
        /// <summary>
        /// The finger's X inside the touched view at the down event, kept so a later move can place
        /// the view's left edge under the finger.
        /// </summary>
        private float _viewX;

        public View optionsWidget;
        public static DateTime lastFocusChangeUtc = DateTime.UtcNow;

        private EmployeeClockedInFragmentAdapter employeeAdapter;
        /// <summary>
        /// List position from the last swipe, counting the header as 0; finishAnimation reuses it
        /// after the animation ends.
        /// </summary>
        private int position;
        /// <summary>
        /// The position relative to the first visible row, used as a child index because GetChildAt
        /// only counts rows that are on screen.
        /// </summary>
        private int listItemPosition;
        /// <summary>
        /// Remembered so that finishAnimation, which runs later on another thread, knows which
        /// swipe started it.
        /// </summary>
        private gestureTypes swipeGesture;

        private enum gestureTypes { swipeLeft, swipeRight };

        protected override void OnCreate(Bundle bundle)
        {
           
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SelectedJobInstanceLayoutForXamarin);
            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity (this);

            // The listener raises swipe and press events, and DispatchTouchEvent feeds every touch
            // to the detector built from it.
            _gestureListener = new GestureListener ();
            _gestureListener.SwipeRightEvent += GestureRight;
            _gestureListener.SwipeLeftEvent += GestureLeft;
            _gestureListener.DownPressEvent += DownPress;
            _gestureListener.UpPressEvent += UpPress;
            
            _gestureDetector = new GestureDetector(this, _gestureListener);

            // The job to show is the one whose id an earlier screen stored in ScannerHelpers.
            jobInstance = JobInstance.Find.ByGUID (ScannerHelpers.Get.SelectedJobInstanceId ().ToString ());
            
            if (jobInstance == null)
            {
                // RunOnUiThread runs this at once here, but leaving only marks the screen finished,
                // so the setup below still runs and must cope with a null job.
                RunOnUiThread(() =>
                {
                    OnBackPressed();
                });
            }
            
            RunOnUiThread(() => {
                
                // The ?. keeps a missing job from throwing here; the header then shows "Not
                // Found".
                string selectedJobContextName = jobInstance?.contextName();
                employeesListView = FindViewById<ListView>(Resource.Id.Employeesclockedinlistview);
                LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
                View jobInstanceContextHeader= inflater.Inflate(Resource.Layout.SelectedJobInstanceListViewHeader, null);
                // The header must be added before an adapter is set, and the adapter is only set
                // later, in Refresh.
                employeesListView.AddHeaderView(jobInstanceContextHeader);

                optionsWidget = inflater.Inflate(Resource.Layout.SelectedJobInstanceOptionsMenu, null);
                // The options widget is laid over the whole window as an extra content layer, so
                // it can be shown or hidden apart from the main layout.
                this.AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent));

                //load fonts
                Typeface lightFont = Typeface.CreateFromAsset (Assets, "OpenSans-Light.ttf");
                Typeface regularFont= Typeface.CreateFromAsset (Assets, "OpenSans-Regular.ttf");

                //set fonts
                TextView contextName = jobInstanceContextHeader.FindViewById<TextView> (Resource.Id.textViewSelectedJobContextName);
                contextName.SetTypeface (regularFont, TypefaceStyle.Normal);

                Button scanWorkerInButton = jobInstanceContextHeader.FindViewById<Button>(Resource.Id.buttonSelectedJobScanWorkerIn);
                scanWorkerInButton.SetTypeface (lightFont, TypefaceStyle.Normal);
                Button adoptWorkerButton = jobInstanceContextHeader.FindViewById<Button>(Resource.Id.buttonSelectedJobAdoptWorker);
                adoptWorkerButton.SetTypeface (lightFont, TypefaceStyle.Normal);
                Button finishJobButton = FindViewById<Button>(Resource.Id.button2);
                finishJobButton.SetTypeface (regularFont, TypefaceStyle.Normal);

                //Setup Button listeners
                scanWorkerInButton.Click += buttonSelectedJobScanWorkerIn_Click;
                finishJobButton.Click += buttonSelectedJobFinishJob_Click;
                adoptWorkerButton.Click += buttonSelectedJobAdoptWorker_Click;

                //populate text
                jobInstanceContextHeader.FindViewById<TextView>(Resource.Id.textViewSelectedJobContextName).Text = (jobInstance != null) ? selectedJobContextName : "Not Found";
                
                // Tapping the options area toggles the panel.
                FindViewById<RelativeLayout>(Resource.Id.selected_job_options_menu).Click += (object sender, EventArgs e) => 
                {
                    showOrHideMenu();
                };
                
            });
        }

        /// <summary>
        /// Hides the menu panel (the root layout) and shows the options widget that opens it.
        /// </summary>
        private void hideOptionsMenu()
        {
            // Run on the UI thread because callers such as OnBackPressed and the menu toggle may
            // come from other paths, and views may only change on that thread.
            RunOnUiThread(() => 
            {
                FindViewById<LinearLayout>(Resource.Id.selected_job_root_layout).Visibility = ViewStates.Gone;
                optionsWidget.Visibility = ViewStates.Visible;
            });
        }

        private void showOptionsMenu()
        {
            RunOnUiThread(() => 
            {
                FindViewById<LinearLayout>(Resource.Id.selected_job_root_layout).Visibility = ViewStates.Visible;
                optionsWidget.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// The panel's current visibility decides the action: Gone means open it, anything else
        /// means close it.
        /// </summary>
        private void showOrHideMenu()
        {
            if(FindViewById<LinearLayout>(Resource.Id.selected_job_root_layout).Visibility == ViewStates.Gone) 
            {
                showOptionsMenu();
            }
            else
            {
                hideOptionsMenu();
            }
        }

        /// <summary>
        /// Returning false keeps the system options menu from showing, so the menu key only toggles
        /// this screen's own panel.
        /// </summary>
        public override bool OnPrepareOptionsMenu(Android.Views.IMenu menu)
        {
            showOrHideMenu();
            return false;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The work runs off the UI thread because the lookups and assignments below reach the
            // data layer, and the UI changes inside it go through RunOnUiThread.
            new System.Threading.Thread(() => 
            {
                // One account time is read up front so the helper update uses the same moment
                // throughout.
                var updated = AccountSettings.AccountDateTime;
                // A missing job, or one whose local finish is at or after its start, makes the
                // screen leave instead of refreshing.
                if (jobInstance == null || jobInstance.localFinish >= jobInstance.localStart)
                {
                    RunOnUiThread(() =>
                    {
                        OnBackPressed();
                    });
                    return;
                }

                // The previous activity's type name says which picker just returned: the employee
                // picker means assign that employee here, and the activity-code picker means
                // switch the selected employee's activity.
                if(TypeOfPreviousActivity() == typeof(SelectActiveEmployee).ToString())
                {
                    AssignEmployeeToThisJobInstance(SelectedEmployeeId);
                }
                else if(TypeOfPreviousActivity() == typeof(SelectActivityCodeFromList).ToString())
                {
                    AssignActivityCode(SelectedEmployeeId, SelectedActivityCodeId);
                }

                jobInstance?.updateHelpers(updated, AccountSettings.UserGuid);
                Refresh();
                    
            }).Start();
        }

        Guid SelectedEmployeeId { get { return ScannerHelpers.Get.SelectedEmployeeId(); } }
        Guid SelectedActivityCodeId { get { return ScannerHelpers.Get.SelectedActivityCodeId(); } }

        /// <summary>
        /// Nothing happens when no employee is selected. A selected id with no matching record
        /// throws. Clearing the selection at the end keeps a later OnResume from applying it again.
        /// </summary>
        void AssignActivityCode(Guid employeeId, Guid activityId)
        {
            if(employeeId == Guid.Empty)
            {
                return;
            }

            var employee = Employee.Find.ByGUID(employeeId.ToString())
                ?? throw new NullReferenceException("Employee not found.\r\nVariable name: employee");

            employee.SwitchToNewActivity(RunOnUiThread, this, jobInstance.GUID, activityId);
            ScannerHelpers.Set.SelectedEmployeeId(null);
        }

        void AssignEmployeeToThisJobInstance(Guid employeeId)
        {
            if(employeeId == Guid.Empty)
            {
                return;
            }

            // The current job is read before the switch so its helpers can be updated once the
            // employee has moved.
            var updated = AccountSettings.AccountDateTime;
            var employee = Employee.Find.ByGUID(employeeId.ToString()) ?? throw new NullReferenceException("Employee not found.\r\nVariable name: employee");
            // If the GPS prompt is shown, assignment stops here and the selected employee id stays
            // set.
            if (GpsNotificationUIHelper.ShowGpsDisabledPromptIfRequired(RunOnUiThread, this, employee, jobInstance?.jobContext())) { return; }
            
            var existingJob = employee.currentJobInstance(updated);

            // When the activity-code prompt appears, that prompt takes over the assignment, so
            // nothing more is done here.
            if(ActivityCodeUIHelper.TryPrompt(RunOnUiThread, this, 10, employee, jobInstance != null ? jobInstance.GUID : Guid.Empty, null))
            {
                return;
            }
            
            employee.SwitchToNewActivity(RunOnUiThread, this, jobInstance.GUID, SelectedActivityCodeId);
            // The job the employee left has its cached helper data updated, because its list of
            // workers just changed.
            existingJob?.updateHelpers(updated, AccountSettings.UserGuid);
            ScannerHelpers.Set.SelectedEmployeeId(null);
        }

        public void buttonSelectedJobScanWorkerIn_Click (Object sender, EventArgs args)
        {
            // The scan flow's checks can show dialogs through RunOnUiThread, so it starts on a new
            // thread rather than blocking the click handler.
            new System.Threading.Thread(showQrScan).Start();
        }

        public void buttonSelectedJobFinishJob_Click (Object sender, EventArgs args)
        {
            new System.Threading.Thread(showConfirmDialog).Start();
        }

        public override void Finish()
        {
            // Clearing the shared job first means no later callback on this screen still sees it.
            jobInstance = null;
            base.Finish();

        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {            
            if (!hasFocus)
            {
                // Records, in UTC, only the moment this window loses focus; the value is static
                // and is first set when the class is loaded.
                lastFocusChangeUtc = DateTime.UtcNow;
            }
                
            base.OnWindowFocusChanged(hasFocus);
        }

        public void buttonSelectedJobAdoptWorker_Click (Object sender, EventArgs args)
        {
            new System.Threading.Thread(showSelectEmployee).Start();
        }

        /// <summary>
        /// Called from the OnResume worker thread. It builds the employee list and adapter there
        /// and only sets the adapter on the UI thread. A null job shows a toast, leaves the screen
        /// and logs the error without rebuilding anything.
        /// </summary>
        public void Refresh()
        {
            if (jobInstance == null)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Failed to browse job. May have been closed by an administrator since last viewing.", ToastLength.Long).Show();
                    OnBackPressed();
                });

                ErrorLogging.SendError(new NullReferenceException("Job instance not found.\r\nVariable name: " + nameof(jobInstance)), false);
                return;
            }

            // A null result becomes an empty list, so the gesture code can always read Count.
            employeesWorkingOnThisJobInstance = jobInstance.employeesWorkingOnThisJobLocally(AccountSettings.AccountDateTime, AccountSettings.UserGuid) ?? new List<Employee>();
            employeeAdapter = new EmployeeClockedInFragmentAdapter (this, employeesWorkingOnThisJobInstance, false, true, true);

            RunOnUiThread (() =>
            {
                // Clearing the old row views before swapping the adapter keeps stale rows from
                // staying on screen.
                employeesListView.RemoveAllViewsInLayout();
                employeesListView.Adapter = employeeAdapter;
            });
        }

        public override void OnBackPressed()
        {
            // Back first closes the open panel; only when the panel is hidden does it clear the
            // job and leave.
            if(FindViewById<LinearLayout>(Resource.Id.selected_job_root_layout).Visibility == ViewStates.Visible)
            {
                hideOptionsMenu();
            }
            else
            {
                jobInstance = null;
                base.OnBackPressed();
            }
        }

        private void UpPress(MotionEvent e)
        {
        }
        private void DownPress(MotionEvent e)
        {
        }

        private void GestureLeft(MotionEvent first, MotionEvent second)
        {
            swipeGesture = gestureTypes.swipeLeft;
            // The touch Y is shifted by the list's own Y so the point is in list coordinates. -1
            // means no row was hit, and it is mapped to Count, the last employee's position. With
            // 3 employees a miss becomes 3, which is index 2. With an empty list it becomes 0 and
            // nothing happens.
            position = employeesListView.PointToPosition((int)first.GetX(), (int)first.GetY() - (int)employeesListView.GetY());
            if(position == -1)
            {
                position = employeesWorkingOnThisJobInstance.Count;
            }

            if (position > 0)
            {
                listItemPosition = position - employeesListView.FirstVisiblePosition;

                var employee = employeesWorkingOnThisJobInstance.ElementAt(position-1);
                // The selected employee is stored before the checks, so it stays set even when a
                // check below stops the flow.
                ScannerHelpers.Set.SelectedEmployeeId(new Guid(employee._GUID));

                if (FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime)?.Permission == PermissionFlag.NoAccess)
                {
                    CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                    return;
                }
            
                if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
                {
                    return;
                }

                var existingJob = employee.currentJobInstance(AccountSettings.AccountDateTime);
                // The prompt is passed the employee's current job, not this one, so the activity
                // code is picked for wherever the employee is now.
                ActivityCodeUIHelper.TryPrompt(RunOnUiThread, this, 10, employee, existingJob != null ? existingJob.GUID : Guid.Empty, null);
            }
        }

        private void GestureRight(MotionEvent first, MotionEvent second)
        {
            swipeGesture = gestureTypes.swipeRight;
            // Same position mapping as a left swipe; listItemPosition then picks the on-screen row
            // view to animate.
            position = employeesListView.PointToPosition((int)first.GetX(), (int)first.GetY() - (int)employeesListView.GetY());
            if (position == -1)
            {
                position = employeesWorkingOnThisJobInstance.Count;
            }

            listItemPosition = position - employeesListView.FirstVisiblePosition;
            View v = employeesListView.GetChildAt(listItemPosition);
            if (position > 0)
            {
                Display display = WindowManager.DefaultDisplay;
                v.ClearAnimation();
                // Slides the row right by the full display width over 150 ms; this activity is the
                // listener, so OnAnimationEnd continues the removal.
                TranslateAnimation animation = new TranslateAnimation(0, display.Width, 0, 0);
                animation.Duration = 150;
                animation.SetAnimationListener(this);
                v.StartAnimation(animation);
            }
        }

        public void OnAnimationStart(Animation animation)
        {
        }

        public void OnAnimationRepeat(Animation animation)
        {
        }

        public void OnAnimationEnd(Animation animation)
        {
            // The follow-up runs on a new thread because its permission and hashtag checks may
            // block on dialogs.
            new System.Threading.Thread(finishAnimation).Start();
        }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Every touch goes to the gesture detector before normal dispatch, so swipes are seen
            // even over child views that consume the touch themselves.
            _gestureDetector.OnTouchEvent(ev);
            return base.DispatchTouchEvent(ev);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _viewX = e.GetX();
                    break;

                case MotionEventActions.Move:
                    // The view's new left edge is the finger's screen X minus the down offset.
                    // With the finger 40 px into the view and at raw X 300, the left edge moves to
                    // 260.
                    var newLeft = (int)(e.RawX - _viewX);
                    var newRight = newLeft + v.Width;
                    v.Layout(newLeft, v.Top, newRight, v.Bottom);
                    break;
            }
            return true;
        }

        private void showQrScan()
        {
            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
            {
                return;
            }

            // The scanner is set to clock in and is told this job, and the extra asks it to come
            // back here, so the next OnResume refreshes the list.
            ScannerHelpers.Set.ScannerIntent(DataClasses.ClockEntry.ClockAction.In);
            ScannerHelpers.Set.SelectedJobInstanceId(jobInstance.GUID);
            RunOnUiThread(() =>
            {
                Intent intent = new Intent(this, typeof(QrScannerActivity));
                intent.PutExtra("ReturnToJobInstance", true.ToString());
                StartActivity(intent);
            });
        }

        private void showConfirmDialog()
        {
            // Finishing needs add-records permission; this path shows the general permission
            // message, while the clocking paths show the clocking one.
            if (FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime)?.Permission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.PERMISSION_NOT_GRANTED);
                return;
            }
            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
            {
                return;
            }   
            RunOnUiThread(() =>
            {
                Intent intent = new Intent(this, typeof(FinishJobInstanceConfirmationPromptActivity));
                StartActivity(intent);
                // Back up the stack to the employee list i.e. close this activity.
                Finish();
            });
        }

        private void showSelectEmployee()
        {
            if (FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime)?.Permission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                return;
            }
            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
            {
                return;
            }
            // The picker is configured through its static fields before it starts, and the
            // employee list it gets comes from this thread.
            SelectActiveEmployee.showJobDetail = true;
            SelectActiveEmployee.showActivityDetail = true;
            SelectActiveEmployee.showTimeDetail = true;
            SelectActiveEmployee.Employees = Employee.Find.AllClockedInLocallyByAuthority(AccountSettings.AccountDateTime, AccountSettings.UserGuid.ToString()).ToList();
            // Employees already on this job are left out, so only workers clocked in elsewhere can
            // be adopted.
            SelectActiveEmployee.Employees.RemoveAll(a =>
                {
                    return a.currentJobInstance(AccountSettings.AccountDateTime) != null && a.currentJobInstance(AccountSettings.AccountDateTime)._GUID == jobInstance._GUID;
                }
            );
            // The selection is cleared, so OnResume assigns only an employee picked in this round.
            ScannerHelpers.Set.SelectedEmployeeId(null);
            RunOnUiThread(() =>
            {
                Intent intent = new Intent(this, typeof(SelectActiveEmployee));
                StartActivity(intent);
            });
        }

        void finishAnimation()
        {
            // The row may have scrolled off or the list been rebuilt while the animation ran; then
            // there is no child and the removal stops.
            View hitRowButton = employeesListView?.GetChildAt(listItemPosition);
            if(hitRowButton == null)
            {
                return;
            }

            // Makes sure position - 1 is still a valid index after any refresh. With 3 employees,
            // position 3 reads index 2, and position 4 stops here.
            if (employeesWorkingOnThisJobInstance.Count < position)
            {
                return;
            }

            var employeeGuid = employeesWorkingOnThisJobInstance?.ElementAt(position -1)?._GUID;
            if (employeeGuid == null)
            {
                return;
            }

            if (FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime)?.Permission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                return;
            }
    
            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
            {
                return;
            }

            switch (swipeGesture)
            {
                case (gestureTypes.swipeRight):
                {
                    // The row is removed from the view, the list and the adapter at once, so the
                    // screen updates before the slower unassignment runs on the thread below.
                    RunOnUiThread(() =>
                    {
                        employeesListView?.RemoveViewInLayout(hitRowButton);
                        employeesWorkingOnThisJobInstance?.RemoveAt(position - 1);
                        employeeAdapter?.RemoveAt(position - 1);
                        employeeAdapter?.NotifyDataSetChanged();
                        
                        new System.Threading.Thread(() =>
                        {
                            List<Employee> employeeRemovalAttempt = new List<Employee>();
                            employeeRemovalAttempt.Add(DataClasses.Employee.Find.ByGUID(employeeGuid));
                            if(employeeRemovalAttempt == null) { return; }
                            
                            DateTime updated = AccountSettings.AccountDateTime;
                            
                            // Unassigns the employee using the account time, the current UTC
                            // aligned to the server, the GPS enforcement settings and the clock
                            // offset in ticks. The result holds only the employees actually
                            // removed.
                            List<Employee> removedEmployees = jobInstance?.UnassignEmployees(RunOnUiThread, this, employeeRemovalAttempt, updated, DateTimeExtensionMethods.alignWithServerUtc(DateTime.UtcNow), AccountSettings.UserGuid, ApplicationPreferences.EnforceGps, AccountSettings.UserEnforceGps, AccountSettings.localDateTimeOffsetFromServerUtc.Ticks);
                            Gps.TryStartLocationServices();
                    
                            if (removedEmployees != null && removedEmployees.Count > 0)
                            {
                                List<Guid> clockEntryGuids = new List<Guid>();
                                List<String> employeeNames = new List<String>();
                                foreach (var employee in removedEmployees)
                                {
                                    employeeNames.Add(employee.FullName);
                                    // For each removed employee, the clock-out just made on this
                                    // device is collected, so the units feedback prompt can attach
                                    // its answers to those entries.
                                    clockEntryGuids.Add(employee.MostRecentClockOutOnDevice(updated).GUID);
                                }

                                // The job's helper data is updated only when someone was actually
                                // removed, and before the prompt is shown.
                                jobInstance?.updateHelpers(updated, AccountSettings.UserGuid);
                                UnitsFeedbackUIHelper.ShowPrompt(RunOnUiThread, this, clockEntryGuids, employeeNames, false);
                            }
                        }).Start();
                    });

                    break;
                }
            }
        }
    }
}
