// Stand-in for Android.Locations: a location provider the device turns on and off, reporting one fixed position while on.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
	public enum Availability
	{
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public partial class Location : Java.Lang.Object
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	// The app uses the GPS provider only.
	public partial class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";

		internal static LocationManager instance;
		internal static bool enabled = true;
		readonly List<ILocationListener> listeners = new List<ILocationListener>();

		internal static LocationManager Instance => instance ?? (instance = new LocationManager());

		public bool IsProviderEnabled(string provider) => provider == GpsProvider && enabled;

		/// <summary>
		/// A new fix is returned whenever the provider is on; Android returns the last cached fix,
		/// or null if there has not been one yet.
		/// </summary>
		public Location GetLastKnownLocation(string provider) => IsProviderEnabled(provider) ? Fix() : null;

		/// <summary>
		/// minTimeMs and minDistanceM are ignored, and one fix is posted now, with more only when
		/// Switch turns the provider on; Android keeps sending updates.
		/// </summary>
		public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
		{
			if (provider != GpsProvider)
				throw new ArgumentException("provider doesn't exist: " + provider);
			if (listener == null)
				throw new ArgumentException("invalid null listener");
			if (AndroidHost.Device.PermissionOf(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
				throw new Java.Lang.RuntimeException("SecurityException: \"" + provider + "\" location provider requires ACCESS_COARSE_LOCATION or ACCESS_FINE_LOCATION permission.");
			lock (listeners)
				listeners.Add(listener);
			if (enabled)
				AndroidHost.Device.Post(() => listener.OnLocationChanged(Fix()));
		}

		// Where the device is.
		static Location Fix() => new Location { Latitude = -36.8485, Longitude = 174.7633 };

		// The device's location switch: listeners hear the change, and get a fix when it comes on.
		internal void Switch(bool on)
		{
			if (enabled == on)
				return;
			enabled = on;
			List<ILocationListener> copy;
			lock (listeners)
				copy = new List<ILocationListener>(listeners);
			foreach (var l in copy)
				AndroidHost.Device.Post(() =>
				{
					if (on)
					{
						l.OnProviderEnabled(GpsProvider);
						l.OnLocationChanged(Fix());
					}
					else
						l.OnProviderDisabled(GpsProvider);
				});
		}
	}
}
