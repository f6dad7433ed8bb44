/*
 * Declares a nested enum of two permission flags, camera as 0 and location as 1.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BralaVel.Resources.Classes;
using static Android.Manifest;

namespace BralaVel
{
    class Permissions
    {

        public enum RequestedPermissionFlags
        {
            REQUEST_CAMERA = 0,
            REQUEST_LOCATION = 1
        }
    }
}
