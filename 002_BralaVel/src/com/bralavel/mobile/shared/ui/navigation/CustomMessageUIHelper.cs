using System;
using Android.App;
using Android.Content;
using BralaVel;

namespace com.bralavel.mobile.shared.ui.navigation
{
	/// <summary>
	/// Shows a message on its own screen (CustomMessageActivity).
	/// </summary>
	public class CustomMessageUIHelper
	{
		public enum MessageFlags
		{
			LOGIN_FAILED,
			PASSWORD_EMPTY,
			CLOCKING_PERMISSION_NOT_GRANTED,
			PERMISSION_NOT_GRANTED,
			FAILED_PLEASE_TRY_AGAIN,
			FAILED_TO_ADD_JOBINSTANCE_TASK
		}

		public static void ShowMessage(Action<Action> runOnUi, Context context, MessageFlags flag)
		{
			switch (flag)
			{
				case MessageFlags.LOGIN_FAILED:
					ShowMessage(runOnUi, context, "Login failed", "Your email or password was not accepted. Please check them and try again.", "OK");
					break;
				case MessageFlags.PASSWORD_EMPTY:
					ShowMessage(runOnUi, context, "Password required", "Please enter your password.", "OK");
					break;
				case MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED:
					ShowMessage(runOnUi, context, "Not allowed", "You do not have permission to clock employees in or out.", "OK");
					break;
				case MessageFlags.PERMISSION_NOT_GRANTED:
					ShowMessage(runOnUi, context, "Not allowed", "You do not have permission to do this.", "OK");
					break;
				case MessageFlags.FAILED_PLEASE_TRY_AGAIN:
					ShowMessage(runOnUi, context, "Failed", "Something went wrong. Please try again.", "OK");
					break;
				case MessageFlags.FAILED_TO_ADD_JOBINSTANCE_TASK:
					ShowMessage(runOnUi, context, "Job not added", "The job could not be added. Please try again.", "OK");
					break;
			}
		}

		/// <summary>
		/// The context may be the application when no screen is at hand; the message then opens
		/// as a new task.
		/// </summary>
		public static void ShowMessage(Action<Action> runOnUi, Context context, string title, string message, string buttonText)
		{
			var intent = new Intent(context, typeof(CustomMessageActivity));
			intent.PutExtra("Title", title);
			intent.PutExtra("Message", message);
			intent.PutExtra("ButtonText", buttonText);
			if (!(context is Activity))
				intent.AddFlags(ActivityFlags.NewTask);
			runOnUi(() => context.StartActivity(intent));
		}
	}
}
