/*
 * Holds a latitude and longitude as doubles behind getter and setter methods. Both start at 0, and
 * the setters do no range checks.
 */
using UnityEngine;
using Prime31;

namespace SponsorPay
{
	public class SPLocation
	{
		private double latitude;
		private double longitude;

		#region Getters and Setters
		public double GetLatitude()
		{
			return latitude;
		}

		public void SetLatitude(double value)
		{
			latitude = value;
		}

		public double GetLongitude()
		{
			return longitude;
		}

		public void SetLongitude(double value)
		{
			longitude = value;
		}
		#endregion
	}
}
