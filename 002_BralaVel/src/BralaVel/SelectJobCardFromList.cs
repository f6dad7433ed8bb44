/*
 * Lists job cards from the static JobCards list, filtered by a search box and sorted by name, and
 * records the tapped card as the selected job card before going back. OnCreate clears any earlier
 * selection, overlays the manage_jobs_menu layout and wires the list, search and menu handlers.
 * OnResume and each search edit call Refresh, which rebuilds FilteredJobCards and either sets a
 * new adapter or shows the no-jobs text. A list tap reads FilteredJobCards by position, so it
 * relies on that list matching the adapter from the latest Refresh. The menu toggle shows
 * linearMenu and hides the overlay widget, or the reverse, and Back closes an open menu before
 * leaving.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared.DataClasses;
using System.Collections.Generic;
using System.Linq;
using System;
using Android.Graphics;
using Android.Text;
using BralaVel.Resources.Classes.AndroidActivity;
using com.bralavel.mobile.shared.AppSharedProperties.Common;
	
namespace BralaVel
{
	[Activity(Label = "Select a Hash Tag", MainLauncher = false,
		Icon = "@drawable/icon",
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

	public class SelectJobCardFromList : ActivityExtended
	{
		/// <summary>
		/// Static and only read in this class; a null value makes Refresh leave the screen
		/// unchanged.
		/// </summary>
		internal static List<JobContext> JobCards;
		/// <summary>
		/// Holds exactly the rows in the current adapter, in the same order, so a click position
		/// indexes it directly.
		/// </summary>
		internal static List<JobContext> FilteredJobCards;
		public View optionsWidget;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.select_scan_card_screen);
			// Cleared first so that backing out without tapping a card leaves no selection.
			ScannerHelpers.Set.SelectedJobCardId(null);
			AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);

			RunOnUiThread(() =>
			{ 
				LayoutInflater layoutInflater = LayoutInflater.From(this);
				optionsWidget = layoutInflater.Inflate(Resource.Layout.manage_jobs_menu, null);
				// AddContentView layers the menu overlay over the main layout at full size instead
				// of replacing it.
				AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
				   ViewGroup.LayoutParams.MatchParent));

				Typeface fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
				FindViewById<TextView>(Resource.Id.textViewNoJobs).SetTypeface(fontLight, TypefaceStyle.Normal);
				FindViewById<EditText>(Resource.Id.editTextSearch).SetTypeface(fontLight, TypefaceStyle.Normal);

				FindViewById<Button>(Resource.Id.buttonAddNewJobCard).Visibility = ViewStates.Gone;
				FindViewById<ListView>(Resource.Id.ListView).ItemClick += OnListItemClick;

				FindViewById<EditText>(Resource.Id.editTextSearch).AfterTextChanged += EditTextSearch_AfterTextChanged;

				FindViewById<RelativeLayout>(Resource.Id.relativeLayoutMenu).Click += (sender, e) =>
				{
					showOrHideMenu();
				};
			});
		}

		public void Refresh(string search = "")
		{
			if (search == null)
			{
				search = string.Empty;
			}

			if (JobCards != null)
			{
				FilteredJobCards = JobCards;
				if (search != string.Empty)
				{
					// The search is a case-insensitive substring match, e.g. "plu" matches
					// "Plumbing"; null entries are dropped only on this path.
					FilteredJobCards = JobCards?.Where(a => a != null && a._Name.ToLower().Contains(search.ToLower()))?.ToList();
				}

				// OrderBy with ToList builds a new list, so JobCards itself is never reordered
				// even when no search was applied.
				FilteredJobCards = FilteredJobCards?.OrderBy(a => a?._Name)?.ToList();

				if (FilteredJobCards?.Count > 0)
				{
					var jobCardsAdapter = new JobCardFragmentAdapter(this, FilteredJobCards);
					RunOnUiThread(() =>
					{
						FindViewById<ListView>(Resource.Id.ListView).RemoveAllViewsInLayout();
						FindViewById<ListView>(Resource.Id.ListView).Adapter = jobCardsAdapter;
						FindViewById<ListView>(Resource.Id.ListView).Visibility = ViewStates.Visible;
						FindViewById<TextView>(Resource.Id.textViewNoJobs).Visibility = ViewStates.Gone;
					});
				}
				else
				{
					RunOnUiThread(() =>
					{
						FindViewById<ListView>(Resource.Id.ListView).Visibility = ViewStates.Gone;
						FindViewById<TextView>(Resource.Id.textViewNoJobs).Visibility = ViewStates.Visible;
					});
				}
			}
		}

		

		private void hideOptionsMenu()
		{
			RunOnUiThread(() =>
			{
				FindViewById<LinearLayout>(Resource.Id.linearMenu).Visibility = ViewStates.Gone;
				optionsWidget.Visibility = ViewStates.Visible;
				FindViewById<ListView>(Resource.Id.ListView).SetPadding(0, 0, 0, 0);
			});
		}

		private void showOptionsMenu()
		{
			RunOnUiThread(() =>
			{
				FindViewById<LinearLayout>(Resource.Id.linearMenu).Visibility = ViewStates.Visible;
				optionsWidget.Visibility = ViewStates.Gone;
				// While the menu is open, the list gets 70 dp of bottom padding.
				FindViewById<ListView>(Resource.Id.ListView).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(70));
			});
		}

		private void showOrHideMenu()
        {
			if (FindViewById<LinearLayout>(Resource.Id.linearMenu).Visibility == ViewStates.Gone)
			{
				showOptionsMenu();
			}
			else
			{
				hideOptionsMenu();
            }
        }

        /// <summary>
        /// Returning false stops the system options menu from showing, so the menu key only toggles
        /// the custom menu.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			showOrHideMenu();
			return false;
        }
		protected override void OnResume()
		{
			base.OnResume();
			Refresh();
		}

		protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			ScannerHelpers.Set.SelectedJobCardId(new System.Guid(FilteredJobCards[e.Position]._GUID));
			// The base call skips this class's override, so the screen closes even if the menu is
			// open.
			base.OnBackPressed();
		}

		public void EditTextSearch_AfterTextChanged(object sender, EventArgs args)
		{
			RunOnUiThread(() =>
			{
				// Each edit filters again from the full JobCards list, not from the previous
				// result.
				string search = FindViewById<EditText>(Resource.Id.editTextSearch)?.Text;
				Refresh(search);
			});
		}

		public override void OnBackPressed()
		{
			// With the menu open, Back closes only the menu and stays on this screen.
			if (FindViewById<LinearLayout>(Resource.Id.linearMenu).Visibility == ViewStates.Visible)
			{
				hideOptionsMenu();
				return;
			}
			base.OnBackPressed();
		}
	}
}
