/*
 * Lists running job instances from the static jobInstances list, filtered by a search box and
 * ordered by how many employees are working on each, and records the tapped one before going back.
 * OnCreate clears selectedJobInstance, overlays the manage_jobs_menu layout and wires the list,
 * search and menu handlers. OnResume and each search edit call Refresh, which rebuilds
 * FilteredJobs from a copy of the source list and sets a new adapter or hides the list. A list tap
 * stores the chosen instance both in the static field and through ScannerHelpers, then closes. The
 * menu toggle and Back handling swap linearMenu and the overlay widget.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.bralavel.mobile.shared.DataClasses;
using System.Collections.Generic;
using System;
using System.Linq;
using Android.Content;
using BralaVel.Resources.Classes.AndroidActivity;
using com.bralavel.mobile.shared;
using Android.Graphics;
using com.bralavel.mobile.shared.AppSharedProperties.Common;

namespace BralaVel
{
	[Activity(Label = "Select a task", MainLauncher = false,
		Icon = "@drawable/icon",
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

	public class SelectRunningJobInstanceActivity : ActivityExtended
	{
		/// <summary>
		/// Static, so other code can read the choice after this activity closes; null means nothing
		/// was picked this time.
		/// </summary>
		public static JobInstance selectedJobInstance;
		public static List<JobInstance> jobInstances;
		/// <summary>
		/// Matches the rows of the current adapter one for one, which lets OnListItemClick index it
		/// by position.
		/// </summary>
		private List<JobInstance> FilteredJobs;
		public View optionsWidget;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetContentView(Resource.Layout.select_scan_card_screen);
			// Reset on creation so an older choice is not reported when the user backs out without
			// a tap.
			selectedJobInstance = null;
            AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);
			RunOnUiThread(() =>
			{
				LayoutInflater layoutInflater = LayoutInflater.From(this);
				optionsWidget = layoutInflater.Inflate(Resource.Layout.manage_jobs_menu, null);
				AddContentView(optionsWidget, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
				   ViewGroup.LayoutParams.MatchParent));

				FindViewById<Button>(Resource.Id.buttonAddNewJobCard).Visibility = ViewStates.Gone;

				Typeface fontLight = Typeface.CreateFromAsset(Assets, "OpenSans-Light.ttf");
				FindViewById<EditText>(Resource.Id.editTextSearch).SetTypeface(fontLight, TypefaceStyle.Normal);

				FindViewById<RelativeLayout>(Resource.Id.relativeLayoutMenu).Click += (sender, e) =>
				{
					showOrHideMenu();
				};
				FindViewById<ListView>(Resource.Id.ListView).ItemClick += OnListItemClick;
				FindViewById<EditText>(Resource.Id.editTextSearch).AfterTextChanged += EditTextSearch_AfterTextChanged;
			});
		}

		public void Refresh(string search = "")
        {
			if (search == null)
			{
				search = string.Empty;
			}
			
			// A copy keeps filtering and sorting off the shared static list, and a null source
			// becomes an empty list, so the list view is hidden rather than left showing old rows.
			FilteredJobs = jobInstances != null ? new List<JobInstance>(jobInstances) : new List<JobInstance>();

			if (search != string.Empty)
			{
					// An instance with a null jobName gives null, which is not equal to true, so
					// it is excluded from any non-empty search.
					FilteredJobs = FilteredJobs?.Where(a => a != null && a.jobName?.ToLower().Contains(search.ToLower()) == true)?.ToList();
			}

			// More workers first, ties by name: Fence with 5 workers, Deck with 2 and Roof with 2
			// come out as Fence, Deck, Roof.
			FilteredJobs = FilteredJobs?.OrderByDescending(a => a?._employeesWorking).ThenBy(a => a?.jobName).ToList();

			if (FilteredJobs != null && FilteredJobs.Count > 0)
			{
			
				// Duplicates are dropped from FilteredJobs itself, so clicks index the same rows the
				// adapter shows.
				FilteredJobs = FilteredJobs.Distinct().ToList();
				// The adapter also receives the account date and time and the user GUID along with
				// the rows.
				var jobInstancesAdapter = new ActiveJobInstancesFragmentAdapter(this, FilteredJobs,
					AccountSettings.AccountDateTime, AccountSettings.UserGuid.ToString());
				
				RunOnUiThread(() =>
				{
					FindViewById<ListView>(Resource.Id.ListView).RemoveAllViewsInLayout();
					FindViewById<ListView>(Resource.Id.ListView).Adapter = jobInstancesAdapter;
					FindViewById<ListView>(Resource.Id.ListView).Visibility = ViewStates.Visible;
				});
			}
			else
			{
				// There is no empty-state text on this screen; only the list is hidden.
				RunOnUiThread(() =>
				{
					FindViewById<ListView>(Resource.Id.ListView).Visibility = ViewStates.Gone;
				});
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			RunOnUiThread(() =>
			{
				// An empty search on resume always shows the full, unfiltered list.
				Refresh("");
			});
		}

		protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
			selectedJobInstance = FilteredJobs[e.Position];
			ScannerHelpers.Set.SelectedJobInstanceId(selectedJobInstance.GUID);
			// Calls the base handler directly, so the menu check in this class's override does not
			// run.
			base.OnBackPressed();
		}

		public void EditTextSearch_AfterTextChanged(object sender, EventArgs args)
		{
			RunOnUiThread(() =>
			{
				// Each edit rebuilds the list from the full jobInstances list, not from the
				// previous filter.
				string search = FindViewById<EditText>(Resource.Id.editTextSearch)?.Text;
				Refresh(search);
			});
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
				// The list gets 70 dp of bottom padding only while the menu is shown, and padding
				// returns to zero when it hides.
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

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			showOrHideMenu();
			// Returning false keeps the system options menu hidden, so the menu key only toggles
			// the custom menu.
			return false;
		}

		public override void OnBackPressed()
		{
			// An open menu takes priority over leaving: Back first closes it and stays on this
			// screen.
			if (FindViewById<LinearLayout>(Resource.Id.linearMenu).Visibility == ViewStates.Visible)
			{
				hideOptionsMenu();
				return;
			}
			base.OnBackPressed();
		}
	}
}
