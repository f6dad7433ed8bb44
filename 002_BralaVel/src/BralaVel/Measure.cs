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
            // Scales by the physical horizontal dpi over 160, not by the logical Density. With an
            // Xdpi of 320, 10 dp becomes 20 px.
            return (int)Math.Round(dpValue * (metrics.Xdpi / (int)DisplayMetricsDensity.Default));
        }

        public static int ConvertPxToDips(int pxValue)
        {
            DisplayMetrics metrics = Application.Context.Resources.DisplayMetrics;
            // The inverse of the conversion above, so 20 px becomes 10 dp at 320 dpi.
            return (int)Math.Round(pxValue / (metrics.Xdpi / (int)DisplayMetricsDensity.Default));
        }
    }
}
