/*
 * Lists the locally running jobs for the account's UserGuid, with a search box, an add-job button
 * and a slide-in menu, and opens the chosen job when a row is tapped. OnCreate wires the views and
 * handlers. OnResume clears the search box, whose text-changed handler then calls Refresh; if the
 * box is already empty, OnResume calls Refresh itself. Refresh loads and sorts the jobs on a
 * background thread and builds an ActiveJobInstancesFragmentAdapter, which copies each job into a
 * JobInstanceListItem with a clocked-in worker count. The menu and focus handlers keep the menu,
 * the add button and the list's bottom padding in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using BralaVel.Resources.Classes.AndroidActivity;
using com.bralavel.mobile.shared.DataClasses;
using System.Drawing;
using com.bralavel.mobile.shared;
using com.bralavel.mobile.shared.ui.navigation;

namespace BralaVel
{

	/// <summary>
	/// With SingleTask launch mode, Android brings an existing instance forward instead of creating
	/// a new one, and OnResume then reloads the list.
	/// </summary>
	[Activity(Label = "Active Jobs", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
		WindowSoftInputMode = Android.Views.SoftInput.AdjustResize, Icon = "@drawable/icon", LaunchMode = LaunchMode.SingleTask,
		MainLauncher = false)]
	public class DisplayJobsActiveOnThisDevice : ActivityExtended
	{
		/// <summary>
		/// Counts the refreshes, so only the newest one replaces the list.
		/// </summary>
		int refreshCount;
		/// <summary>
		/// Overlay inflated from actionMenu in OnCreate and laid over the whole content. It is
		/// visible while LinearLayoutMenu is hidden and hidden while that menu is open.
		/// </summary>
		public Android.Views.View optionsWidget;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.ActiveJobsPage);
			// OnCreate already runs on the UI thread, where RunOnUiThread runs the action at once,
			// so all of this wiring is done before OnCreate returns.
			RunOnUiThread(() =>
			{
				Android.Views.LayoutInflater inflater = Android.Views.LayoutInflater.From(this);
				optionsWidget = inflater.Inflate(Resource.Layout.actionMenu, null);
				// Added on top of the ActiveJobsPage layout and sized to fill the screen.
				AddContentView(optionsWidget, new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent));

				Android.Graphics.Typeface fLite = Android.Graphics.Typeface.CreateFromAsset(this.Assets, "OpenSans-Light.ttf");
				FindViewById<TextView>(Resource.Id.textActiveJobEmpty).SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);
				FindViewById<EditText>(Resource.Id.editTextSearch).SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);

				FindViewById<ListView>(Resource.Id.activeJobsListView).ItemClick += OnListItemClick;
				FindViewById<Button>(Resource.Id.buttonAddJobs).Click += ButtonAddJobs_Click;

				FindViewById<EditText>(Resource.Id.editTextSearch).AfterTextChanged += EditTextSearch_AfterTextChanged;
				FindViewById<EditText>(Resource.Id.editTextSearch).FocusChange += EditTextSearch_AfterFocusChanged;

				FindViewById<RelativeLayout>(Resource.Id.relativeMenu).Click +=
					(sender, e) =>
					{
						showOrHideMenu();
					};
				AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this);
			});
		}

        protected override void OnResume()
		{
			base.OnResume();
			// The background thread only posts back to the UI thread, so the reset runs after
			// OnResume has returned.
			new System.Threading.Thread(() =>
			{
				RunOnUiThread(() =>
				{
					var searchBox = FindViewById<EditText>(Resource.Id.editTextSearch);
					// Clearing a non-empty box fires AfterTextChanged, which calls Refresh with an
					// empty search. Either branch therefore leads to one unfiltered refresh.
					if (searchBox.Text != string.Empty)
						searchBox.Text = string.Empty;
					else
						Refresh();
				});

			}).Start();
		}

		/// <summary>
		/// While the search box has focus, the add button is hidden and the list gets 70dp of
		/// bottom padding. Losing focus restores the button and 165dp where the account allows
		/// adding jobs, as showOptionsMenu does.
		/// </summary>
		public void EditTextSearch_AfterFocusChanged(Object sender, Android.Views.View.FocusChangeEventArgs args)
		{
			if (args.HasFocus)
			{
				RunOnUiThread(() =>
				{
					FindViewById<Button>(Resource.Id.buttonAddJobs).Visibility = Android.Views.ViewStates.Gone;
				});
				RunOnUiThread(() =>
				{
					FindViewById<ListView>(Resource.Id.activeJobsListView).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(dpValue: 70));
				});
			}
			else
			{
				// Read once, so both posted actions use the same value.
				var allowJobAdditions = AccountSettings.AllowJobAdditions;
				RunOnUiThread(() =>
				{
					FindViewById<Button>(Resource.Id.buttonAddJobs).Visibility = allowJobAdditions ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
				});
				RunOnUiThread(() =>
				{
					FindViewById<ListView>(Resource.Id.activeJobsListView).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(dpValue: allowJobAdditions ? 165 : 70));
				});
			}
		}

		/// <summary>
		/// This runs on every edit. Typing "ab" starts two refreshes, and refreshCount keeps the
		/// second one's result on screen.
		/// </summary>
		public void EditTextSearch_AfterTextChanged(Object sender, EventArgs args)
		{
			RunOnUiThread(() =>
			{
				var search = FindViewById<EditText>(Resource.Id.editTextSearch).Text;
				Refresh(search);
			});
		}

		/// <summary>
		/// When the user comes back from AddNewJob, OnResume reloads the list.
		/// </summary>
		public void ButtonAddJobs_Click(Object sender, EventArgs args)
		{
			StartActivity(new Android.Content.Intent(this, typeof(AddNewJob)));
		}

		/// <summary>
		/// Closes the menu, shows the optionsWidget overlay again and removes the list's bottom
		/// padding.
		/// </summary>
		private void hideOptionsMenu()
		{
			RunOnUiThread(() =>
			{
				FindViewById<LinearLayout>(Resource.Id.LinearLayoutMenu).Visibility = Android.Views.ViewStates.Gone;
				optionsWidget.Visibility = Android.Views.ViewStates.Visible;
				FindViewById<ListView>(Resource.Id.activeJobsListView).SetPadding(0, 0, 0, 0);
			});
		}

		/// <summary>
		/// AccountSettings.AllowJobAdditions is read inside the posted action, so its value is
		/// taken when the action runs, not when this method is called.
		/// </summary>
		private void showOptionsMenu()
		{
			RunOnUiThread(() =>
			{
				FindViewById<LinearLayout>(Resource.Id.LinearLayoutMenu).Visibility = Android.Views.ViewStates.Visible;
				optionsWidget.Visibility = Android.Views.ViewStates.Gone;
				if (AccountSettings.AllowJobAdditions)
				{
					FindViewById<Button>(Resource.Id.buttonAddJobs).Visibility = Android.Views.ViewStates.Visible;
					FindViewById<ListView>(Resource.Id.activeJobsListView).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(dpValue: 165));
				}
				else
				{
					FindViewById<Button>(Resource.Id.buttonAddJobs).Visibility = Android.Views.ViewStates.Gone;
					FindViewById<ListView>(Resource.Id.activeJobsListView).SetPadding(0, 0, 0, Measure.ConvertDpToPixels(dpValue: 70));
				}
			});
		}

		private void showOrHideMenu()
		{
			// The menu's current visibility decides the toggle: Gone opens it, while Visible or
			// Invisible closes it.
			if (FindViewById<LinearLayout>(Resource.Id.LinearLayoutMenu).Visibility == ViewStates.Gone)
				showOptionsMenu();
			else
				hideOptionsMenu();
		}

		/// <summary>
		/// Acts as the menu-key hook. It toggles the custom menu and returns false, so Android
		/// shows no system options menu.
		/// </summary>
		public override bool OnPrepareOptionsMenu(Android.Views.IMenu menu)
		{
			showOrHideMenu();
			return false;
		}

		/// <summary>
		/// Back first closes an open menu. Only when the menu is not Visible does the activity
		/// handle back as usual.
		/// </summary>
		public override void OnBackPressed()
		{
			if (FindViewById<LinearLayout>(Resource.Id.LinearLayoutMenu).Visibility == ViewStates.Visible)
				hideOptionsMenu();
			else
				base.OnBackPressed();
		}

		/// <summary>
		/// Loads, filters and sorts on a background thread, then swaps the adapter on the UI
		/// thread. An empty search string means no filter. Each refresh works on its own list,
		/// and an older one that finishes late does not replace a newer one's.
		/// </summary>
		public void Refresh(string search = "")
		{
			// The ticket is taken before the thread starts, so it marks call order, not finish
			// order. Example: calls 1 and 2 start close together; if call 1's UI action runs after
			// call 2 has incremented, 1 != 2 and call 1 returns.
			var refresh = Interlocked.Increment(ref refreshCount);
			new System.Threading.Thread(() =>
			{
				var activeJobs = JobInstance.Find.AllLocalRunningJobs(AccountSettings.UserGuid.ToString());
				// Case-insensitive substring match on jobName, which drops null entries and
				// entries with no jobName. Searching "pump" keeps "Main Pump" but drops "Pipe".
				if (search != string.Empty)
					activeJobs = activeJobs?.Where(a => a != null && a.jobName?.ToLower().Contains(search.ToLower()) == true).ToList();
				// The busiest jobs by _employeesWorking come first, with ties broken by name. A
				// null list stays null through the ?. chain.
				activeJobs = activeJobs?.OrderByDescending(a => a?._employeesWorking)?.ThenBy(a => a?.jobName)?.ToList();
				// Both a null and an empty list take the else branch and show the empty-state
				// text.
				if (activeJobs?.Count > 0)
				{
					// Distinct keeps each item's first occurrence in order, so the sort above
					// holds. Equality is whatever JobInstance defines.
					activeJobs = activeJobs?.Distinct()?.ToList();
					DateTime deviceCurrentDateTime = AccountSettings.AccountDateTime;
					// The adapter is built here, off the UI thread, because its constructor may
					// run one worker-count query per job.
					ActiveJobInstancesFragmentAdapter jobInstancesAdapter = new ActiveJobInstancesFragmentAdapter(this, activeJobs, deviceCurrentDateTime, AccountSettings.UserGuid.ToString());
					RunOnUiThread(() =>
					{
						if (refresh != refreshCount)
							return;
						FindViewById<ListView>(Resource.Id.activeJobsListView).RemoveAllViewsInLayout();
						FindViewById<ListView>(Resource.Id.activeJobsListView).Adapter = jobInstancesAdapter;
						FindViewById<ListView>(Resource.Id.activeJobsListView).Visibility = ViewStates.Visible;
						FindViewById<TextView>(Resource.Id.textActiveJobEmpty).Visibility = ViewStates.Gone;
					});
				}
				else
				{
					RunOnUiThread(() =>
					{
						if (refresh != refreshCount)
							return;
						FindViewById<TextView>(Resource.Id.textActiveJobEmpty).Visibility = ViewStates.Visible;
						FindViewById<ListView>(Resource.Id.activeJobsListView).Visibility = ViewStates.Gone;
					});
				}
			}).Start();
		}

		/// <summary>
		/// e.Position indexes the adapter's items list. The tapped item's GUID is stored as the
		/// selected job instance before the selected-job screen is shown.
		/// </summary>
		protected void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
			JobInstanceListItem jiItem = ((ActiveJobInstancesFragmentAdapter)FindViewById<ListView>(Resource.Id.activeJobsListView).Adapter).items[e.Position];
			if (jiItem == null)
				return;
			com.bralavel.mobile.shared.AppSharedProperties.Common.ScannerHelpers.Set.SelectedJobInstanceId(new Guid(jiItem.GUID));
			SelectedJobInstanceUIHelper.ShowSelectedJobInstanceScreen(RunOnUiThread, activeActivity: this);
		}
	}

	/// <summary>
	/// Copies the jobs into JobInstanceListItem rows at construction, so later changes to those
	/// jobs do not reach the list.
	/// </summary>
	class ActiveJobInstancesFragmentAdapter
		: BaseAdapter
	{
		Activity context;
		/// <summary>
		/// GetView reassigns both fields for every row. GetView runs on the UI thread, where
		/// RunOnUiThread runs at once, so the fields still hold this row's views when the action
		/// reads them.
		/// </summary>
		Android.Widget.TextView textJobName;
		Android.Widget.TextView textBadge;

		private Android.Graphics.Typeface fReg = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Regular.ttf");
		private Android.Graphics.Typeface fLite = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Light.ttf");

		public List<JobInstanceListItem> items = new List<JobInstanceListItem>();

		public ActiveJobInstancesFragmentAdapter(Activity context, List<JobInstance> items, DateTime currentDateTime, string currentUserGuid)
			: base()
		{
			this.context = context;
			if (items != null)
			{
				// Worker counts are queried only for lists of up to 500 jobs. At 501 jobs no
				// per-job query runs, every count stays 0 and no badge shows.
				bool countWorkers = items.Count <= 500;
				// Passed to every count query, so the account setting decides the scope of the
				// count.
				bool mustCountAll = AccountSettings.CanSeeAllActivePersons;
				foreach (var jobInstance in items.ToList())
				{
					short workerCount = 0;
					if (countWorkers)
						workerCount = (short)Employee.Find.CountAllClockedInLocallyByAuthority(currentDateTime, currentUserGuid, jobInstance._GUID, mustCountAll);
					// The id is the job's index in the sorted list, found by IndexOf as the first
					// equal entry; after Distinct, that index equals the row position. A null or
					// empty jobName falls back to contextName().
					this.items.Add(new JobInstanceListItem(items.IndexOf(jobInstance), jobInstance._GUID, string.IsNullOrEmpty(jobInstance.jobName) ? jobInstance.contextName() : jobInstance.jobName, workerCount));
				}
			}
		}

		/// <summary>
		/// An index outside the list is ignored.
		/// </summary>
		public void RemoveAt(int index)
		{
            if (index <= items.Count - 1 && index >= 0)
            {
				try { items.RemoveAt(index); }
				catch { }
			}
		}

        public override int Count
		{
			get
			{
				return items?.Count ?? 0;
			}
		}

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
			// Returns the id set in the constructor, which is the job's position in the source
			// list.
			return items[position].id;
		}

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			// The ListView may hand back a recycled row, so every view set below is set again for
			// each row.
			var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.activejobsrow, parent, false);
			textJobName = view.FindViewById<TextView>(Resource.Id.textJobName);
			textBadge = view.FindViewById<TextView>(Resource.Id.textBadge);
			var jiItem = items[position];
			if (jiItem != null)
			{
				context.RunOnUiThread(() => {
					textJobName.Text = jiItem.jobName;
					// A nonzero count shows the badge: 3 shows "3" on green. Zero hides it, so a
					// recycled row does not keep an old number.
					if (jiItem.workerCount > 0)
					{
						textBadge.Text = jiItem.workerCount.ToString();
						textBadge.SetBackgroundColor(new Android.Graphics.Color(35, 142, 71));
						textBadge.SetTextColor(new Android.Graphics.Color(255, 255, 255));
						textBadge.Visibility = Android.Views.ViewStates.Visible;
					}
					else
						textBadge.Visibility = Android.Views.ViewStates.Gone;
					textJobName.SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);
					textBadge.SetTypeface(fReg, Android.Graphics.TypefaceStyle.Normal);
				});
			}
			return view;
		}
	}

	/// <summary>
	/// Row data filled once by the adapter's constructor: the position id, the job GUID string, the
	/// display name and the worker count.
	/// </summary>
	internal class JobInstanceListItem
	{
		public long id { get; set; }
		public string GUID { get; set; }
		public string jobName { get; set; }
		public short workerCount { get; set; }

		public JobInstanceListItem(long id, string GUID, string jobName, short workerCount)
		{
			this.id = id;
			this.GUID = GUID;
			this.jobName = jobName;
			this.workerCount = workerCount;
		}
	}
}
