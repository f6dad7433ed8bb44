/*
 * Adapts a list of jobs to Android list rows. The constructor copies each job's name and GUID into
 * a lightweight item whose id is its index in the source list. GetView inflates or reuses a job
 * card, shows the name in the light typeface and hides the badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Android.App;
using com.bralavel.mobile.shared.DataClasses;

namespace BralaVel
{
    class JobCardFragmentAdapter : BaseAdapter
    {
		TextView textJobName;
		TextView textBadge;
		Activity context;

		public List<JobCardListItem> items = new List<JobCardListItem>();

		/// <summary>
		/// Both typefaces are loaded from assets once per adapter instance rather than once per
		/// row.
		/// </summary>
		Typeface fReg = Typeface.CreateFromAsset(Application.Context.Assets, "OpenSans-Regular.ttf");
		Typeface fLite = Typeface.CreateFromAsset(Application.Context.Assets, "OpenSans-Light.ttf");


		/// <summary>
		/// A null list leaves the adapter empty. Each id is the index that IndexOf returns, so a
		/// job appearing twice gets the first occurrence's index both times.
		/// </summary>
		public JobCardFragmentAdapter(Activity context, List<JobContext> items)
		{
			this.context = context;

			if(items != null)
            {
                foreach (var item in items.ToList())
                {
                    this.items.Add(new JobCardListItem(items.IndexOf(item), item._GUID, item._Name));
                }
				}
            }

        /// <summary>
        /// An index outside 0 to Count - 1 is ignored. For example, with three items, index 3 or -1
        /// changes nothing.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index <= items.Count - 1 && index >= 0)
            {
                try
                {
                    items.RemoveAt(index);
                }
                catch
                {

                }
            }
        }



        public override int Count
		{
			get
			{
				if(items == null)				
					return 0;

				return items.Count;
			}
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		/// <summary>
		/// Ids are fixed at construction, so after RemoveAt(0) on three items, positions 0 and 1
		/// return ids 1 and 2.
		/// </summary>
		public override long GetItemId(int position)
		{
			return items[position].id;
		}

		/// <summary>
		/// A recycled convertView is reused; only a null one is inflated, and parent is not
		/// attached, so the list can place it.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
				view = context.LayoutInflater.Inflate(Resource.Layout.card_layout_job, parent, false);

			textJobName = view.FindViewById<TextView>(Resource.Id.textJobName);
			textBadge = view.FindViewById<TextView>(Resource.Id.textBadge);
			
			
			JobCardListItem jiItem = items[position];

			if(jiItem != null)
            {
				context.RunOnUiThread(() =>
				{
					textJobName.Text = jiItem.jobName;
					textBadge.Visibility = Android.Views.ViewStates.Gone;
					textJobName.SetTypeface(fLite, TypefaceStyle.Normal);
				});
            }


			return view;
		}
	}



	class JobCardListItem
	{
        public long id { get; set; }
        public string GUID { get; set; }
        public string jobName { get; set; }

		public JobCardListItem(long id, string GUID, string jobName)
		{
			this.id = id;
            this.GUID = GUID;
            this.jobName = jobName;
		}

	}
}
