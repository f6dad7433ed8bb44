using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using AndroidX.Core.Content;
using com.bralavel.mobile.shared.AppAnalytics;

namespace com.bralavel.mobile.shared
{
	/// <summary>
	/// The device's location: whether GPS is on, and the last position the GPS reported, which
	/// goes with each clock entry when a location is required.
	/// </summary>
	public class Gps
	{
		/// <summary>
		/// The latest fix, or null before the first one.
		/// </summary>
		public static Location LastLocation;

		static LocationListener _Listener;

		static LocationManager Manager
		{
			get { return (LocationManager)Application.Context.GetSystemService(Context.LocationService); }
		}

		public static bool IsEnabled()
		{
			return Manager.IsProviderEnabled(LocationManager.GpsProvider);
		}

		public static bool LocationPermissionsEnabled
		{
			get { return ContextCompat.CheckSelfPermission(Application.Context, Android.Manifest.Permission.AccessFineLocation) == Permission.Granted; }
		}

		/// <summary>
		/// Starts the location updates when the permission is granted; a failure is logged.
		/// </summary>
		public static void TryStartLocationServices()
		{
			try
			{
				StartLocationBackgroundServices();
			}
			catch (Exception ex)
			{
				ErrorLogging.SendError(ex, false);
			}
		}

		/// <summary>
		/// Listens to the GPS from now on (once per process). Does nothing without the location
		/// permission.
		/// </summary>
		public static void StartLocationBackgroundServices()
		{
			if (_Listener != null || !LocationPermissionsEnabled)
				return;

			var manager = Manager;
			LastLocation = manager.GetLastKnownLocation(LocationManager.GpsProvider);
			_Listener = new LocationListener();
			manager.RequestLocationUpdates(LocationManager.GpsProvider, 30000, 10, _Listener);
			TrackEvents.LocationBackgroundServiceStarted();
		}

		class LocationListener : Java.Lang.Object, ILocationListener
		{
			public void OnLocationChanged(Location location)
			{
				LastLocation = location;
			}

			public void OnProviderDisabled(string provider)
			{
			}

			public void OnProviderEnabled(string provider)
			{
			}

			public void OnStatusChanged(string provider, Availability status, Bundle extras)
			{
			}
		}
	}
}
