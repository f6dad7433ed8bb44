/*
 * Lists hash tags, filtered by a search box and sorted by tag text, and stores the tapped tag's
 * GUID as the selected one before closing. Refresh builds FilteredHashTags from the static
 * HashTags on resume and after each search edit, and both the list adapter and the click handler
 * index that same list. An options widget laid over the layout opens and closes a menu. The menu
 * can also be closed with Back or toggled through the options menu key.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
using static com.bralavel.mobile.shared.AppSharedProperties.Common.ScannerHelpers;
using com.bralavel.mobile.shared.DataClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using BralaVel.Resources.Classes.AndroidActivity;
using System.Collections.Concurrent;
using com.bralavel.mobile.shared.UI_Helper;

namespace BralaVel
{
    [Activity(LaunchMode = LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.AdjustResize, Label = "Select a Hash Tag", MainLauncher = false, Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SelectHashTagFromList : ActivityExtended
    {
        /// <summary>
        /// Source list read by Refresh; while it is null, Refresh changes nothing on screen.
        /// </summary>
        internal static List<HashTag> HashTags;
        /// <summary>
        /// Rows currently shown; OnListItemClick looks up the tapped position in it.
        /// </summary>
        internal static List<HashTag> FilteredHashTags;
        public View optionsWidget = null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SelectHashTag);

            // Clears any earlier choice, so leaving without a tap leaves no hash tag selected.
            Set.SelectedHashTagId(null);
            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);//App warping issue
            RunOnUiThread(() =>
            {
                LayoutInflater inflater = LayoutInflater.From(this);
                optionsWidget = inflater.Inflate(Resource.Layout.OptionsWidget, null);
                // Added on top of the content view at full width and height.
                AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

                var openSans = Android.Graphics.Typeface.CreateFromAsset(this.Assets, "OpenSans-Light.ttf");
                var etxtSearch = FindViewById<EditText>(Resource.Id.etxtSearch);
                etxtSearch.SetTypeface(openSans, Android.Graphics.TypefaceStyle.Normal);

                var noHashTagsView = base.FindViewById<TextView>(Resource.Id.txtTimeCardCodeListViewNoTimeCardCodes);
                noHashTagsView.SetTypeface(openSans, Android.Graphics.TypefaceStyle.Normal);

                var optionsButton = FindViewById<RelativeLayout>(Resource.Id.btnOptions);
                optionsButton.Click += (object sender, EventArgs e) =>
                {
                    showOrHideMenu();
                };

                var hashTagsListView = FindViewById<ListView>(Resource.Id.lstHashTags);
                hashTagsListView.ItemClick += OnListItemClick;

                // Each edit of the search box filters the list again.
                etxtSearch.AfterTextChanged += EditTextSearch_AfterTextChanged;
            });
        }

        /// <summary>
        /// Both sides are lowercased, so matching ignores case, and the result is sorted by tag
        /// text. Example: with tags "lab", "Beta" and null, the search "Ab" keeps only "lab", while
        /// an empty search shows "Beta" then "lab".
        /// </summary>
        public void Refresh(string search = "")
        {
            if (HashTags != null)
            {
                // Null entries are dropped whether or not there is search text.
                FilteredHashTags = HashTags.Where(a => a != null).ToList();
                // The default empty string means no filter.
                if (search != string.Empty)
                    FilteredHashTags = HashTags?
                        .Where(a => a != null && a._Tag.ToLower().Contains(search.ToLower()))
                        .ToList();

                FilteredHashTags = FilteredHashTags
                    ?.OrderBy(a => a?._Tag)
                    .ToList();

             

                // When there are rows, a fresh adapter replaces the old one and the empty message
                // is hidden; otherwise the list is hidden and the message is shown.
                if (FilteredHashTags?.Count > 0)
                {
                    var hashTagsAdapter = new HashTagFragmentAdapter(this, FilteredHashTags);
                    RunOnUiThread(() =>
                    {
                        var listView = FindViewById<ListView>(Resource.Id.lstHashTags);
                        listView.RemoveAllViewsInLayout();
                        listView.Adapter = hashTagsAdapter;
                        listView.Visibility = ViewStates.Visible;

                        FindViewById<TextView>(Resource.Id.txtTimeCardCodeListViewNoTimeCardCodes).Visibility = ViewStates.Gone;
                    });
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        var listView = FindViewById<ListView>(Resource.Id.lstHashTags);
                        listView.Visibility = ViewStates.Gone;
                        FindViewById<TextView>(Resource.Id.txtTimeCardCodeListViewNoTimeCardCodes).Visibility = ViewStates.Visible;
                    });
                }
            }
        }
        /// <summary>
        /// Hides the menu, shows the options widget again and removes the list's bottom padding.
        /// </summary>
        private void hideOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                FindViewById<LinearLayout>(Resource.Id.menu).Visibility = ViewStates.Gone;
                optionsWidget.Visibility = ViewStates.Visible;

                var listView = FindViewById<ListView>(Resource.Id.lstHashTags);
                listView.SetPadding(0, 0, 0, 0);
            });
        }
        private void showOptionsMenu()
        {
            RunOnUiThread(() =>
            {
                FindViewById<LinearLayout>(Resource.Id.menu).Visibility = ViewStates.Visible;
                optionsWidget.Visibility = ViewStates.Gone;

                var listView = FindViewById<ListView>(Resource.Id.lstHashTags);
                // Adds 70 dp of bottom padding to the list while the menu is open.
                listView.SetPadding(0, 0, 0, Measure.ConvertDpToPixels(70));
            });
        }
        private void showOrHideMenu()
        {
            // Toggles on the menu's current visibility: Gone opens it, while Visible or Invisible
            // closes it.
            if (FindViewById<LinearLayout>(Resource.Id.menu).Visibility == ViewStates.Gone)
            {
                showOptionsMenu();
                return;
            }
            hideOptionsMenu();
        }
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            showOrHideMenu();
            // Returning false keeps the system options menu from showing, so the key only toggles
            // the custom menu.
            return false;
        }
        protected override void OnResume()
        {
            base.OnResume();
            Refresh();
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Stores the tapped tag's GUID and closes the screen. The position counts on
            // FilteredHashTags matching the adapter's rows.
            Set.SelectedHashTagId(new Guid(FilteredHashTags[e.Position]._GUID));
            // Calls the base OnBackPressed directly, which skips the menu check in the override
            // below and closes the screen.
            base.OnBackPressed();
        }
        public void EditTextSearch_AfterTextChanged(object sender, EventArgs args)
        {
            RunOnUiThread(() =>
            {
                var search = FindViewById<EditText>(Resource.Id.etxtSearch)?.Text;
                Refresh(search);
            });
        }
        /// <summary>
        /// Back first closes an open menu; only when the menu is closed does it leave the screen.
        /// </summary>
        public override void OnBackPressed()
        {
            if (FindViewById<LinearLayout>(Resource.Id.menu).Visibility == ViewStates.Visible)
            {
                hideOptionsMenu();
                return;
            }
            base.OnBackPressed();
        }
    }
}
