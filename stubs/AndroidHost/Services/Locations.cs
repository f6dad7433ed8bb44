// Stand-in for Android.Locations: a location provider the device turns on and off, reporting one fixed position while on.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
	public enum Availability
	{
		OutOfService = 0,
		TemporarilyUnavailable = 1,
		Available = 2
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
		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public float Accuracy { get; set; }
		public long Time { get; set; }
	}

	public partial class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string PassiveProvider = "passive";

		internal static LocationManager instance;
		internal static bool enabled = true;
		// Where the device is.
		internal const double Latitude = -36.8485, Longitude = 174.7633;
		internal readonly List<KeyValuePair<string, ILocationListener>> listeners = new List<KeyValuePair<string, ILocationListener>>();

		internal static LocationManager Instance => instance ?? (instance = new LocationManager());

		public bool IsProviderEnabled(string provider) => provider == PassiveProvider || ((provider == GpsProvider || provider == NetworkProvider) && enabled);

		static readonly string[] AllProviders = { PassiveProvider, GpsProvider, NetworkProvider };

		public Location GetLastKnownLocation(string provider) => IsProviderEnabled(provider) ? Fix(provider) : null;

		public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
		{
			if (!AllProviders.Contains(provider))
				throw new ArgumentException("provider doesn't exist: " + provider);
			if (listener == null)
				throw new ArgumentException("invalid null listener");
			if (AndroidHost.Device.PermissionOf(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted
				&& AndroidHost.Device.PermissionOf(Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
				throw new Java.Lang.RuntimeException("SecurityException: \"" + provider + "\" location provider requires ACCESS_COARSE_LOCATION or ACCESS_FINE_LOCATION permission.");
			lock (listeners)
				listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
			if (IsProviderEnabled(provider))
				AndroidHost.Device.Post(() => listener.OnLocationChanged(Fix(provider)));
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (listeners)
				listeners.RemoveAll(l => l.Value == listener);
		}

		static Location Fix(string provider) => new Location(provider)
		{
			Latitude = Latitude,
			Longitude = Longitude,
			Accuracy = provider == GpsProvider ? 5 : 30,
			Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
		};

		// The device's location switch: listeners hear the change, and get a fix when it comes on.
		internal void Switch(bool on)
		{
			if (enabled == on)
				return;
			enabled = on;
			List<KeyValuePair<string, ILocationListener>> copy;
			lock (listeners)
				copy = new List<KeyValuePair<string, ILocationListener>>(listeners);
			foreach (var l in copy)
			{
				if (l.Key == PassiveProvider)
					continue;
				AndroidHost.Device.Post(() =>
				{
					if (on)
					{
						l.Value.OnProviderEnabled(l.Key);
						l.Value.OnLocationChanged(Fix(l.Key));
					}
					else
						l.Value.OnProviderDisabled(l.Key);
				});
			}
		}
	}
}
