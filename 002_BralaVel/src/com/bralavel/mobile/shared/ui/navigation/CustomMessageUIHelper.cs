/*
 * Opens CustomMessageActivity with a title, message and button text passed as intent extras. The
 * flag overload picks fixed texts for a known failure and then calls the text overload. runOnUi
 * lets the caller choose the thread the activity is started on.
 */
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
			// The discard arm covers FAILED_TO_ADD_JOBINSTANCE_TASK and any value cast from
			// outside the enum.
			var (title, message) = flag switch
			{
				MessageFlags.LOGIN_FAILED => ("Login failed", "Your email or password was not accepted. Please check them and try again."),
				MessageFlags.PASSWORD_EMPTY => ("Password required", "Please enter your password."),
				MessageFlags.CLOCKING_PERMISSION_NOT_GRANTED => ("Not allowed", "You do not have permission to clock employees in or out."),
				MessageFlags.PERMISSION_NOT_GRANTED => ("Not allowed", "You do not have permission to do this."),
				MessageFlags.FAILED_PLEASE_TRY_AGAIN => ("Failed", "Something went wrong. Please try again."),
				_ => ("Job not added", "The job could not be added. Please try again.")
			};
			ShowMessage(runOnUi, context, title, message, "OK");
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
			// Android refuses to start an activity from a non-Activity context unless the NewTask
			// flag is set.
			if (!(context is Activity))
				intent.AddFlags(ActivityFlags.NewTask);
			// The intent is fully built before runOnUi, so only the start itself is handed to the
			// caller's thread.
			runOnUi(() => context.StartActivity(intent));
		}
	}
}
