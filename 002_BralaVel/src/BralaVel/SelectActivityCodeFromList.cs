/*
 * Lets the user pick an activity code from the shared ActivityCodes list, filtered by a search
 * field and sorted by name, or choose none; the pick is stored through ScannerHelpers and the
 * screen closes. OnCreate clears the stored pick and wires the list, search field, None button and
 * an overlay options widget, and OnResume builds the list through Refresh. Refresh writes
 * FilteredCodes and hands it to a new ActivityCodeFragmentAdapter. List clicks index back into
 * FilteredCodes by position, so the two must stay in the same order. The options container is
 * toggled by the widget icon, the menu key or Back.
 */
using System;
using Android.Views;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Android.Graphics;
using Android.Content.Res;
using Android.App;
using Android.Content;
using BralaVel;
using BralaVel.Resources;
using System.Threading;
using BralaVel.Resources.Classes.AndroidActivity;
using Android.OS;
using com.bralavel.mobile.shared.AppSharedProperties.Sync;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.DataClasses;
using Android.Runtime;
using Android.Content.PM;
using Android.Text;
using com.bralavel.mobile.shared.AppSharedProperties.Common;

namespace BralaVel
{
    [Activity(
    LaunchMode = global::Android.Content.PM.LaunchMode.SingleTask,
    WindowSoftInputMode = SoftInput.AdjustResize,
    Label = "Select an activity code",
    MainLauncher = false,
    Icon = "@drawable/icon",
    ScreenOrientation = ScreenOrientation.Portrait)]
    public class SelectActivityCodeFromList : ActivityExtended
    {
        /// <summary>
        /// These lists are static, so the source list and its filtered view are shared by every
        /// instance. Refresh does nothing while ActivityCodes is null.
        /// </summary>
        internal static List<ActivityCode> ActivityCodes = null;
        internal static List<ActivityCode> FilteredCodes = null;
        public View optionsWidget;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


            SetContentView(Resource.Layout.ActivityCodeListDisplay);

            // Clearing the pick first means that leaving by Back without choosing leaves no code
            // selected.
            ScannerHelpers.Set.SelectedActivityCodeId(null);

            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);      

            // Build on UI thread.
            RunOnUiThread(
            () => {

                // options widget
                LayoutInflater inflater = LayoutInflater.From(this);
                optionsWidget = inflater.Inflate(Resource.Layout.OptionsWidget, null, false);
                // The widget is added over the whole content area as a full-size layer on top of
                // the list layout.
                AddContentView(optionsWidget, new
                    ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));


                Typeface fLite = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
                FindViewById<Button>(Resource.Id.buttonNone).SetTypeface(fLite, TypefaceStyle.Normal);
                FindViewById<EditText>(Resource.Id.searchField).SetTypeface(fLite, TypefaceStyle.Normal);


                #region ListView
                ListView listView;
                
                listView = FindViewById<ListView>(Resource.Id.listView);

                listView.ItemClick += OnListItemClick;

                FindViewById<Button>(Resource.Id.buttonNone).Click += OnButtonNoneClick;

                FindViewById<EditText>(Resource.Id.searchField).AfterTextChanged += EditTextSearch_AfterTextChanged;

                // toggle overlay clicked.
                FindViewById<RelativeLayout>(Resource.Id.optionsWidgetIcon).Click += (s,e) => { showOrHideMenu(); };

                #endregion

            });
        }

        /// <summary>
        /// Refreshes the ListView
        /// </summary>
        public void Refresh(string search = "")
        {
            if (ActivityCodes != null)
            {
                FilteredCodes = ActivityCodes;

                // Filtering is a case-insensitive substring match on _Name, and null entries are
                // dropped. Example: search "dr" keeps "Driving" and "Admin Draft", which the next
                // step orders as "Admin Draft", "Driving".
                if (search != string.Empty)
                    FilteredCodes = ActivityCodes?.Where(a => a != null && a._Name.ToLower().Contains(search.ToLower()))?.ToList();

                // Sorting also runs when there is no search, so the full list appears in name
                // order too.
                FilteredCodes = FilteredCodes?.OrderBy(a => a?._Name)?.ToList();

                if (FilteredCodes?.Count > 0)
                {
                    // A new adapter is built on every refresh; it copies the filtered codes into
                    // its own row list.
                    ActivityCodeFragmentAdapter activityCodesAdapter = new ActivityCodeFragmentAdapter(this, FilteredCodes);

                    RunOnUiThread(() =>
                    {
                        FindViewById<ListView>(Resource.Id.listView).RemoveAllViewsInLayout();
                        FindViewById<ListView>(Resource.Id.listView).Adapter = activityCodesAdapter;
                        FindViewById<ListView>(Resource.Id.listView).Visibility = ViewStates.Visible;
                    });
                }
                else
                {
                    // When nothing matches, the list is hidden entirely instead of showing an
                    // empty one.
                    RunOnUiThread(() =>
                    {
                        FindViewById<ListView>(Resource.Id.listView).Visibility = ViewStates.Gone;
                    });
                }
            }
        }

        private void hideOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                FindViewById<LinearLayout>(Resource.Id.optionsWidgetContainer).Visibility = ViewStates.Gone;
                optionsWidget.Visibility = ViewStates.Visible;
                FindViewById<ListView>(Resource.Id.listView).SetPadding(0,0,0,0);
            });

        }
        private void showOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                FindViewById<LinearLayout>(Resource.Id.optionsWidgetContainer).Visibility = ViewStates.Visible;
                optionsWidget.Visibility = ViewStates.Gone;
                // Adds 70 dp of bottom padding to the list while the container is open;
                // hideOptionsMenu resets the padding to zero.
                FindViewById<ListView>(Resource.Id.listView).SetPadding( 0, 0, 0, Measure.ConvertDpToPixels(70) );

            });
        }

        private void showOrHideMenu()
        {
            if (FindViewById<LinearLayout>(Resource.Id.optionsWidgetContainer).Visibility == ViewStates.Gone)
                showOptionsMenu();
            else
                hideOptionsMenu();
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            showOrHideMenu();

            // Returning false stops the system options menu from appearing, so the menu key only
            // toggles this screen's own overlay.
            return false;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The thread only posts Refresh back to the UI thread, so the list is built there
            // after OnResume returns.
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    Refresh();
                });
            }).Start();
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes FilteredCodes because the adapter rows were built from that list
            // in the same order. base.OnBackPressed is called directly to skip the overlay check
            // in this class's override.
            ScannerHelpers.Set.SelectedActivityCodeId(FilteredCodes[e.Position].GUID);

            base.OnBackPressed();
        }


        public void EditTextSearch_AfterTextChanged(object sender, EventArgs args)
        {
            RunOnUiThread(() =>
            {
                var searchText = FindViewById<EditText>(Resource.Id.searchField)?.Text;

                Refresh(searchText);

            });
        }

        protected void OnButtonNoneClick(object sender, EventArgs args)
        {
            // Stores no selection and closes through the base Back, bypassing this class's overlay
            // handling.
            ScannerHelpers.Set.SelectedActivityCodeId(null);

            base.OnBackPressed();
        }

        public override void OnBackPressed()
        {
            // Back first closes an open options container, and only a second Back leaves the
            // screen.
            if (FindViewById<LinearLayout>(Resource.Id.optionsWidgetContainer).Visibility == ViewStates.Visible)
                hideOptionsMenu();
            else
                base.OnBackPressed();
        }
    }


    /// <summary>
    /// Adapts a list of activity codes to the ListView, wrapping each code in an
    /// ActivityCodeListItem whose id is its position when the adapter was built.
    /// </summary>
    public class ActivityCodeFragmentAdapter : BaseAdapter
    {
        private Android.App.Activity context;
        private List<ActivityCodeListItem> items = new List<ActivityCodeListItem>();
        Typeface fLite = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Light.ttf");

        public ActivityCodeFragmentAdapter(Android.App.Activity context, List<ActivityCode> items)
        {
            this.context = context;
            // The input is copied with ToList before looping, and each item's id is the count
            // added so far, giving ids 0, 1, 2 in list order.
            if (items != null)
                foreach (var item in items.ToList())
                    this.items.Add(new ActivityCodeListItem(this.items.Count, item));

        }
        public void RemoveAt(int index)
        {
            // Out-of-range indexes are ignored rather than thrown.
            if (index <= items.Count - 1 && index >= 0)
            {
                try
                {
                    items.RemoveAt(index);
                }
                catch { }
            }
        }

        public override int Count
        {
            get
            {
                if (items == null) return 0;
                return items.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // No item object is exposed; callers read selections by position instead, as
            // OnListItemClick does.
            return null;
        }
        public override long GetItemId(int position)
        {
            return items[position].id;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row view is reused when the ListView supplies one, so only the text and
            // font are set again.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ActivityCodeListItem, parent, false);
            TextView textActivityCodeName = view.FindViewById<TextView>(Resource.Id.activityCodeName);
            
            context.RunOnUiThread(() =>
            {
                textActivityCodeName.Text = items[position].activityCode._Name;
            });

            textActivityCodeName.SetTypeface(fLite, TypefaceStyle.Normal);

            return view;
        }
    }

    class ActivityCodeListItem
    {
        public long id { get; set; }
        public ActivityCode activityCode { get; set; }
        public ActivityCodeListItem(long id, ActivityCode activityCode)
        {
            this.id = id;
            this.activityCode = activityCode;
        }
    }

}
