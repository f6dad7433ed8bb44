/*
 * Fills a list of clocked-in employees, one row each, with a name, an optional hours-on-clock
 * figure and optional job and activity badges, chosen by three flags. The constructor wraps each
 * employee in an EmployeeListItem whose id is its position. GetView fills rows and records each
 * row's time TextView in textTimers. When time detail is on, a 30-second timer rewrites those
 * texts on the UI thread and disposes itself once the activity is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace BralaVel
{
	class EmployeeClockedInFragmentAdapter
		: BaseAdapter
	{
		Activity context;
		private Android.Graphics.Typeface fReg = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Regular.ttf");
		private Android.Graphics.Typeface fLite = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Light.ttf");
		private bool showJobDetail;
		private bool showTimeDetail;
		private bool showActivityDetail;
		List<EmployeeListItem> items = new List<EmployeeListItem>();
		/// <summary>
		/// Time views of the rows built so far, shared by GetView and the timer handler, which both
		/// touch it on the UI thread. Because GetView checks Contains first, a recycled view is
		/// listed only once.
		/// </summary>
		List <TextView> textTimers = new List<TextView>();

		public EmployeeClockedInFragmentAdapter(Activity context, List<com.bralavel.mobile.shared.DataClasses.Employee> items, bool showJobDetail, bool showTimeDetail, bool showActivityDetail)
			: base()
		{
			this.context = context;
			this.showJobDetail = showJobDetail;
			this.showTimeDetail = showTimeDetail;
			this.showActivityDetail = showActivityDetail;
			if (items != null)
			{
				foreach (var employee in items.ToList())
				{
					// Every item gets its position as its id.
					this.items.Add(new EmployeeListItem(this.items.Count, employee));
				}
			}
			if (showTimeDetail)
			{
				// Fires every 30 seconds on a thread-pool thread, not the UI thread, until the
				// activity is destroyed.
				System.Timers.Timer timer = new System.Timers.Timer(30000);
				timer.Elapsed += OnUpdateHrsTimerElapsedEvent;
				timer.Enabled = true;
			}
		}

		public void RemoveAt(int index)
		{
			if (index <= items.Count - 1 && index >= 0)
				items.RemoveAt(index);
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
			return items[position].id;
		}

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
			var view = convertView ?? context?.LayoutInflater?.Inflate(Resource.Layout.menu_clocked_in_workers_row, parent, false);
			// A position outside items is reported through ErrorLogging, and the view is returned
			// without being filled.
			if (position >= 0 && position <= items?.Count - 1)
			{
				var i = items[position];
				var employee = i?.employee;
				if (employee == null)
				{
					return view;
				}
				else
				{
					//REFERENCES
					var textName = view.FindViewById<TextView>(Resource.Id.textName);
					var textTotalTime = view.FindViewById<TextView>(Resource.Id.textTotalTime);
					var badge1 = view.FindViewById<TextView>(Resource.Id.textbadge1);
					var badge2 = view.FindViewById<TextView>(Resource.Id.textbadge2);
					textName.Text = i?.employee?.FullName;
					if (showTimeDetail)
					{
						textTotalTime.SetTypeface(fReg, Android.Graphics.TypefaceStyle.Normal);
						DateTime deviceCurrentDateTime = com.bralavel.mobile.shared.AccountSettings.AccountDateTime;
						com.bralavel.mobile.shared.DataClasses.ClockEntry clockEntry = i?.employee?.MostRecentClockEntryOnDevice(deviceCurrentDateTime);
						// Hours since the most recent clock entry on the device, rounded to one
						// decimal place. A gap of 2h 40m shows "2.7h".
						TimeSpan ts = deviceCurrentDateTime - clockEntry.LocalTime;
						textTotalTime.Text = Math.Round(ts.TotalHours, 1).ToString() + "h";
					}
					else
					{
						textTotalTime.Text = "";
					}
					badge1.SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);
					badge2.SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);
					textName.SetTypeface(fLite, Android.Graphics.TypefaceStyle.Normal);
					// Both badges are hidden first, so a recycled row shows a badge only when this
					// employee has a current job or activity.
					badge1.Visibility = ViewStates.Gone;
					badge2.Visibility = ViewStates.Gone;
					if (showJobDetail)
					{
						// The badge shows the contextName() of the employee's current job instance
						// and stays hidden when there is none.
						com.bralavel.mobile.shared.DataClasses.JobInstance jobInstance = i?.employee?.currentJobInstance(com.bralavel.mobile.shared.AccountSettings.AccountDateTime);
						if (jobInstance != null)
						{
							string jobName = jobInstance.contextName();
							context.RunOnUiThread(() =>
							{
								badge1.Visibility = Android.Views.ViewStates.Visible;
								badge1.Text = jobName;
							});
						}
					}
					if (showActivityDetail)
					{
						// The current activity code's Name becomes the second badge's text.
						com.bralavel.mobile.shared.DataClasses.ActivityCode activityCode =
							i.employee.currentActivityCode(com.bralavel.mobile.shared.AccountSettings.AccountDateTime);
						if (activityCode != null)
						{
							context.RunOnUiThread(() =>
							{
								badge2.Visibility = ViewStates.Visible;
								badge2.Text = activityCode.Name;
							});
						}
					}
					// Every row's time view is tracked, but the timer exists only when
					// showTimeDetail is set, so only then are these texts rewritten.
					context.RunOnUiThread(() =>
					{
						if (!textTimers.Contains(textTotalTime))
							textTimers.Add(textTotalTime);
					});
				}
			} 
			else
				com.bralavel.mobile.shared.ErrorLogging.SendError(new Exception("GetView index out of range. position = [" + position.ToString() + "]. items.Count = [" + (items != null ? items.Count.ToString() : "null") + "]."), false);
			return view;
		}

		public void OnUpdateHrsTimerElapsedEvent(Object source, System.Timers.ElapsedEventArgs e)
		{
			// The rows of a destroyed activity are gone, so its timer is released.
			if (context.IsDestroyed)
			{
				((System.Timers.Timer)source).Dispose();
				return;
			}
			// Runs on the UI thread, where GetView adds to textTimers and writes Text. Text is
			// parsed as GetView writes it, hours and a trailing "h".
			context.RunOnUiThread(() =>
			{
				// Rows that scrolled away reuse their views, so each tracked view holds whichever
				// row last used it.
				foreach (TextView tvTimer in textTimers)
				{
					TimeSpan duration = TimeSpan.FromHours(double.Parse(tvTimer.Text.TrimEnd('h')));
					tvTimer.Text = Math.Round(duration.Add(new TimeSpan(0, 0, 1)).TotalHours, 1).ToString() + "h";
				}
			});
		}

	}


	/// <summary>
	/// Pairs an employee with the row id given by the adapter's constructor.
	/// </summary>
	internal class EmployeeListItem
	{
		public long id { get; set; }
		public com.bralavel.mobile.shared.DataClasses.Employee employee { get; set; }

		public EmployeeListItem(long id, com.bralavel.mobile.shared.DataClasses.Employee employee)
		{
			this.id = id;
			this.employee = employee;
		}
	}
}
