using System;
using Android.Views;

namespace BralaVel.Resources.Classes.AndroidActivity
{
	/// <summary>
	/// Turns the detector's callbacks into events: a mostly horizontal fling becomes a swipe
	/// left or right, given the down and the last move event.
	/// </summary>
	public class GestureListener : GestureDetector.SimpleOnGestureListener
	{
		public delegate void SwipeLeftEventHandler(MotionEvent first, MotionEvent second);
		public delegate void SwipeRightEventHandler(MotionEvent first, MotionEvent second);
		public delegate void DownPressEventHandler(MotionEvent e);
		public delegate void UpPressEventHandler(MotionEvent e);

		public event SwipeLeftEventHandler SwipeLeftEvent;
		public event SwipeRightEventHandler SwipeRightEvent;
		public event DownPressEventHandler DownPressEvent;
		public event UpPressEventHandler UpPressEvent;

		const float SwipeMinDistance = 100;
		const float SwipeMinVelocity = 100;

		/// <summary>
		/// Returns true, as the detector reports a fling only for a gesture whose down was taken.
		/// </summary>
		public override bool OnDown(MotionEvent e)
		{
			DownPressEvent?.Invoke(e);
			return true;
		}

		public override bool OnSingleTapUp(MotionEvent e)
		{
			UpPressEvent?.Invoke(e);
			return false;
		}

		public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			if (e1 == null || e2 == null)
				return false;

			var distanceX = e2.GetX() - e1.GetX();
			var distanceY = e2.GetY() - e1.GetY();
			if (Math.Abs(distanceX) < Math.Abs(distanceY) || Math.Abs(distanceX) < SwipeMinDistance || Math.Abs(velocityX) < SwipeMinVelocity)
				return false;

			if (distanceX < 0)
				SwipeLeftEvent?.Invoke(e1, e2);
			else
				SwipeRightEvent?.Invoke(e1, e2);
			return true;
		}
	}
}
