using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using BralaVel.Resources.Classes;

using Android.Util;

namespace BralaVel
{
    class Measure
    {
        public static int ConvertDpToPixels(int dpValue)
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // Scales by the logical Density, the density bucket over 160. With a Density of 2,
            // 10 dp becomes 20 px.
            return (int)Math.Round(dpValue * metrics.Density);
        }

        public static int ConvertPxToDips(int pxValue)
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // The inverse of the conversion above, so 20 px becomes 10 dp at a Density of 2.
            return (int)Math.Round(pxValue / metrics.Density);
        }
    }
}
