/*
 * Shows the employees clocked in on this device in a searchable list sorted by name, and lets the
 * user change their clocking by swiping rows. Refresh queries and filters on a background thread
 * and installs the list and adapter on the UI thread, where a counter drops results from older
 * refreshes. Every touch passes through DispatchTouchEvent into a gesture detector. A left swipe
 * stores the row's employee and prompts for an activity code, which OnResume later applies; a
 * right swipe slides the row off and OnAnimationEnd ends the employee's activity or job, or clocks
 * them in or out. A hamburger panel and the search field switch the clock-all-out button and the
 * list's bottom padding.
 */
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Views;
using System.Threading;
using System.Linq;
using Android.Content.PM;
using System;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using System.Collections.Generic;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using System.Drawing;
using Android.Views.Animations;
using com.bralavel.mobile.shared.ui.navigation;
using BralaVel.secure.bralavel.com.v2;

namespace BralaVel
{
    [Activity(
        Icon = "@drawable/icon",
        MainLauncher = false,
        Label = "Employees Clocked In",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize,
        LaunchMode = LaunchMode.SingleTask
    )]
    public class DisplayEmployeesClockedInToThisDevice : ActivityExtended, View.IOnTouchListener, Android.Views.Animations.Animation.IAnimationListener
    {
        /// <summary>
        /// Last swipe direction, written by the gesture handlers and read in OnAnimationEnd to
        /// choose what the finished slide does.
        /// </summary>
        private enum gestureTypes { swipeLeft, swipeRight };
        /// <summary>
        /// SelectActivityCode's value, 1, is passed as the request code when GestureLeft prompts
        /// for an activity code.
        /// </summary>
        enum ExternalActivityStarted { Nothing, SelectActivityCode };
        /// <summary>
        /// Rows currently listed, in adapter order; the swipe handlers index into it by list
        /// position, and Refresh replaces it only on the UI thread.
        /// </summary>
        private List<Employee> employees;
        private Android.Views.GestureDetector _gestureDetector;
        private GestureListener _gestureListener;
        /// <summary>
        /// Finger's X inside the touched view at Down, so OnTouch's Move keeps the same grab point
        /// while dragging.
        /// </summary>
        private float _viewX;
        /// <summary>
        /// Set by a swipe to a copy of the row's employee loaded again by GUID; OnResume uses it to
        /// apply a chosen activity code and then clears it.
        /// </summary>
        private Employee selectedEmployee = null;
        public View optionsWidget;
        EmployeeClockedInFragmentAdapter employeeAdapter;
        /// <summary>
        /// Adapter position of the swiped row, or employees.Count when the touch hit no row.
        /// </summary>
        private int indexOfItemBeingSwipedOrAnimated;
        /// <summary>
        /// Index of the swiped row among the visible child views, i.e. its position minus
        /// FirstVisiblePosition, which is what GetChildAt and RemoveViewInLayout expect.
        /// </summary>
        private int indexOfFirstItemInViewsCurrentPosition;
        private gestureTypes swipeGesture;
        // Counts the refreshes, so only the newest one replaces the list.
        private int refreshCount;

        /// <summary>
        /// The gesture detector is created last, and until then DispatchTouchEvent skips it through
        /// the null check.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.displayEmployeesClockedInToThisDevice);
            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);

            // Called from OnCreate, which runs on the UI thread, so RunOnUiThread runs this block
            // at once instead of queuing it.
            RunOnUiThread(() =>
            {
                var inflater = LayoutInflater.From(this);
                // The options header is inflated without a parent and added over the content to
                // fill the window; hideOptionsMenu and showOptionsMenu switch it against the menu
                // panel.
                optionsWidget = inflater.Inflate(Resource.Layout.common_header_options_widget, null);
                AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.FillParent));

                FindViewById<RelativeLayout>(Resource.Id.layoutHamburger).Click += delegate (object sender, EventArgs e) {
                    showOrHideMenu();
                };

                // Without the feature the button gets no click handler, and every other place that
                // makes it visible also checks the feature.
                if (AccountSettings.AllowClockOutAllFeature)
                {
                    FindViewById<Button>(Resource.Id.usersListClockAllOut).Click += buttonListActiveEmployeesClockAllOut_Click;
                }

                // Each edit re-runs Refresh with the full text, and focus changes move the
                // clock-all-out button and padding out of the way.
                FindViewById<EditText>(Resource.Id.editTextSearch).AfterTextChanged += EditTextSearch_AfterTextChanged;
                FindViewById<EditText>(Resource.Id.editTextSearch).FocusChange += EditTextSearch_AfterFocusChanged;

                Typeface openSansLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
                Typeface openSansRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

                FindViewById<TextView>(Resource.Id.emptyText).SetTypeface(openSansLight, TypefaceStyle.Normal);
                FindViewById<Button>(Resource.Id.usersListClockAllOut).SetTypeface(openSansRegular, TypefaceStyle.Normal);

                FindViewById<EditText>(Resource.Id.editTextSearch).SetTypeface(openSansLight, TypefaceStyle.Normal);

                // Swipes are recognised from the touches the activity forwards in
                // DispatchTouchEvent; the press events go to empty handlers.
                _gestureListener = new GestureListener();
                _gestureListener.SwipeRightEvent += GestureRight;
                _gestureListener.SwipeLeftEvent += GestureLeft;
                _gestureListener.DownPressEvent += DownPress;
                _gestureListener.UpPressEvent += UpPress;
                _gestureDetector = new Android.Views.GestureDetector(this, _gestureListener);
            });
        }

        /// <summary>
        /// While the search box has focus the clock-all-out button is hidden and the list keeps
        /// 70dp of bottom padding; on losing focus the padding grows to 165dp when the button comes
        /// back, making room for it.
        /// </summary>
        public void EditTextSearch_AfterFocusChanged(object sender, View.FocusChangeEventArgs args)
        {
            if (args.HasFocus)
            {
                RunOnUiThread(() =>
                {
                    FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = ViewStates.Gone;
                });
                RunOnUiThread(() =>
                {
                    FindViewById<ListView>(Resource.Id.list).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(70));
                });
            }
            else
            {
                // As in Refresh, the button comes back only with the feature and a listed employee.
                var showClockAllOut = AccountSettings.AllowClockOutAllFeature && employees?.Count > 0;
                RunOnUiThread(() =>
                {
                    FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = showClockAllOut ? ViewStates.Visible : ViewStates.Gone;
                });
                RunOnUiThread(() =>
                {
                    FindViewById<ListView>(Resource.Id.list).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(showClockAllOut ? 165 : 70));
                });
            }
        }
        /// <summary>
        /// Runs on every change, so typing "ann" starts three refreshes; refreshCount lets only the
        /// last one's list appear.
        /// </summary>
        public void EditTextSearch_AfterTextChanged(object sender, EventArgs args)
        {
            RunOnUiThread(() =>
            {
                var search = FindViewById<EditText>(Resource.Id.editTextSearch).Text;
                Refresh(search);
            });
        }
        /// <summary>
        /// Hides the clock-all-out button the same way gaining focus does.
        /// </summary>
        public void EditTextSearch_Clicked(object sender, EventArgs args)
        {
            RunOnUiThread(() =>
            {
                FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = ViewStates.Gone;
            });
        }
        /// <summary>
        /// A missing AddRecords permission counts as Adjust, so only an explicit NoAccess blocks
        /// this; otherwise everyone is clocked out, the menu panel closes and the list reloads.
        /// </summary>
        public void buttonListActiveEmployeesClockAllOut_Click(object sender, EventArgs args)
        {
            FeaturePermission permission = FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime);
            var addRecordsPermission = permission == null ? PermissionFlag.Adjust : permission.Permission;

            if (addRecordsPermission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                return;
            }

            Employee.ClockEveryoneOut(RunOnUiThread, this);
            hideOptionsMenu();
            Refresh();
        }
        /// <summary>
        /// Closes the menu panel, shows the options header again and drops the list's bottom
        /// padding to zero.
        /// </summary>
        void hideOptionsMenu()
        {
            RunOnUiThread(() => {
                FindViewById<LinearLayout>(Resource.Id.layoutGettingStartedProgress).Visibility = ViewStates.Gone;
                optionsWidget.Visibility = ViewStates.Visible;
                FindViewById<ListView>(Resource.Id.list).SetPadding(0, 0, 0, 0);
            });
        }

        /// <summary>
        /// Opens the menu panel in place of the header and reserves 165dp of list padding with the
        /// clock-all-out button or 70dp without it.
        /// </summary>
        void showOptionsMenu()
        {
            RunOnUiThread(() => {
                FindViewById<LinearLayout>(Resource.Id.layoutGettingStartedProgress).Visibility = ViewStates.Visible;
                optionsWidget.Visibility = ViewStates.Gone;
                var allowClockout = AccountSettings.AllowClockOutAllFeature;
                FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = allowClockout ? ViewStates.Visible : ViewStates.Gone;
                if (allowClockout)
                {
                    FindViewById<ListView>(Resource.Id.list).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(165));
                }
                else
                {
                    FindViewById<ListView>(Resource.Id.list).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(70));
                }
            });
        }

        /// <summary>
        /// The panel's visibility is the only open or closed state, so the toggle reads it
        /// directly.
        /// </summary>
        void showOrHideMenu()
        {
            if (FindViewById<LinearLayout>(Resource.Id.layoutGettingStartedProgress).Visibility == ViewStates.Gone)
            {
                showOptionsMenu();
            }
            else
            {
                hideOptionsMenu();
            }
        }
        /// <summary>
        /// The menu key toggles the panel, and returning false keeps the system options menu from
        /// appearing.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            showOrHideMenu();
            return false;
        }

        /// <summary>
        /// Back first closes an open panel; only with the panel closed does it leave the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (FindViewById<LinearLayout>(Resource.Id.layoutGettingStartedProgress).Visibility == ViewStates.Visible)
            {
                hideOptionsMenu();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Reloads the clocked-in list, keeping only names that contain the search text when one is
        /// given; null counts as no search.
        /// </summary>
        public void Refresh(string search = "")
        {
            if (search == null)
            {
                search = string.Empty;
            }
            // The query runs on a background thread into its own list, and every view change goes
            // back through RunOnUiThread. The employees field and the adapter are replaced there,
            // where the swipe handlers read them, and only by the newest refresh.
            var refresh = Interlocked.Increment(ref refreshCount);
            var thread = new Thread(() =>
            {
                // The result goes into a local that shadows the field, so nothing shared changes
                // on this thread.
                var employees = Employee.Find.AllClockedInLocallyByAuthority(AccountSettings.AccountDateTime, AccountSettings.UserGuid.ToString());

                if (employees?.Count > 0)
                {
                    RunOnUiThread(() =>
                    {
                        FindViewById<TextView>(Resource.Id.emptyText).Visibility = ViewStates.Gone;
                    });

                    // Both sides are lowercased, so the search "an" keeps "Dana Lee" and "ANNE
                    // Roe"; null entries are dropped. When nothing matches, the message shows and
                    // an empty list is still installed below it.
                    if (search != string.Empty)
                    {
                        employees = employees.Where(a => {
                            return a != null
                                && a.FullName.ToLower().Contains(search.ToLower());
                        })?.ToList();

                        if (employees?.Count == 0)
                        {
                            RunOnUiThread(() =>
                            {
                                FindViewById<TextView>(Resource.Id.emptyText).Text = "No employees found.";
                                FindViewById<TextView>(Resource.Id.emptyText).Visibility = ViewStates.Visible;
                            });
                        }
                    }

                    // Sorting after filtering gives the adapter, the employees field and the swipe
                    // positions one shared order.
                    employees = employees?.OrderBy(a => a?.FullName)?.ToList();
                    // The adapter is built on the background thread and handed to the UI thread
                    // together with its list.
                    var employeeAdapter = new EmployeeClockedInFragmentAdapter(this, employees, true, true, true);

                    RunOnUiThread(() =>
                    {
                        // A newer Refresh has started since this one, so this result is dropped;
                        // if refreshes 3 and 4 overlap and 3 finishes last, 3's list is ignored.
                        if (refresh != refreshCount)
                        {
                            return;
                        }
                        this.employees = employees;
                        this.employeeAdapter = employeeAdapter;
                        // While the search box has focus the button stays hidden, as the focus
                        // handler set it.
                        if (!FindViewById<EditText>(Resource.Id.editTextSearch).IsFocused)
                        {
                            FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = AccountSettings.AllowClockOutAllFeature ? ViewStates.Visible : ViewStates.Gone;
                        };
                        FindViewById<ListView>(Resource.Id.list).RemoveAllViewsInLayout();
                        FindViewById<ListView>(Resource.Id.list).Adapter = employeeAdapter;
                        FindViewById<ListView>(Resource.Id.list).Visibility = ViewStates.Visible;
                    });
                }
                else
                {
                    // A null or empty query result hides the list and button and shows the
                    // zero-employees message; a search with no matches is handled in the branch
                    // above.
                    RunOnUiThread(() =>
                    {
                        if (refresh != refreshCount)
                        {
                            return;
                        }
                        this.employees = employees;
                        FindViewById<Button>(Resource.Id.usersListClockAllOut).Visibility = ViewStates.Gone;
                        FindViewById<ListView>(Resource.Id.list).Visibility = ViewStates.Gone;
                        FindViewById<TextView>(Resource.Id.emptyText).Text = "0 employees clocked in on this device";
                        FindViewById<TextView>(Resource.Id.emptyText).Visibility = ViewStates.Visible;
                    });
                }
            });

            thread.Start();
        }

        /// <summary>
        /// Runs on a worker thread. Coming back from SelectActivityCodeFromList with an employee
        /// stored by a left swipe applies the chosen activity code to that employee; the employee
        /// is then cleared so a later resume cannot apply it again, and the list reloads.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            var thread = new Thread(() =>
            {
                if (TypeOfPreviousActivity() == typeof(SelectActivityCodeFromList).ToString() && selectedEmployee != null)
                {
                    var activityCodeGuid = com.bralavel.mobile.shared.AppSharedProperties.Common.ScannerHelpers.Get.SelectedActivityCodeId();
                    selectedEmployee.SwitchToNewActivity(RunOnUiThread, this, activityCodeGuid);
                }

                selectedEmployee = null;
                Refresh();
            });
            thread.Start();

        }

        /// <summary>
        /// Down and up presses are subscribed but do nothing.
        /// </summary>
        void UpPress(MotionEvent e)
        {
        }
        void DownPress(MotionEvent e)
        {
        }
        /// <summary>
        /// Resolves the row under the start of the swipe and prompts for that employee's activity
        /// code, passing the current job instance's GUID or Guid.Empty when there is none.
        /// </summary>
        void GestureLeft(MotionEvent first, MotionEvent second)
        {
            swipeGesture = gestureTypes.swipeLeft;
            // PointToPosition needs list-local coordinates, so the list's Y is subtracted from the
            // touch Y; -1 means no row and becomes employees.Count, which the range check below
            // rejects.
            indexOfItemBeingSwipedOrAnimated = FindViewById<ListView>(Resource.Id.list).PointToPosition((int)first.GetX(), (int)first.GetY() - (int)FindViewById<ListView>(Resource.Id.list).GetY());
            if (indexOfItemBeingSwipedOrAnimated == -1)
            {
                indexOfItemBeingSwipedOrAnimated = employees.Count;
            }
            // Example: touching adapter position 12 while position 9 is first visible gives child
            // index 3.
            indexOfFirstItemInViewsCurrentPosition = indexOfItemBeingSwipedOrAnimated - FindViewById<ListView>(Resource.Id.list).FirstVisiblePosition;

            if (indexOfItemBeingSwipedOrAnimated >= employees.Count)
            {
                return;
            }

            var employeeGuid = employees.ElementAt(indexOfItemBeingSwipedOrAnimated)._GUID;
            // The employee stays selected even when the permission or hashtag checks below stop
            // the prompt.
            selectedEmployee = Employee.Find.ByGUID(employeeGuid);

            FeaturePermission permission = FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime);
            var addRecordsPermission = permission == null ? PermissionFlag.Adjust : permission.Permission;

            if (addRecordsPermission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                return;
            }

            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
                return;
            // A code picked in SelectActivityCodeFromList is applied later in OnResume to
            // selectedEmployee.
            ActivityCodeUIHelper.TryPrompt(RunOnUiThread, this, (int)ExternalActivityStarted.SelectActivityCode, selectedEmployee, selectedEmployee?.currentJobInstance(AccountSettings.AccountDateTime)?.GUID ?? Guid.Empty, null);
        }        
        /// <summary>
        /// Same row lookup as GestureLeft, then the visible row slides right by the full display
        /// width in 150ms; the clocking change waits for OnAnimationEnd.
        /// </summary>
        void GestureRight(MotionEvent first, MotionEvent second)
        {
            swipeGesture = gestureTypes.swipeRight;
            indexOfItemBeingSwipedOrAnimated = FindViewById<ListView>(Resource.Id.list).PointToPosition((int)first.GetX(), (int)first.GetY() - (int)FindViewById<ListView>(Resource.Id.list).GetY());
            if (indexOfItemBeingSwipedOrAnimated == -1)
            {
                indexOfItemBeingSwipedOrAnimated = employees.Count;
            }
            indexOfFirstItemInViewsCurrentPosition = indexOfItemBeingSwipedOrAnimated - FindViewById<ListView>(Resource.Id.list).FirstVisiblePosition;
            var v = FindViewById<ListView>(Resource.Id.list).GetChildAt(indexOfFirstItemInViewsCurrentPosition);
            // A position with no visible child view returns here without animating.
            if (v == null)
            {
                return;
            }
            var disp = WindowManager.DefaultDisplay;
 
            v.ClearAnimation();
            DisplayMetrics displaymetrics = new DisplayMetrics();
            disp.GetMetrics(displaymetrics);
            var tranAnim = new TranslateAnimation(0.0f, displaymetrics.WidthPixels, 0.0f, 0.0f);
            tranAnim.Duration = 150;
            tranAnim.SetAnimationListener(this);
            v.StartAnimation(tranAnim);
        }    

    //  Implemented voids are required for the Animation.IAnimationListener interface
        public void OnAnimationStart(Android.Views.Animations.Animation animation)
        {
            // can be used to perform some task when animation starts
        }
        public void OnAnimationRepeat(Android.Views.Animations.Animation animation)
        {
            // can be used to perform some task when animation repeats
        }
        /// <summary>
        /// Runs when the right-swipe slide ends. It checks the stored position against the current
        /// list, reloads the employee by GUID and repeats the permission and hashtag checks before
        /// acting.
        /// </summary>
        public void OnAnimationEnd(Android.Views.Animations.Animation animation)
        {
            // Captured here, so the removal on the UI thread uses this position even if a new
            // swipe overwrites the field meanwhile.
            var itemPosition = indexOfItemBeingSwipedOrAnimated;
            if (employees == null || employees.Count == 0)
            {
                // An empty list with a position above zero is sent to App Center as a tracked
                // error instead of being thrown.
                if (itemPosition > 0)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(new ArgumentNullException(nameof(employees),"employees should not be null, when itemPosition equals "+itemPosition));
                }
                return;
            }

            if (employees.Count <= indexOfItemBeingSwipedOrAnimated)
            {
                return;
            }

            var employeeGuid = employees?.ElementAt(itemPosition)?._GUID;
            if (employeeGuid == null)
            {
                return;
            }
            selectedEmployee = Employee.Find.ByGUID(employeeGuid);
            if (selectedEmployee == null)
            {
                return;
            }

            FeaturePermission permission = FeaturePermission.Find.ActivePermission(FeatureFlag.AddRecords, AccountSettings.AccountDateTime);
            var addRecordsPermission = permission == null ? PermissionFlag.Adjust : permission.Permission;

            if (addRecordsPermission == PermissionFlag.NoAccess)
            {
                CustomMessageUIHelper.ShowMessage(RunOnUiThread, this, CustomMessageUIHelper.MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED);
                return;
            }

            if (HashTagUIHelper.IsHashTagHitRequired(RunOnUiThread, this, true))
                return;

            // Only swipeRight acts; a left-swipe direction leaves nothing to do here.
            switch (swipeGesture)
            {
                case gestureTypes.swipeLeft:
                    break;
                case gestureTypes.swipeRight:
                    // The swiped employee, list, adapter and row are kept, so a later swipe,
                    // refresh or resume that changes the fields does not change this clock-out.
                    var swipedEmployee = selectedEmployee;
                    var swipedEmployees = employees;
                    var swipedAdapter = employeeAdapter;
                    var swipedRow = indexOfFirstItemInViewsCurrentPosition;
                    var thread = new Thread(() =>
                    {
                        if (swipedEmployee != null)
                        {
                            var accountDT = AccountSettings.AccountDateTime;

                            // The most recent clock entry picks the step: with an activity set
                            // only the activity ends, with only a job instance only that ends, and
                            // in both cases the row stays and the adapter redraws. With neither,
                            // the row is removed and the employee clocked in or out.
                            var mostRecentClockEntry = swipedEmployee.MostRecentClockEntryOnDevice(accountDT);
                            if (mostRecentClockEntry.activityCodeGUID != Guid.Empty)
                            {
                                swipedEmployee.SwitchToNoActivity(RunOnUiThread, this);
                                RunOnUiThread(() =>
                                {
                                    swipedAdapter.NotifyDataSetChanged();
                                });
                            }
                            else if (mostRecentClockEntry.jobInstanceGUID != Guid.Empty)
                            {
                                swipedEmployee.SwitchToNoJobInstanceOrActivity(RunOnUiThread, this);
                                RunOnUiThread(() =>
                                {
                                    swipedAdapter.NotifyDataSetChanged();
                                });
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    // Removal has to run on the UI thread in this order: the view,
                                    // then the backing list, then the adapter, with the list and
                                    // adapter removed at the same itemPosition so they stay
                                    // aligned.
                                    // A refresh since the swipe shows a new list, whose row is
                                    // left alone.
                                    if (swipedAdapter == employeeAdapter)
                                    {
                                        View v = FindViewById<ListView>(Resource.Id.list).GetChildAt(swipedRow);
                                        FindViewById<ListView>(Resource.Id.list).RemoveViewInLayout(v);
                                    }
                                    swipedEmployees.RemoveAt(itemPosition);
                                    swipedAdapter.RemoveAt(itemPosition);
                                    swipedAdapter.NotifyDataSetChanged();
                                    // Clocking runs after the row is gone; a non-null result is
                                    // the GUID handed to the units prompt.
                                    var result = swipedEmployee.ClockEmployeeInOrOut(RunOnUiThread, this);

                                    if (result != null)
                                    {
                                        // Removing the last row triggers Refresh, so the empty
                                        // message replaces the list.
                                        if (swipedAdapter.Count == 0)
                                        {
                                            Refresh();
                                        }

                                        // Units are asked for only when this employee should
                                        // collect them at the time captured before the thread's
                                        // work began.
                                        if (swipedEmployee.ShouldCollectUnit(accountDT))
                                        {
                                            UnitsFeedbackUIHelper.ShowPrompt(RunOnUiThread, this, (Guid)result, swipedEmployee.FullName, true);
                                        }
                                    }
                                });
                            }
                        }
                    });

                    thread.Start();

                    break;
            }
        }      

        /// <summary>
        /// The gesture detector sees every touch first, and normal dispatch still runs, so the list
        /// keeps scrolling and receiving taps.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            _gestureDetector?.OnTouchEvent(ev);
            return base.DispatchTouchEvent(ev);
        }

        /// <summary>
        /// Drags the view sideways with the finger and returns true for every non-null event.
        /// Example: grabbed 40px into the view with the finger at raw X 300, the view is laid out
        /// from 260 to 260 plus its width, top and bottom unchanged.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (e == null) return false;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    _viewX = e.GetX();
                    break;
                case MotionEventActions.Move:
                    int left = (int)(e.RawX - _viewX);
                    int right = left + v.Width;
                    v.Layout(left, v.Top, right, v.Bottom);
                    break;
            }
            return true;
        }
    }
}
