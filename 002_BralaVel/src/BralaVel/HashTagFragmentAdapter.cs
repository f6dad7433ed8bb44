/*
 * Adapts a list of HashTag objects for an Android list view. The constructor wraps each tag in a
 * HashTagListItem, GetView writes a tag's text into a reused or newly inflated row, and RemoveAt
 * drops a row by index.
 */
using Android.Graphics;
using System.Collections.Generic;
using System.Linq;
using com.bralavel.mobile.shared.DataClasses;
using Java.Lang;
using Android.Views;
using Android.Widget;

namespace BralaVel
{
    public class HashTagFragmentAdapter : BaseAdapter
    {
        private Android.App.Activity context;

        private List<HashTagListItem> items = new List<HashTagListItem>();
        /// <summary>
        /// Loaded once per adapter from the app's assets and shared by every row that GetView
        /// fills.
        /// </summary>
        private Typeface fLite = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "OpenSans-Light.ttf");

        public HashTagFragmentAdapter(Android.App.Activity context, List<HashTag> items)
        {
            this.context = context;

            if (items != null)
            {
                // Loops over a copy of the input. Each wrapper's id is the input list's Count, not
                // its position, so with 3 tags every item gets id 3, which is what GetItemId
                // returns.
                foreach (var item in items.ToList())
                    this.items.Add(new HashTagListItem(items.Count, item));
            }
        }

        public void RemoveAt(int index)
        {
            // An index outside 0..Count-1 is ignored without error, so removing from an empty list
            // does nothing.
            if (index <= items.Count - 1 && index >= 0)
                try
                {
                    items.RemoveAt(index);
                }
                catch { }
        }

        public override int Count { get { return items != null ? items.Count : 0; } }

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
            // Reuses the recycled row when the list offers one; otherwise inflates the layout
            // without attaching it to parent, since the list view attaches it.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.hashtag_linear, parent, false);

            TextView textHashTagName = view.FindViewById<TextView>(Resource.Id.textHashTagName);

            // The lambda captures position, so the text comes from whatever item is at that index
            // when the posted action runs.
            context.RunOnUiThread(() =>
            {
                textHashTagName.Text = items[position].hashTag._Tag;
            });

            textHashTagName.SetTypeface(fLite, TypefaceStyle.Normal);

            return view;
        }
    }

    class HashTagListItem
    {
        public long id { get; set; }

        public HashTag hashTag { get; set; }

        public HashTagListItem(long id, HashTag hashTag)
        {
            this.id = id;
            this.hashTag = hashTag;
        }
    }

}
