/*
 * A searchable list for picking an employee. The result is written to ScannerHelpers as the
 * selected employee GUID before the screen returns. The static Employees list is read on every
 * refresh: it is filtered by name, sorted, and bound to the list through a new adapter, with the
 * static detail flags controlling what each row shows. A full-screen options overlay is added on
 * top of the layout. Toggling it, with the options button, the menu key or Back, switches between
 * the overlay and a drop area shown at the top.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using com.bralavel.mobile.shared.DataClasses;
using Microsoft.AppCenter.Crashes;
using BralaVel.Resources.Classes.AndroidActivity;

namespace BralaVel
{
    [Activity(Label = "Select an employee", MainLauncher = false, Icon = "@drawable/icon", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SelectActiveEmployee : ActivityExtended
    {
        /// <summary>
        /// Static and never assigned in this class. Refresh treats null or empty as "no employees".
        /// </summary>
        public static List<Employee> Employees;
        public View optionsWidget;
        /// <summary>
        /// Holds exactly the list bound to the current adapter, in display order, so that
        /// OnListItemClick can map a row position back to an employee.
        /// </summary>
        List<Employee> filteredEmployees;
        private EmployeeClockedInFragmentAdapter employeeAdapter;

        /// <summary>
        /// Static flags passed to each new adapter. They therefore apply to every instance of this
        /// screen.
        /// </summary>
        public static bool showJobDetail = true;
        public static bool showActivityDetail = true;
        public static bool showTimeDetail = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LayoutSelectEmployee);

            // The selection is cleared on create, so backing out without choosing leaves no
            // employee selected.
            ScannerHelpers.Set.SelectedEmployeeId(null);

            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);

            RunOnUiThread(() =>
            {
                var inflater = LayoutInflater.From(this);

                optionsWidget = inflater.Inflate(Resource.Layout.LayoutPrimaryOptionsFrame, null);

                // The overlay is added on top of the content view at full size, so it draws over
                // the list.
                AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

                var btnRefresh = FindViewById<Button>(Resource.Id.btnRefresh);
                // The refresh button in the overlay is hidden on this screen.
                btnRefresh.Visibility = ViewStates.Gone;
                
                var fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
                var fontRegular = Typeface.CreateFromAsset(Assets, "OpenSans-Regular.ttf");

                FindViewById<TextView>(Resource.Id.textViewNoEmployees).SetTypeface(fontLight, TypefaceStyle.Normal);
                FindViewById<EditText>(Resource.Id.editTextSearch).SetTypeface(fontLight, TypefaceStyle.Normal);

                FindViewById<RelativeLayout>(Resource.Id.layoutOptions).Click += (object sender, EventArgs e) =>
                {
                    showOrHideMenu();
                }; 

                FindViewById<ListView>(Resource.Id.listViewDropList).ItemClick += OnListItemClick;
                FindViewById<EditText>(Resource.Id.editTextSearch).AfterTextChanged += EditTextSearch_AfterTextChanged;

            });
        }

        /// <summary>
        /// The search is a case-insensitive substring match on FullName, and the results are then
        /// ordered by FullName. For example, "an" keeps "Dan Roe" and "Ann Lee" and shows them as
        /// "Ann Lee", "Dan Roe". With an empty search, the whole list is sorted.
        /// </summary>
        public void Refresh(string search = "")
        {
            if (Employees != null && Employees.Count > 0)
            {
                filteredEmployees = Employees;
                if (search != string.Empty)  filteredEmployees = filteredEmployees.Where(a => a.FullName.ToLower().Contains(search.ToLower())).ToList();
                filteredEmployees = filteredEmployees.OrderBy(a => a.FullName).ToList();
                employeeAdapter = new EmployeeClockedInFragmentAdapter(this, filteredEmployees, showJobDetail, showTimeDetail, showActivityDetail);
                RunOnUiThread(() =>
                {
                    FindViewById<ListView>(Resource.Id.listViewDropList).RemoveAllViewsInLayout();
                    FindViewById<ListView>(Resource.Id.listViewDropList).Adapter = employeeAdapter;
                    FindViewById<ListView>(Resource.Id.listViewDropList).Visibility = ViewStates.Visible;
                    FindViewById<TextView>(Resource.Id.textViewNoEmployees).Visibility = ViewStates.Gone;
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    FindViewById<ListView>(Resource.Id.listViewDropList).Visibility = ViewStates.Gone;
                    FindViewById<TextView>(Resource.Id.textViewNoEmployees).Visibility = ViewStates.Visible;
                });
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            RunOnUiThread(() =>
            {
                Refresh();
            });
        }

        protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            // Uses the position to index filteredEmployees, so the list must not change between
            // binding and the click.
            ScannerHelpers.Set.SelectedEmployeeId(new Guid(filteredEmployees[e.Position]._GUID));
            base.OnBackPressed();
        }

        /// <summary>
        /// Runs after every edit, rebuilding the filter and the adapter from scratch each time.
        /// </summary>
        public void EditTextSearch_AfterTextChanged(Object sender, EventArgs args)
        {
            RunOnUiThread(() =>
            {
                var searchString = FindViewById<EditText>(Resource.Id.editTextSearch)?.Text;
                Refresh(searchString);
            });
        }

        private void hideOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                // The drop area and the overlay are always set to opposite visibility. The 70dp
                // bottom padding that showOptionsMenu adds to the list is removed here.
                FindViewById<LinearLayout>(Resource.Id.optionFrameTopDropArea).Visibility = ViewStates.Gone;
                optionsWidget.Visibility = ViewStates.Visible;
                FindViewById<ListView>(Resource.Id.listViewDropList).SetPadding(0, 0, 0, 0);
            });
        }

        private void showOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                FindViewById<LinearLayout>(Resource.Id.optionFrameTopDropArea).Visibility = ViewStates.Visible;
                optionsWidget.Visibility = ViewStates.Gone;
                FindViewById<ListView>(Resource.Id.listViewDropList).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(70));
            });
        }

        private void showOrHideMenu()
        {
            // The drop area's visibility is the single flag that decides which way the toggle
            // goes.
            if (FindViewById<LinearLayout>(Resource.Id.optionFrameTopDropArea).Visibility == ViewStates.Gone) showOptionsMenu();
            else hideOptionsMenu();
        }

        /// <summary>
        /// The menu key toggles the drop area instead. Returning false means no system options menu
        /// is displayed.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            showOrHideMenu();
            return false;
        }

        /// <summary>
        /// When the drop area is open, Back only closes it. A second Back then leaves the screen
        /// without choosing an employee.
        /// </summary>
        public override void OnBackPressed()
        {
            if (FindViewById<LinearLayout>(Resource.Id.optionFrameTopDropArea).Visibility == ViewStates.Visible)
            {
                hideOptionsMenu();
            }
            else
                base.OnBackPressed();
        }
    }
}
